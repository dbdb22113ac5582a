/*
 * Describes one weighing device as bindable properties: id, code, numeric status, name,
 * description and type. Only ID starts as string.Empty. Code, Name, Description and Type stay null
 * until set.
 */
using Core.WPF.Binding;
using System;

namespace AiVideoSystem.Model
{
    /// <summary>
    /// This class has no access modifier, so it is internal to this assembly.
    /// </summary>
    class Scale : BindableBase
    {/// <summary>
     /// 设备称重标识
     /// </summary>
        private string _id = string.Empty;

        /// <summary>
        /// 标识ID
        /// </summary>
        public string ID
        {
            get { return _id; }
            set
            {
                SetProperty(ref _id, value);
            }
        }

        private string _code;
        /// <summary>
        /// 设备编码
        /// </summary>
        public string Code
        {
            get { return _code; }
            set
            {
                SetProperty(ref _code, value);
            }
        }

        /// <summary>
        /// Status is an int, so any value is accepted. Nothing here limits it to the three codes
        /// its summary lists, and an unset device reads 0.
        /// </summary>
        private int _status;
        /// <summary>
        /// 状态0开启1关闭2报警
        /// </summary>
        public int Status
        {
            get { return _status; }
            set
            {
                SetProperty(ref _status, value);
            }
        }

        private string _name;

        /// <summary>
        /// 名称
        /// </summary>
        public string Name
        {
            get { return _name; }
            set
            {
                SetProperty(ref _name, value);
            }
        }

        private string _description;

        /// <summary>
        /// 说明
        /// </summary>
        public string Description
        {
            get { return _description; }
            set
            {
                SetProperty(ref _description, value);
            }
        }

        /// <summary>
        /// Type is free text and is separate from the int Status.
        /// </summary>
        private string _type;

        /// <summary>
        /// 类型
        /// </summary>
        public string Type
        {
            get { return _type; }
            set
            {
                SetProperty(ref _type, value);
            }
        }
    }
}
