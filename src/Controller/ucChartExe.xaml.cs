/*
 * Builds a titled bar chart from a label-to-value dictionary: the constructor records the largest
 * value as MaxValue, then wraps the pairs in a ChartViewModel that becomes the data context.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using AiVideoSystem.ViewModel;

namespace AiVideoSystem.Controller
{
    /// <summary>
    /// ucChartExe.xaml 的交互逻辑：标题下按字典画柱状图
    /// </summary>
    public partial class ucChartExe : UserControl
    {
        /// <summary>
        /// An empty dictionary gives MaxValue 0 instead of letting Max throw; for {A: 2, B: 5},
        /// MaxValue is 5.
        /// </summary>
        public ucChartExe(string title, Dictionary<string, double> values)
        {
            // 柱高以最大值为满格
            MaxValue = values.Count > 0 ? values.Values.Max() : 0;
            InitializeComponent();
            tbTitle.Text = title;
            ChartViewModel chart = new ChartViewModel();
            chart.ValueList = new ObservableCollection<KeyValuePair<string, double>>(values);
            DataContext = chart;
        }

        /// <summary>
        /// 最大值
        /// </summary>
        public double MaxValue { get; private set; }
    }
}
