using System.Windows.Controls;

namespace PVA.History
{
    /// <summary>
    /// The columns of the recent projects list (name, gauge type, opened, path), set in the
    /// history tab's XAML.
    /// </summary>
    public class ProjectHistoryListViewGridView : GridView
    {
    }
}
