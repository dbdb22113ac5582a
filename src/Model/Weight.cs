/*
 * Holds one weighing record as bindable properties: id, code, name, channel, time, per-unit
 * weight, total weight, speed and unit. Every value is a string that starts as string.Empty and is
 * set through SetProperty. The class does no arithmetic, so any parsing happens in the code that
 * reads it.
 */
using Core.WPF.Binding;

namespace AiVideoSystem.Model
{
    /// <summary>
    /// This class has no access modifier, so it is internal to this assembly.
    /// </summary>
    class Weight : BindableBase
    {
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

        private string _code = string.Empty;
        /// <summary>
        /// 编号
        /// </summary>
        public string Code
        {
            get { return _code; }
            set
            {
                SetProperty(ref _code, value);
            }
        }

        private string _name = string.Empty;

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

        /// <summary>
        /// Chanel is a string, so a channel such as 1 is held as "1".
        /// </summary>
        private string _chanel = string.Empty;

        /// <summary>
        /// 称重通道
        /// </summary>
        public string Chanel
        {
            get { return _chanel; }
            set
            {
                SetProperty(ref _chanel, value);
            }
        }

        /// <summary>
        /// Time is free text with no format check on set.
        /// </summary>
        private string _time = string.Empty;


        /// <summary>
        /// 称重时间
        /// </summary>
        public string Time
        {
            get { return _time; }
            set
            {
                SetProperty(ref _time, value);
            }
        }

        /// <summary>
        /// PerVolume, Volume and Speed are independent strings. Volume is not computed from
        /// PerVolume here, and a change to one never updates another.
        /// </summary>
        private string _per_volume = string.Empty;


        /// <summary>
        /// 单桶重量
        /// </summary>
        public string PerVolume
        {
            get { return _per_volume; }
            set
            {
                SetProperty(ref _per_volume, value);
            }
        }

        private string _volume = string.Empty;


        /// <summary>
        /// 重量
        /// </summary>
        public string Volume
        {
            get { return _volume; }
            set
            {
                SetProperty(ref _volume, value);
            }
        }

        private string _speed = string.Empty;


        /// <summary>
        /// 速度
        /// </summary>
        public string Speed
        {
            get { return _speed; }
            set
            {
                SetProperty(ref _speed, value);
            }
        }

        /// <summary>
        /// Unit is stored apart from the values it describes, so a reader must combine it with
        /// Volume or PerVolume to show a weight.
        /// </summary>
        private string _unit = string.Empty;


        /// <summary>
        /// 重量单位
        /// </summary>
        public string Unit
        {
            get { return _unit; }
            set
            {
                SetProperty(ref _unit, value);
            }
        }
    }
}
