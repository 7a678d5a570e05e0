/*
 * Frame window that, when built with manualClose, hides instead of closing and resets IsOk to
 * false whenever it becomes visible. This lets one instance be shown repeatedly and its IsOk be
 * read after each use.
 */
using System.ComponentModel;
using System.Windows;

namespace PVA.Controls
{
    public class ManualCloseFrameWindow : FrameWindow
    {
        #region Members

        private bool _manualClose;

        #endregion

        #region Properties

        public bool IsOk { get; set; }

        #endregion

        #region Constructor

        public ManualCloseFrameWindow(bool manualClose)
            : base (false)
        {
            _manualClose = manualClose;

            if (manualClose)
                IsVisibleChanged += LoadMeasurementWindow_IsVisibleChanged;
        }

        #endregion
        #region Private Methods

        private void LoadMeasurementWindow_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                IsOk = false;
            }
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            if (_manualClose)
            {
                Visibility = Visibility.Collapsed;
                // Cancelling keeps the window object alive, and collapsing hides it, so later
                // showing the same instance works again.
                e.Cancel = true;
            }
            base.OnClosing(e);
        }
        #endregion
    }
}
