/*
 * Holds one table row of a distance reading (ID, code, name, channel, time, distance and unit),
 * all as strings that start empty, each setter passing through the SetProperty method inherited
 * from BindableBase.
 */
using Core.WPF.Binding;
namespace AiVideoSystem.Model
{
   internal class Disdance:BindableBase
    {
        #region "表格字段"
        private string _id =string.Empty;
        public string ID
        {
            get { return _id; }
            set { SetProperty(ref _id, value); }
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
        private string _chanel = string.Empty;
        public string Chanel
        {
            get { return _chanel; }
            set { SetProperty(ref _chanel, value); }
        }
        private string _time = string.Empty;
        public string Time
        {
            get { return _time; }
            set { SetProperty(ref _time, value); }
        }
        /// <summary>
        /// The distance stays text, not a number, so sorting or arithmetic needs parsing first, and
        /// its unit is a separate string beside it.
        /// </summary>
        private string _distance = string.Empty;
        public string Distance
        {
            get { return _distance; }
            set { SetProperty(ref _distance, value); }
        }
        private string _unit = string.Empty;
        public string Unit
        {
            get { return _unit; }
            set { SetProperty(ref _unit, value); }
        }
        #endregion

    }
}
