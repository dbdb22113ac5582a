/*
 * Bindable coal volume record for one table row: camera with its IP and address, AI code and
 * channel, message, PerVolume and Volume, speed, VolumeTs, sequence and time. Every value except
 * Id is a string, and each setter goes through SetProperty from BindableBase.
 */
using Core.WPF.Binding;
using System;

namespace AiVideoSystem.Model
{
   internal class CoalWeight : BindableBase
    {
        #region "表格字段"
        private int _id = 0;
        private string _camera = string.Empty;
        private string _aicode = string.Empty;
        /// <summary>
        /// The channel defaults to "0"; every other string field starts empty, and Id starts at 0.
        /// </summary>
        private string _aichanel = "0";
        private string _message = string.Empty;
        /// <summary>
        /// PerVolume, Volume, Speed and VolumeTs are text, so any arithmetic needs parsing by the
        /// caller; nothing here checks their format.
        /// </summary>
        private string _pervolume = string.Empty;
        private string _volume = string.Empty;
        private string _cameraip = string.Empty;
        private string _address = string.Empty;
        private string _speed = string.Empty;
        private string _volumets = string.Empty;
        private string _seq = string.Empty;
        private string _time = string.Empty;
        /// <summary>
        /// Each setter passes its own backing field by reference to SetProperty; keep that pairing
        /// when adding a field.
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
        public string PerVolume
        {
            get { return _pervolume; }
            set { SetProperty(ref _pervolume, value); }
        }
        public string Volume
        {
            get { return _volume; }
            set { SetProperty(ref _volume, value); }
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
        public string Speed
        {
            get { return _speed; }
            set { SetProperty(ref _speed, value); }
        }
        public string VolumeTs
        {
            get { return _volumets; }
            set { SetProperty(ref _volumets, value); }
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
        #endregion

    }
}
