/*
 * Code-behind for a note-editing dialog. SetInitialNote records the starting text and resets
 * NoteChanged, OnTextChanged recomputes NoteChanged against that text, and the OK and Cancel
 * handlers set DialogResult before closing.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using PVA.Controls;
using PVA.ViewModels;
using PVA.Utils;
using KivaCore;
using Syncfusion.Windows.Shared;
using System.Windows.Markup;
using System.Xaml;

namespace PVA.Windows
{
    public partial class MeasurementNoteWindow : FrameWindow, IComponentConnector
    {
        public static readonly DependencyProperty NoteProperty =
            DependencyProperty.Register("Note", typeof(string), typeof(MeasurementNoteWindow));

        public string Note
        {
            get { return (string)GetValue(NoteProperty); }
            set { SetValue(NoteProperty, value); }
        }

        
        public static readonly DependencyProperty NoteChangedProperty =
            DependencyProperty.Register("NoteChanged", typeof(bool), typeof(MeasurementNoteWindow));

        public bool NoteChanged
        {
            get { return (bool)GetValue(NoteChangedProperty); }
            set { SetValue(NoteChangedProperty, value); }
        }

        /// <summary>
        /// Holds the text passed to SetInitialNote and is the baseline for NoteChanged.
        /// </summary>
        private string _initialNote;

        public MeasurementNoteWindow()
            : base(false)
        {
            InitializeComponent();
        }

        public void SetInitialNote(string note)
        {
            _initialNote = note;
            Note = note;
            NoteChanged = false;
        }

        void CancelClick(object sender, RoutedEventArgs e)
        {
            // do nothing in viewmodel
            DialogResult = false;
            Close();
        }

        void OkClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        void OnTextChanged(object sender, TextChangedEventArgs args)
        {
            // Typing the original text back clears the flag again: with the initial text abc,
            // editing to abd sets it to true, and returning to abc sets it to false.
            NoteChanged = (String.Compare(_initialNote, Note) != 0);
        }
    }
}
