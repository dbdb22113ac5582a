/*
 * Describes one video file for display: an index, a name, a size, start and end times, a lock
 * flag, a file type and an attribute string, each set through SetProperty. Size and the times are
 * strings, so their units and formats come from whoever fills them.
 */
using AiVideoSystem.ViewModel;
using Core.WPF.Binding;
using System;

namespace AiVideoSystem.Model
{
    /// <summary>
    /// 视频文件模型
    /// </summary>
    public class Record : BindableBase
    {
        private int _index = 0;
        /// <summary>
        /// ID
        /// </summary>
        public int Index
        {
            get { return _index; }
            set
            {
                SetProperty(ref _index, value);
            }
        }


        /// <summary>
        /// Name, Size, Start, End, FileType and Attribute have no initialiser, so they stay null
        /// until assigned, unlike Index at 0 and IsLocked at false.
        /// </summary>
        private string _name;
        /// <summary>
        /// 名称
        /// </summary>
        public string Name
        {
            get { return _name; }
            set { SetProperty(ref _name, value); }
        }


        private string _size;
        /// <summary>
        /// 大小
        /// </summary>
        public string Size
        {
            get { return _size; }
            set { SetProperty(ref _size, value); }
        }



        private string _start;
        /// <summary>
        /// 起始时间
        /// </summary>
        public string Start
        {
            get { return _start; }
            set { SetProperty(ref _start, value); }
        }


        private string _end;
        /// <summary>
        /// 结束时间
        /// </summary>
        public string End
        {
            get { return _end; }
            set { SetProperty(ref _end, value); }
        }


        private bool _islocked = false;
        /// <summary>
        /// 是否锁定录像
        /// </summary>
        public bool IsLocked
        {
            get { return _islocked; }
            set { SetProperty(ref _islocked, value); }
        }


        private string _filetype;
        /// <summary>
        /// 文件格式
        /// </summary>
        public string FileType
        {
            get { return _filetype; }
            set { SetProperty(ref _filetype, value); }
        }


        /// <summary>
        /// The attribute is kept as one string. The channel, video type, record type and reserved
        /// parts listed in its summary are not split out here.
        /// </summary>
        private string _attribute;
        /// <summary>
        /// 文件属性 uChannel = 4,0xff-通道号byVideoType = 1byRecordType = 1byReserve1 = 2
        /// </summary>
        public string Attribute
        {
            get { return _attribute; }
            set { SetProperty(ref _attribute, value); }
        }

    }
}
