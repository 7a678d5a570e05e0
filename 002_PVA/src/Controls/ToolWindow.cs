using System.Windows;

namespace PVA.Controls
{
    /// <summary>
    /// A small dialog over its owner: framed, without the size buttons, and kept off the task bar.
    /// </summary>
    public class ToolWindow : FrameWindow
    {
        public ToolWindow()
            : base(false)
        {
            ShowInTaskbar = false;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
        }
    }
}
