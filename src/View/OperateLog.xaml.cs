/*
 * Looks up operation log entries by date range and operator name and shows them in a grid, or
 * returns to the menu page. Both actions run from one mouse handler that branches on which grid
 * was clicked.
 */
using AiVideoSystem.Logic;
using AiVideoSystem.ViewModel;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace AiVideoSystem.View
{
    /// <summary>
    /// operateLog.xaml 的交互逻辑
    /// </summary>
    public partial class OperateLog : Page
    {
        public OperateLog()
        {
            InitializeComponent();
            // Bindings resolve against the shared singleton view model, the same instance whose
            // Menu and CameraList the return branch reads.
            this.DataContext = ConfigSetViewModel.Instance;
            // Both pickers start on today, so a query made right away covers just today once the
            // end date is moved a day forward.
            dpStart.SelectedDate = DateTime.Now;
            dpEnd.SelectedDate = DateTime.Now;
        }

        private void Grid_ButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is Grid)
            {
                Grid grid = sender as Grid;

                Frame resultFrame = null;
                var obj = VisualTreeHelper.GetParent(this);
                // The grid's Name from the markup chooses the action; a grid with any other name
                // does nothing.
                switch (grid.Name)
                {
                    case "gridQuery":
                        // One day is added so the end date is inclusive: an end of today becomes
                        // tomorrow's date, and entries logged at any time today still match.
                        // A cleared end picker counts as today.
                        DateTime dtEnd = (dpEnd.SelectedDate ?? DateTime.Today).AddDays(1);
                        // Both dates go in as text in the current culture's short date form, and
                        // the last two filters are left empty.
                        dgData.ItemsSource = LogLogic.QueryOperatorLog(dpStart.Text, dtEnd.ToShortDateString(), cbOperateName.Text, "", "");
                        break;
                    case "gridReturn":
                        // Climbs the visual tree from this page to the nearest ancestor that is a
                        // Frame, which is the one navigated.
                        while (obj != null && resultFrame == null)
                        {
                            resultFrame = obj as Frame;
                            obj = VisualTreeHelper.GetParent(obj);
                        }
                        resultFrame.Navigate(new Uri(ConfigSetViewModel.Instance.Menu, UriKind.Relative));
                        foreach (var camera in ConfigSetViewModel.Instance.CameraList)
                        {
                            var thread = new System.Threading.Thread(() =>
                            {
                            });
                            thread.IsBackground = true;
                            thread.Start();
                        }
                        break;
                }
            }
        }
    }
}
