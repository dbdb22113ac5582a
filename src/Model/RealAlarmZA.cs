/*
 * Mirrors a real-time alarm message: RealAlarmZA wraps a RealAlarmDataZA payload holding a
 * channel, a time, an image string and a list of DataItem detections, each with a box, a score and
 * a class.
 */
using System.Collections.Generic;
using Core.WPF.Binding;

namespace AiVideoSystem.Model
{
    public class RealAlarmZA: BindableBase
    {
        public string wst { get; set; }
        public RealAlarmDataZA data { get; set; }
    }

    public class RealAlarmDataZA: BindableBase
    {
        public int total { get; set; }
        public string channelId { get; set; }
        public string time { get; set; }
        public List<DataItem> data { get; set; }
        public string image { get; set; }
    }

    public class DataItem: BindableBase
    {
        /// <summary>
        /// id and name are fields, not properties, so WPF bindings cannot target them.
        /// </summary>
        public int id;
        public string name;

        public double x { get; set; }
        public double y { get; set; }
        public double w { get; set; }
        public double h { get; set; }
        public double score { get; set; }

        public int nclass { get; set; }

    }
}
