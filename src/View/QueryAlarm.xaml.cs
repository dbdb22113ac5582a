/*
 * Runs a WPF page that searches stored alarm records by date range, analysis host and alarm type,
 * shows the selected record's picture with red detection boxes, and exports results to Excel. A
 * background thread started in the constructor loops until the page unloads. It keeps posting work
 * to the UI dispatcher: while a query runs it shows elapsed seconds, otherwise it redraws the
 * selected row's picture. Menu_MouseDown starts a query on a second thread, which posts the query
 * to the dispatcher and, after ten seconds, posts the result count. The flags isQuerying and
 * isRunning and the bitmap showBmp are shared by these threads and handlers.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Collections;
using AiVideoSystem.Logic;
using System.Threading;
using AiVideoSystem.ViewModel;
using AiVideoSystem.Model;
using ExcelExport;
using Core.IO;
using AiVideoSystem.Common;

using System.Data.SqlClient;
using Newtonsoft.Json;
namespace AiVideoSystem
{
    /// <summary>
    /// QueryAlarm.xaml 的交互逻辑
    /// </summary>
    public partial class QueryAlarm : Page
    {
        private AiLogic logic = new AiLogic();
        /// <summary>
        /// Set by the query button and cleared by the final callback of the query thread; while
        /// true, the refresh loop shows the elapsed-time counter instead of redrawing the picture.
        /// </summary>
        bool isQuerying = false;
        /// <summary>
        /// Cleared by Windows_UnLoaded to end the refresh loop; the loop checks it only between
        /// sleeps, so it stops within one SleepTime after unload.
        /// </summary>
        bool isRunning = true;
     
        /// <summary>
        /// Picture currently shown, with boxes already drawn on it; replaced on each refresh tick
        /// and also given to the enlarged popup in pic_MouseEnter.
        /// </summary>
        System.Drawing.Bitmap showBmp;

        /// <summary>
        /// Reset when each query starts; both the progress counter and the final message measure
        /// from it.
        /// </summary>
        private DateTime StartQueryTime = DateTime.Now;
        public QueryAlarm()
        {
            InitializeComponent();
            this.DataContext=ConfigSetViewModel.Instance;
            isRunning = true;
            ucWait.Visibility = System.Windows.Visibility.Hidden;
            textShowResult.Text = "";
            // The query switch matches these exact strings, so renaming an entry here without
            // changing the case label sends it to the default branch (all types).
            cbAlarmType.ItemsSource = new string[] {"所有报警", "护帮报警", "入侵报警", "安全帽报警","工装报警","堆煤报警","大块煤报警","皮带带人", "异物报警" };
            cbAlarmType.SelectedIndex = 0;
            List<string> hostList = new List<string>();
            // "全部" stays at index 0 and is turned into an empty host string when the query is
            // built.
            hostList.Add("全部");
            foreach(AnalysisHost t in ConfigSetViewModel.Instance.AnalysisLists)
            {
                hostList.Add(t.Ip);
            }
            cbAnalysisHost.ItemsSource = hostList;
            cbAnalysisHost.SelectedIndex = 0;
            dpStart.SelectedDate = DateTime.Now;
            dpEnd.SelectedDate = DateTime.Now;
            // Fixed pixel offsets for the two popups.
            popupPic.HorizontalOffset = 1130;
            popupPic.VerticalOffset = 930;
            popupWait.HorizontalOffset = 640;
            popupWait.VerticalOffset = 740;
             ThreadStart entry = new ThreadStart(() =>
            {
                int alarmCount = ConfigSetViewModel.Instance.AlarmsList.Count;
                while (isRunning)
                {
                    // BeginInvoke only queues the callback, so the loop posts a new one every
                    // SleepTime ms whether or not the previous one has run.
                    Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.SystemIdle, new Action(() =>
                    {
                       
                        if (isQuerying)
                        {
                            // A one-second interval while querying lets the counter tick once per
                            // second.
                            SleepTime = 1000;
                            // Elapsed seconds are truncated by the int cast, so 12.7 s shows as
                            // 12.
                            textShowResult.Text = "正在查询中。。。 " + ((int)(DateTime.Now.Subtract(Convert.ToDateTime(StartQueryTime)).TotalSeconds)).ToString();
                            tbQuerying.Text = "正在查询中。。。 " + ((int)(DateTime.Now.Subtract(Convert.ToDateTime(StartQueryTime)).TotalSeconds)).ToString();
                        }else
                        {
                            // With no row selected, the callback returns early and SleepTime keeps
                            // its last value, for example 1000 right after a query.
                            if (dgData.SelectedIndex < 0)
                                return;
                            SleepTime = 100;
                            RealAlarms tempAlarm = dgData.SelectedItem as RealAlarms;
                            if (tempAlarm == null)
                                return;
                        
                            textShowResult.Text = "正在准备报警图片，请稍等。。。";
                            if (tempAlarm.Image!=null && tempAlarm.Image.Length > 0)
                            {
                                try
                                {
                                    // The image is decoded again on every tick, so boxes are drawn
                                    // on a fresh copy and do not stack up over redraws. The copy it
                                    // replaces is released once the new one is shown.
                                    System.Drawing.Bitmap lastBmp = showBmp;
                                    showBmp = PictureProcess.decodeBase64ToImage(tempAlarm.Image);
                                    if (showBmp != null)
                                    {
                                        using System.Drawing.Pen pen = new System.Drawing.Pen(System.Drawing.Color.Red, 3);
                                        using System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(showBmp);
                                        // For alarms of type "ZA", the boxes come from the JSON in
                                        // Message rather than from Boxes; a Message containing
                                        // "wst" is parsed as the wrapped form with the list in
                                        // data.data.
                                        if (tempAlarm.Type.Equals("ZA"))
                                        {
                                            if (tempAlarm.Message.Contains("wst"))
                                            {
                                                RealAlarmZA tempMessage = JsonConvert.DeserializeObject<RealAlarmZA>(tempAlarm.Message);
                                                // The loop runs up to total, so the data list must
                                                // hold at least total entries.
                                                for (int i = 0; i < tempMessage.data.total; i++)
                                                {
                                                    // Box values are fractions of the image size. For
                                                    // example, x = 0.25 on a 1920-pixel-wide image gives
                                                    // 480, and the int cast truncates.
                                                    System.Drawing.Rectangle rectSource = new System.Drawing.Rectangle((int)(tempMessage.data.data[i].x * showBmp.Width),
                                                               (int)(tempMessage.data.data[i].y * showBmp.Height),
                                                               (int)(tempMessage.data.data[i].w * showBmp.Width),
                                                               (int)(tempMessage.data.data[i].h * showBmp.Height));
                                                    g.DrawRectangle(pen, rectSource);
                                                }
                                            }
                                            else
                                            {
                                                RealAlarmDataZA tempMessage = JsonConvert.DeserializeObject<RealAlarmDataZA>(tempAlarm.Message);
                                                for (int i = 0; i < tempMessage.total; i++)
                                                {
                                                    System.Drawing.Rectangle rectSource = new System.Drawing.Rectangle((int)(tempMessage.data[i].x * showBmp.Width),
                                                               (int)(tempMessage.data[i].y * showBmp.Height),
                                                               (int)(tempMessage.data[i].w * showBmp.Width),
                                                               (int)(tempMessage.data[i].h * showBmp.Height));
                                                    g.DrawRectangle(pen, rectSource);
                                                }
                                            }
                                        }
                                        else
                                        {
                                           
                                            // Alarms of all other types carry their boxes as a
                                            // JSON array in Boxes; a null field or null parse
                                            // result draws no boxes.
                                            if (tempAlarm.Boxes!=null)
                                            {
                                                List<BoxesItem> boxes = JsonConvert.DeserializeObject<List<BoxesItem>>(tempAlarm.Boxes);
                                                if (boxes != null)
                                                {
                                                    foreach (BoxesItem b in boxes)
                                                    {
                                                        System.Drawing.Rectangle rectSource = new System.Drawing.Rectangle((int)(b.x * showBmp.Width),
                                                                   (int)(b.y * showBmp.Height),
                                                                   (int)(b.w * showBmp.Width),
                                                                   (int)(b.h * showBmp.Height));
                                                        g.DrawRectangle(pen, rectSource);
                                                    }

                                                }
                                            }                                            
                                        }
                                        // alarmPic is given a System.Drawing bitmap.
                                        alarmPic.Visible = true;
                                        alarmPic.Image = showBmp;
                                        if (lastBmp != null)
                                        {
                                            lastBmp.Dispose();
                                        }
                                        textShowResult.Text = "";
                                    }
                                    else
                                    {
                                        // The decode returned null, so the previous picture is
                                        // hidden instead of left on screen.
                                        alarmPic.Visible = false;
                                        textShowResult.Text = "取图片失败";                                      
                                    }
                                }
                                catch (Exception err)
                                {
                                    textShowResult.Text = "图片转换出错！";
                                    LocalLog.LogError("查询报警", "显示图片", err.Message);
                                }
                            }
                            else
                            {
                                textShowResult.Text = "未查询到图片！";
                            }

                        }
                        
                    }));
                    // Sleeping on the background thread keeps the UI thread free between posts.
                    Thread.Sleep(SleepTime);
                }
            });
             // As a background thread, it does not keep the process alive after the windows close.
             Thread thread = new Thread(entry){IsBackground=true};
             thread.Start(); 
        }

 

        /// <summary>
        /// Handles clicks on the three menu grids by their Name: gridQuery runs a search,
        /// gridOutput exports the grid's rows, and gridReturn navigates back. Any other sender is
        /// ignored.
        /// </summary>
        private void Menu_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is Grid)
            {
                Grid grid = sender as Grid;
                Frame frame = null;
                // The parent is looked up on every click but is used only by the gridReturn
                // branch.
                DependencyObject obj = VisualTreeHelper.GetParent(this);
                switch (grid.Name)
                {
                    case "gridQuery":
                        textShowResult.Text = "正在查询中。。。";
                        // The old results are cleared and isQuerying is set before the thread
                        // starts, so the refresh loop switches to the counter at once.
                        dgData.ItemsSource = null;
                        popupWait.IsOpen = true;
                        StartQueryTime = DateTime.Now;
                        ucWait.Visibility = System.Windows.Visibility.Visible;
                        isQuerying = true;
                        ThreadStart startquery = new ThreadStart(() =>
                         {
                             // The worker thread hands the query to the UI thread at SystemIdle
                             // priority, then waits on its own thread and hands over the result
                             // text, so the window and the progress counter keep running.
                             Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.SystemIdle, new Action(() =>
                             {
                                 // The combo boxes, date pickers and grid are read inside the
                                 // dispatcher callback because WPF controls can only be accessed
                                 // on the UI thread.
                                 switch (cbAlarmType.SelectedValue as string)
                                 {
                                     case "所有报警":
                                         // Passing no type argument queries every alarm type for
                                         // the chosen dates and host.
                                         dgData.ItemsSource = logic.QueryRealAlarms(dpStart.Text, dpEnd.Text, cbAnalysisHost.Text.Equals("全部") ? "" : cbAnalysisHost.Text);
                                         break;
                                     case "护帮报警":
                                         // Each remaining label maps to a fixed type string passed
                                         // as the fourth argument to QueryRealAlarms.
                                         dgData.ItemsSource = logic.QueryRealAlarms(dpStart.Text, dpEnd.Text, cbAnalysisHost.Text.Equals("全部")?"":cbAnalysisHost.Text,"hold");
                                         break;

                                     case "入侵报警":
                                         dgData.ItemsSource = logic.QueryRealAlarms(dpStart.Text, dpEnd.Text, cbAnalysisHost.Text.Equals("全部") ? "" : cbAnalysisHost.Text, "RQ_001");
                                         break;
                                     case "安全帽报警":
                                         dgData.ItemsSource = logic.QueryRealAlarms(dpStart.Text, dpEnd.Text, cbAnalysisHost.Text.Equals("全部") ? "" : cbAnalysisHost.Text, "XW_001");
                                         break;
                                     case "工装报警":
                                         dgData.ItemsSource = logic.QueryRealAlarms(dpStart.Text, dpEnd.Text, cbAnalysisHost.Text.Equals("全部") ? "" : cbAnalysisHost.Text, "XW_023");
                                         break;
                                     case "堆煤报警":
                                         dgData.ItemsSource = logic.QueryRealAlarms(dpStart.Text, dpEnd.Text, cbAnalysisHost.Text.Equals("全部") ? "" : cbAnalysisHost.Text, "PD_006");
                                        break;
                                     case "大块煤报警":
                                        dgData.ItemsSource = logic.QueryRealAlarms(dpStart.Text, dpEnd.Text, cbAnalysisHost.Text.Equals("全部") ? "" : cbAnalysisHost.Text, "PD_003");
                                        break;
                                     case "异物报警":
                                        dgData.ItemsSource = logic.QueryRealAlarms(dpStart.Text, dpEnd.Text, cbAnalysisHost.Text.Equals("全部") ? "" : cbAnalysisHost.Text, "PD_001");
                                        break;
                                     case "皮带带人":
                                         dgData.ItemsSource = logic.QueryRealAlarms(dpStart.Text, dpEnd.Text, cbAnalysisHost.Text.Equals("全部") ? "" : cbAnalysisHost.Text, "PD_501");
                                         break;
                                     // An unmatched label falls back to the same query as "所有报警".
                                     default:
                                         dgData.ItemsSource = logic.QueryRealAlarms(dpStart.Text, dpEnd.Text, cbAnalysisHost.Text.Equals("全部") ? "" : cbAnalysisHost.Text);
                                         break;
                                 }
                             }));
                             // Ten one-second sleeps on this worker thread hold every query result
                             // for at least 10 s before the count is announced.
                             int i = 10;
                             while (i > 0)
                             {
                                 Thread.Sleep(1000);
                                 i--;
                             }
                             Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.SystemIdle, new Action(() =>
                             {
                                 // The count is read back from the grid's ItemsSource, which the
                                 // query callback set to a List<RealAlarms>, so the announcement
                                 // and the status text show the same count.
                                 Voice.Speaking("查询到" + ((List<RealAlarms>)dgData.ItemsSource).Count.ToString() + "条记录");
                                 textShowResult.Text = "查询结束，一共查询到" + ((List<RealAlarms>)dgData.ItemsSource).Count.ToString() + "条记录!查询时间" + ((int)(DateTime.Now.Subtract(Convert.ToDateTime(StartQueryTime)).TotalSeconds)).ToString()+"秒" ;
                                 ucWait.Visibility = System.Windows.Visibility.Hidden;
                                 popupWait.IsOpen=false;
                                 // Clearing the flag here lets the refresh loop return to drawing
                                 // the selected row's picture.
                                 isQuerying = false;
                             }));

                         });
                        // The query thread is a background thread, so closing the application does
                        // not wait for its ten-second hold.
                        Thread t1 = new Thread(startquery);
                        t1.IsBackground = true;
                        t1.Start();
                        break;
                    case "gridOutput":
                        DataTable dt = null;
                        // The switch chooses the row type for the export from the selected alarm
                        // type; any label without its own case exports RealAlarms rows.
                        switch (cbAlarmType.SelectedValue as string)
                        {
                            case "煤量检测":
                                dt = ToDataTable(dgData.ItemsSource as List<CoalWeight>);
                                break;
                            case "激光测距":
                                dt = ToDataTable(dgData.ItemsSource as List<LaserDistance>);
                                break;
                            case "车辆识别":
                                dt = ToDataTable(dgData.ItemsSource as List<CarPlate>);
                                break;
                            case "人数统计":
                                dt = ToDataTable(dgData.ItemsSource as List<PeopleCount>);
                                break;
                            default:
                                textShowResult.Text = "正在导出数据，请稍等。。。";
                                // If ItemsSource is not a List<RealAlarms>, the as cast gives null
                                // and ToDataTable returns a table that has columns but no rows.
                                dt = ToDataTable(dgData.ItemsSource as List<RealAlarms>);
                                textShowResult.Text = "导出数据完成！共导出：" + dt.Rows.Count.ToString() +"条记录";
                                break;
                        }
                        // An empty table shows a message box instead of starting the save.
                        if (dt.Rows.Count > 0)
                        {
                            ExcelHelper.xlxs.SaveFileAsyn(dt);
                        }
                        else
                        {
                            MessageBox.Show("没有查询到有效数据");
                        }
                        break;
                    case "gridReturn":
                        // Walks up the visual tree from this page until a Frame is found or the
                        // root is reached.
                        while (obj != null && frame == null)
                        {
                            frame = obj as Frame;
                            obj = VisualTreeHelper.GetParent(obj);
                        }
                        if (frame != null)
                        {
                            // The hosting frame navigates to the relative URI held in
                            // ConfigSetViewModel.Instance.Menu.
                            frame.Source = new Uri(ConfigSetViewModel.Instance.Menu, UriKind.Relative);
                        }
                        break;
                    default:
                        break;
                }
            }
        }
        /// <summary>
        /// Builds a table with one column per public property of the static type T and one row per
        /// item, with values in property order. For example, three properties and five items give
        /// three columns and five rows. A null or empty collection returns the columns with no
        /// rows.
        /// </summary>
        public static DataTable ToDataTable<T>(IEnumerable<T> collection)
        {
            var props = typeof(T).GetProperties();
            var dt = new DataTable();
            dt.Columns.AddRange(props.Select(p => new DataColumn(p.Name, p.PropertyType)).ToArray());
            if (collection == null || collection.Count() == 0)
            {
                return dt;
            }
            for (int i = 0; i < collection.Count(); i++)
            {
                ArrayList tempList = new ArrayList();
                foreach (PropertyInfo pi in props)
                {
                    object obj = pi.GetValue(collection.ElementAt(i), null);
                    tempList.Add(obj);
                }
                object[] array = tempList.ToArray();
                // With no primary key on the table, LoadDataRow always appends a new row, and
                // acceptChanges true marks it unchanged.
                dt.LoadDataRow(array, true);
            }
            return dt;
        }
        /// <summary>
        /// Commas are turned into "~" before splitting, so both separators split the text: "a,b~c"
        /// gives "a", "b" and "c".
        /// </summary>
        private string[] Translate(string text)
        {

            text = text.Replace(",", "~");
            System.Text.RegularExpressions.RegexOptions options = System.Text.RegularExpressions.RegexOptions.IgnoreCase;
            string[] strRedut = Regex.Split(text, "~", options);
            return strRedut;
        }
        /// <summary>
        /// Shows the same bitmap as the small view in the enlarged popup; nothing happens until a
        /// picture has been drawn.
        /// </summary>
        private void pic_MouseEnter(object sender, EventArgs e)
        {
            if (alarmPicMax != null && showBmp != null)
            {
                alarmPicMax.Image = showBmp;
                popupPic.IsOpen = true;
            }
        }

        private void pic_MouseLeave(object sender, EventArgs e)
        {
            popupPic.IsOpen = false;
        }

        /// <summary>
        /// Delay between dispatcher posts in the refresh loop: 1000 ms while querying, 100 ms once
        /// a row is selected afterwards.
        /// </summary>
        int SleepTime = 100;
        private void Windows_Loaded(object sender, RoutedEventArgs e)
        {
            // A single ImageBrush, loaded from a relative path, is shared as the background of all
            // three menu grids.
            ImageBrush brush = new ImageBrush();
            brush.ImageSource = new BitmapImage(new Uri("config/button1.jpg", UriKind.Relative));
            brush.Stretch = Stretch.Fill;
            gridReturn.Background = brush;
            gridQuery.Background = brush;
            gridOutput.Background = brush;
        }

        private void Windows_UnLoaded(object sender, RoutedEventArgs e)
        {
            // Ends the refresh loop; the query thread is not stopped here and still posts its
            // final result.
            isRunning = false;
        }
    }
}
