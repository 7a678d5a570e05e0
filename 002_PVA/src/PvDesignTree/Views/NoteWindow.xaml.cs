/*
 * Code-behind for a modal note dialog whose text is exposed through the Comment dependency
 * property; OK closes with a true dialog result, and the close command closes without setting one.
 */
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;
using PVA.Project;

namespace PVA.PvDesignTree.Views
{
    /// <summary>
    /// Interaction logic for NoteWindow.xaml
    /// </summary>
    public partial class NoteWindow
    {
        /// <summary>
        /// Mutable static limit on note length; the text box takes no more (NoteWindow.xaml).
        /// </summary>
        public static int MaxNoteLen = 200;

        public string Comment
        {
            get { return (string)GetValue(CommentProperty); }
            set { SetValue(CommentProperty, value); }
        }
        public static readonly DependencyProperty CommentProperty = DependencyProperty.Register("Comment", typeof(string), typeof(NoteWindow), new PropertyMetadata(null));
        
        public NoteWindow()
        {
            InitializeComponent();
            ui_commentArea.Focus();
            // Makes the window its own data context, so the XAML can bind directly to Comment.
            DataContext = this;

            Owner = OwnerWindowService.ProjectWizardWindow;
        }

        private void CloseCommandHandler(object sender, ExecutedRoutedEventArgs e)
        {
            Close();
        }

        private void OkClick(object sender, RoutedEventArgs e)
        {
            // Gives ShowDialog a true result, which the close-command path leaves unset.
            DialogResult = true;
            Close();
        }
    }
}
