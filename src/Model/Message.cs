/*
 * Models one alarm message row: level, camera code and name, event, push and return times, code,
 * name, position with X and Y, status, text, result, contact persons and phones, and type. Each
 * property reads a private field and routes its setter through SetProperty from BindableBase.
 */
using Core.WPF.Binding;
namespace AiVideoSystem.Model
{
    internal class Message : BindableBase
    {
        #region "表格字段"

        private string _id =string.Empty;
        public string ID
        {
            get { return _id; }
            set { SetProperty(ref _id, value); }
        }
        private string _level = string.Empty;
        public string Level
        {
            get { return _level; }
            set { SetProperty(ref _level, value); }
        }
        /// <summary>
        /// The field behind CameraCode starts as "0", not empty, unlike the other text fields here.
        /// </summary>
        private string _camera = "0";
        public string CameraCode
        {
            get { return _camera; }
            set { SetProperty(ref _camera, value); }
        }
        private string _cameraname = string.Empty;
        public string CameraName
        {
            get { return _cameraname; }
            set { SetProperty(ref _cameraname, value); }
        }
        private string _time = string.Empty;
        public string Time
        {
            get { return _time; }
            set { SetProperty(ref _time, value); }
        }
        /// <summary>
        /// PushTime and RetrunTime, like Time, are stored as text, so their format is whatever the
        /// caller writes.
        /// </summary>
        private string _pushtime = string.Empty;
        public string PushTime
        {
            get { return _pushtime; }
            set { SetProperty(ref _pushtime, value); }
        }
        private string _returntime = string.Empty;
        /// <summary>
        /// The property is spelled RetrunTime, so any code or binding path naming it must use that
        /// spelling.
        /// </summary>
        public string RetrunTime
        {
            get { return _returntime; }
            set { SetProperty(ref _returntime, value); }
        }

        private string _code = string.Empty;
        public string Code
        {
            get { return _code; }
            set { SetProperty(ref _code, value); }
        }
        private string _name = string.Empty;
        public string Name
        {
            get { return _name; }
            set { SetProperty(ref _name, value); }
        }
        private string _position = string.Empty;
        public string Position
        {
            get { return _position; }
            set { SetProperty(ref _position, value); }
        }
        /// <summary>
        /// X and Y are ints left at 0 until set; they sit beside the free-text Position.
        /// </summary>
        private int _x;
        public int X
        {
            get { return _x; }
            set { SetProperty(ref _x, value); }
        }
        private int _y;
        public int Y
        {
            get { return _y; }
            set { SetProperty(ref _y, value); }
        }
        private string _status = string.Empty;
        public string Status
        {
            get { return _status; }
            set { SetProperty(ref _status, value); }
        }

        private string _message = string.Empty;
        /// <summary>
        /// The property is MessageInfo because C# forbids a member named the same as its enclosing
        /// class, Message.
        /// </summary>
        public string MessageInfo
        {
            get { return _message; }
            set { SetProperty(ref _message, value); }
        }
        private string _result = string.Empty;
        public string Result
        {
            get { return _result; }
            set { SetProperty(ref _result, value); }
        }

        /// <summary>
        /// Persons and Phones are single strings, so several contacts must share one value in
        /// whatever format the caller writes.
        /// </summary>
        private string _persons = string.Empty;
        public string Persons
        {
            get { return _persons; }
            set { SetProperty(ref _persons, value); }
        }

        private string _phones = string.Empty;
        public string Phones
        {
            get { return _phones; }
            set { SetProperty(ref _phones, value); }
        }
        private string _type = string.Empty;
        public string Type
        {
            get { return _type; }
            set { SetProperty(ref _type, value); }
        }
        #endregion
    }


}
