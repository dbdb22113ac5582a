/*
 * Bindable car plate record for one table row: camera and its IP and address, AI code, name and
 * channel, message, plate and plate type, sequence, time, and notice and upload state. Each
 * property writes through SetProperty from BindableBase, and every value except Id is a string.
 */
using Core.WPF.Binding;
using System;

namespace AiVideoSystem.Model
{
   internal class CarPlate : BindableBase
    {
        #region "表格字段"
        /// <summary>
        /// Backing fields start as empty strings, so the getters return empty text rather than null
        /// until set; Id starts at 0.
        /// </summary>
        private int _id = 0;
        private string _camera = string.Empty;
        private string _aicode = string.Empty;
        private string _ainame = string.Empty;
        /// <summary>
        /// The channel is text and defaults to "0" rather than to an empty string.
        /// </summary>
        private string _aichanel = "0";
        private string _message = string.Empty;
        private string _cameraip = string.Empty;
        private string _address = string.Empty;
        private string _plate = string.Empty;
        private string _platetype = string.Empty;
        private string _seq = string.Empty;
        /// <summary>
        /// Time, NoticeTime and UploadTime are held as text; nothing here parses or checks their
        /// format.
        /// </summary>
        private string _time = string.Empty;
        private string _type = string.Empty;
        private string _noticetime = string.Empty;
        private string _uploadtime = string.Empty;
        /// <summary>
        /// IsNotice and IsUpload are strings, not booleans, and start empty, so any flag meaning
        /// comes from the text the callers store.
        /// </summary>
        private string _isnotice = string.Empty;
        private string _isupload = string.Empty;
        /// <summary>
        /// Each setter passes its own backing field by reference to SetProperty; keep that pairing
        /// when adding a column.
        /// </summary>
        public int Id
        {
            get { return _id; }
            set { SetProperty(ref _id, value); }
        }
        public string Camera
        {
            get { return _camera; }
            set { SetProperty(ref _camera, value); }
        }
        public string AiCode
        {
            get { return _aicode; }
            set { SetProperty(ref _aicode, value); }
        }
        public string AiName
        {
            get { return _ainame; }
            set { SetProperty(ref _ainame, value); }
        }
        public string AiChanel
        {
            get { return _aichanel; }
            set { SetProperty(ref _aichanel, value); }
        }
        public string Message
        {
            get { return _message; }
            set { SetProperty(ref _message, value); }
        }
        public string CameraIp
        {
            get { return _cameraip; }
            set { SetProperty(ref _cameraip, value); }
        }
        public string Address
        {
            get { return _address; }
            set { SetProperty(ref _address, value); }
        }
        /// <summary>
        /// Plate and PlateType are separate text columns, and nothing here ties one to the other.
        /// </summary>
        public string Plate
        {
            get { return _plate; }
            set { SetProperty(ref _plate, value); }
        }
        public string PlateType
        {
            get { return _platetype; }
            set { SetProperty(ref _platetype, value); }
        }
        public string Seq
        {
            get { return _seq; }
            set { SetProperty(ref _seq, value); }
        }
        public string Time
        {
            get { return _time; }
            set { SetProperty(ref _time, value); }
        }
        public string Type
        {
            get { return _type; }
            set { SetProperty(ref _type, value); }
        }
        public string NoticeTime
        {
            get { return _noticetime; }
            set { SetProperty(ref _noticetime, value); }
        }
        public string UploadTime
        {
            get { return _uploadtime; }
            set { SetProperty(ref _uploadtime, value); }
        }
        public string IsNotice
        {
            get { return _isnotice; }
            set { SetProperty(ref _isnotice, value); }
        }
        public string IsUpload
        {
            get { return _isupload; }
            set { SetProperty(ref _isupload, value); }
        }
        #endregion

    }
}
