/*
 * Runs a coal-weight statistics page. On construction it fills the host and period pickers from
 * the shared configuration view model. Once the UI dispatcher is idle, it shows today's,
 * month-to-date and year-to-date totals for all hosts. Clicking the query tile asks AiLogic for
 * weights by day, month or year over the picked range and host, and builds a label-to-weight
 * dictionary with one entry per period, zero where no row came back. That dictionary and a title
 * go to a new chart control placed in the view model's ControlPanel, while the return tile sends
 * the enclosing Frame back to the menu page.
 */
using AiVideoSystem.Controller;
using AiVideoSystem.Model;
using AiVideoSystem.ViewModel;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Threading;
using System.Drawing;
using AiVideoSystem.Logic;
using System.Data;
using System.Reflection;

namespace AiVideoSystem
{
    /// <summary>
    /// querycoal.xaml 的交互逻辑
    /// </summary>
    public partial class QueryCoal : Page
    {
        /// <summary>
        /// Image shown enlarged in popupPic when the pointer enters the picture area; the popup
        /// stays shut while this is null.
        /// </summary>
        private System.Drawing.Bitmap showBmp;

        /// <summary>
        /// One query object serves both the startup totals and every chart query on this page.
        /// </summary>
        private AiLogic logic = new AiLogic();

        public QueryCoal()
        {
            InitializeComponent();
            this.DataContext = ConfigSetViewModel.Instance;
            // Index 0 is the all-hosts entry, which the query code turns into an empty host
            // string; the IP entries follow in the order of AnalysisLists.
            List<string> list = new List<string>();
            list.Add("全部");
            foreach (AnalysisHost ah in ConfigSetViewModel.Instance.AnalysisLists)
            {
                list.Add(ah.Ip);
            } 
            cbAnalysisHost.ItemsSource = list;
            cbAnalysisHost.SelectedIndex = 0;

            cbAnalysisPeriod.ItemsSource = new string[] { "日", "月", "年" };
            cbAnalysisPeriod.SelectedIndex = 0;

            // Both pickers start on today, so a first query with the day period charts today
            // alone.
            dpStart.SelectedDate = DateTime.Now;
            dpEnd.SelectedDate = DateTime.Now;
            
            this.popupPic.HorizontalOffset = 1130;
            this.popupPic.VerticalOffset = 930;

            popupWait.HorizontalOffset = 640;
            popupWait.VerticalOffset = 740;

            // The thread only posts the work back to the UI dispatcher at SystemIdle priority, so
            // the queries run on the UI thread once pending work is done, which they must because
            // they write to TextBlocks.
            Thread thread = new Thread(() =>
            {
                App.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.SystemIdle,
                          new Action(() =>
                          {
                              int day = DateTime.Now.Day;
                              int month = DateTime.Now.Month;
                              int year = DateTime.Now.Year;
                              // Today's total covers the whole of today, from midnight on. The
                              // empty host string means all hosts.
                              List<CoalWeight> lst = logic.QueryCoalWeightByDay(DateTime.Now.ToShortDateString(), DateTime.Now.ToShortDateString(), "");
                              tbDayWeight.Text = (lst.Count > 0 ? lst[0].Volume : "0.00") + " 吨";
                              // Month-to-date runs from the first of the current month, built as
                              // year/month/1, up to now; the year total below likewise starts on 1
                              // January.
                              lst = logic.QueryCoalWeightByMonth(year.ToString() + "/" + month.ToString() + "/1", DateTime.Now.ToString(), "");
                              tbMonthWeight.Text = (lst.Count > 0 ? lst[0].Volume : "0.00") + " 吨";
                              // The quarter total is fixed text and is not queried.
                              tbQuarterWeight.Text = "0.0 吨";
                              lst = logic.QueryCoalWeightByYear(year.ToString() + "/1/1", DateTime.Now.ToString(), "");
                              tbYearWeight.Text = (lst.Count > 0 ? lst[0].Volume : "0.00") + " 吨";
                          }
                       )
                 );
            });
            thread.IsBackground = true;
            thread.Start();
        }

        private void Menu_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Every menu tile routes here and is told apart by its Grid name; senders that are not
            // Grids are ignored.
            if ((sender) is Grid)
            {
                Grid grid = (sender as Grid);
                Frame frame = null;
                switch (grid.Name)
                {
                    case "gridQuery":
                        {
                            List<CoalWeight> list = null;
                            string title = "日煤流量统计表，单位：吨";
                            // Each loop adds keys from start to end, so the chart gets periods in
                            // order; a period with no matching row keeps the value zero.
                            Dictionary<string, double> dict = new Dictionary<string, double>();
                            switch (cbAnalysisPeriod.Text)
                            {
                                case "周":
                                    title = "周煤流量统计表，单位：吨";
                                    break;
                                case "月":
                                    {
                                        title = "月煤流量统计表，单位：吨";
                                        // With the expand box ticked the query starts at the first
                                        // of the start month, so a start of 15 Jan still covers
                                        // all of January; otherwise it starts from the picked
                                        // date.
                                        if (cbIsExpand.IsChecked.Value)
                                        {
                                            list = logic.QueryCoalWeightByMonth(Convert.ToDateTime(dpStart.Text).Year + "/" + Convert.ToDateTime(dpStart.Text).Month + "/1", dpEnd.Text, cbAnalysisHost.Text.Equals("全部") ? "" : cbAnalysisHost.Text);
                                        }
                                        else
                                        {
                                            list = logic.QueryCoalWeightByMonth(dpStart.Text, dpEnd.Text, cbAnalysisHost.Text.Equals("全部") ? "" : cbAnalysisHost.Text);
                                        }
                                        string dt = dpStart.Text;

                                        // Months are stepped from the start date itself, and the
                                        // loop continues while the first day of the date's month
                                        // is not after the end date, so the end date's month is the
                                        // last one. Start 15 Jan to end 3 Mar, or 1 Jan to 31 Mar,
                                        // gives Jan, Feb and Mar.
                                        while (Convert.ToDateTime(dt).AddDays(1 - Convert.ToDateTime(dt).Day) <= Convert.ToDateTime(dpEnd.Text))
                                        {
                                            double weight = 0;
                                            // The key is the date text before its last slash, so
                                            // 2016/1/15 gives 2016/1; this relies on short dates
                                            // printed as year/month/day with slashes.
                                            string t = dt.Substring(0, dt.LastIndexOf("/"));
                                            foreach (CoalWeight cw in list)
                                            {
                                                // The database month 2016-01 becomes 2016/1 and
                                                // 2016-10 becomes 2016/10, compared whole with the key.
                                                if (t.Equals(cw.Time.Replace("-0", "/").Replace("-", "/")))
                                                {
                                                    weight = Convert.ToDouble(cw.Volume);
                                                    break;
                                                }
                                            }
                                            dict.Add(t, weight);
                                            // Going back through ToShortDateString keeps dt in the
                                            // same text format that the key and the loop test
                                            // parse.
                                            dt = DateTime.Parse(dt).AddMonths(1).ToShortDateString();
                                        }
                                        break;
                                    }
                                case "季":
                                    title = "季煤流量统计表，单位：吨";
                                    break;
                                case "年":
                                    {
                                        title = "年煤流量统计表，单位：吨";
                                        if (cbIsExpand.IsChecked.Value)
                                        {
                                            // Ticked, the year query starts on 1 January of the
                                            // start year instead of the picked start date.
                                            list = logic.QueryCoalWeightByYear(Convert.ToDateTime(dpStart.Text).Year + "/1/1", dpEnd.Text, cbAnalysisHost.Text.Equals("全部") ? "" : cbAnalysisHost.Text);
                                        }
                                        else
                                        {
                                            list = logic.QueryCoalWeightByYear(dpStart.Text, dpEnd.Text, cbAnalysisHost.Text.Equals("全部") ? "" : cbAnalysisHost.Text);
                                        }
                                        // One entry per calendar year from the start year through
                                        // the end year inclusive, matched against cw.Time as the
                                        // bare year, such as 2016.
                                        int i = Convert.ToDateTime(dpStart.Text).Year;
                                        while (i <= Convert.ToDateTime(dpEnd.Text).Year)
                                        {
                                            double weight = 0;
                                            String strYear = i.ToString();
                                            foreach (CoalWeight cw in list)
                                            {
                                                if (strYear.Equals(cw.Time))
                                                {
                                                    weight = Convert.ToDouble(cw.Volume);
                                                    break;
                                                }
                                            }
                                            dict.Add(strYear, weight);
                                            i++;
                                        }
                                        break;
                                    }
                                case "日":
                                default:
                                    {
                                        // The end passed is the day after the end date, so the
                                        // whole last day falls inside the query; the day period
                                        // ignores the expand box.
                                        list = logic.QueryCoalWeightByDay(dpStart.Text, DateTime.Parse(dpEnd.Text).AddDays(1).ToShortDateString(), cbAnalysisHost.Text.Equals("全部") ? "" : cbAnalysisHost.Text);
                                        string dt = dpStart.Text;
                                        // Steps one day at a time from the start date through the
                                        // end date; 2016/1/30 to 2016/2/2 gives four keys.
                                        while (DateTime.Parse(dt) < DateTime.Parse(DateTime.Parse(dpEnd.Text).AddDays(1).ToShortDateString()))
                                        {
                                            double weight = 0;
                                            foreach (CoalWeight cw in list)
                                            {
                                                // Removing "-0" before turning the other dashes into
                                                // slashes drops leading zeros, so 2016-01-05 becomes
                                                // 2016/1/5 and can equal the short date text.
                                                if (dt.Equals(cw.Time.Replace("-0", "/").Replace("-", "/"))) //2016-01-01
                                                {
                                                    weight = Convert.ToDouble(cw.Volume);
                                                    break;
                                                }
                                            }
                                            // The label drops the first five characters, the
                                            // four-digit year and its slash, so 2016/1/5 is shown
                                            // as 1/5.
                                            dict.Add(dt.Substring(5, dt.Length - 5), weight);
                                            dt = DateTime.Parse(dt).AddDays(1).ToShortDateString();
                                        }
                                        break;
                                    }

                            }
                            // Replacing ControlPanel is what shows the chart, through the view
                            // model that the page is bound to.
                            ConfigSetViewModel.Instance.ControlPanel = new ucChartExe(title, dict);
                            popupWait.IsOpen = false;
                            break;
                        }
                    case "gridReturn":
                        {
                            DependencyObject parentObj = VisualTreeHelper.GetParent(this);
                            // Walks up the visual tree to the nearest Frame; if none is found,
                            // nothing navigates.
                            while (parentObj != null && frame == null)
                            {
                                frame = parentObj as Frame;
                                parentObj = VisualTreeHelper.GetParent(parentObj);
                            }
                            if (frame != null)
                            {
                                // The menu page path is taken from the view model's Menu string as
                                // a relative URI.
                                frame.Source = new Uri(ConfigSetViewModel.Instance.Menu, UriKind.Relative);
                            }
                            break;
                        }
                    case "gridOutput":
                        {
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Builds a DataTable with one column per public property of T, named and typed after that
        /// property, and one row per item holding the property values in the same order. A null or
        /// empty collection gives the columns with no rows.
        /// </summary>
        public static DataTable ToDataTable<T>(IEnumerable<T> collection)
        {
            PropertyInfo[] props = typeof(T).GetProperties();

            DataTable dt = new DataTable();
            dt.Columns.AddRange(props.Select(p => new DataColumn(p.Name, p.PropertyType)).ToArray());

            if (collection != null && collection.Count() > 0)
            {
                for (int i = 0; i < collection.Count(); i++)
                {
                    ArrayList tempList = new ArrayList();
                    foreach (PropertyInfo pi in props)
                    {
                        // Values are read in the props order, which matches the column order set
                        // above, so each value lands in its own property's column.
                        object obj = pi.GetValue(collection.ElementAt(i), null);
                        tempList.Add(obj);
                    }
                    object[] array = tempList.ToArray();
                    // Passing true accepts the change, so loaded rows end up Unchanged rather than
                    // Added.
                    dt.LoadDataRow(array, true);
                }
            }
            return dt;
        }

        /// <summary>
        /// 鼠标移动到视频图标时显示
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void pic_MouseEnter(object sender, EventArgs e)
        {
            // The enlarged popup opens only when the target control exists and a bitmap is held in
            // showBmp.
            if (this.alarmPicMax != null && this.showBmp != null)
            {
               this.alarmPicMax.Image = showBmp;
               this.popupPic.IsOpen = true;
            }
        }

        /// <summary>
        /// 视频区域鼠标离开时关闭放大显示
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void pic_MouseLeave(object sender, EventArgs e)
        {
            this.popupPic.IsOpen = false;
        }

        private void Windows_Loaded(object sender, RoutedEventArgs e)
        {
            // One brush instance is shared as the background of all three tiles.
            ImageBrush imgBrush = new ImageBrush();
            imgBrush.ImageSource = new BitmapImage(new Uri("config/button1.jpg", UriKind.Relative));
            imgBrush.Stretch = Stretch.Fill;
            gridReturn.Background = imgBrush;
            gridQuery.Background = imgBrush;
            gridOutput.Background = imgBrush;
        }
    }
}
