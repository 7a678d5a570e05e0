using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PVA.Windows;

namespace PVA.History
{
    /// <summary>
    /// The list of recent projects (ProjectHistory), refreshed when a project is opened. A double
    /// click on a project, or a project file dropped on the list, opens it.
    /// </summary>
    public class ProjectHistoryListView : ListView
    {
        public ProjectHistoryListView()
        {
            Loaded += (sender, e) =>
                {
                    ProjectHistory.Changed += OnHistoryChanged;
                    ItemsSource = ProjectHistory.Items;
                };
            Unloaded += (sender, e) => ProjectHistory.Changed -= OnHistoryChanged;
            MouseDoubleClick += OnMouseDoubleClick;
            Drop += OnDrop;
        }

        private void OnHistoryChanged(object sender, EventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() => ItemsSource = ProjectHistory.Items));
        }

        private void OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var item = SelectedItem as ProjectHistoryItem;
            if (item != null)
                MainWindowMenu.LoadProject(item.FilePath);
        }

        private void OnDrop(object sender, DragEventArgs e)
        {
            var files = e.Data.GetData(DataFormats.FileDrop) as string[];
            if (files != null && files.Length > 0)
                MainWindowMenu.LoadProject(files[0]);
        }
    }
}
