/*
 * Carries one alarm's text fields plus its boxes and detection items as public fields, so no
 * setter or SetProperty call is involved when they change.
 */
using Core.WPF.Binding;
using System.Collections.Generic;

namespace AiVideoSystem.Model
{
    public class HoldAlarm : BindableBase
    {
        public string Position;
        public string HoldNum;
        public string CameraNum;
        public string Chn;
        public string State;
        public string Shoud;
        public string Date;
        public string AlarmDescribe;
        public string Status;
        public List<BoxesItem> Boxes;
        public List<DataItem> Data;
    }
}
