/*
 * A templated WPF control that shows an icon picked by a message level, next to a message text and
 * a tip text. The static constructor registers the default style key and loads one bitmap per
 * level into a shared dictionary. OnApplyTemplate finds three named parts in the template and
 * pushes the current values into them. After that, each property's change callback pushes its new
 * value into the matching part. The update helpers do nothing until the template is applied,
 * because the part fields stay null until then.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace PVA.Controls
{
    public class IconicMessage : Control
    {
        #region Static constructor
        static IconicMessage()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(IconicMessage),
                new FrameworkPropertyMetadata(typeof(IconicMessage)));

            // Static field initializers run before this body, so LevelIconsNames is already filled
            // and LevelIcons is an empty dictionary ready to be written.
            foreach (var iconEntry in LevelIconsNames)
            {
                var icon = new BitmapImage();
                icon.BeginInit();
                icon.UriSource = new Uri(@"pack://application:,,,/PVA;component/images/" + iconEntry.Value);
                icon.EndInit();

                // Every instance shares these bitmaps, so each icon is loaded once per
                // application.
                LevelIcons[iconEntry.Key] = icon;
            }
        }
        #endregion

        #region Control overrides
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // If the template has no such part, GetTemplateChild returns null and
            // UpdateMessageIcon skips it. A part of another type makes the cast throw.
            _messageIcon = (Image)GetTemplateChild("PART_MessageIcon");
            UpdateMessageIcon();

            _messageText = (TextBlock)GetTemplateChild("PART_MessageText");
            UpdateMessageText();

            _tipText = (TextBlock)GetTemplateChild("PART_TipText");
            UpdateTipText();
        }
        #endregion

        #region Public dependency properties
        public enum MessageLevel
        {
            Information,
            Ok,
            Warning,
        }

        /// <summary>
        /// The default is Information, so the information icon shows until Level is set.
        /// </summary>
        public static readonly DependencyProperty LevelProperty =
            DependencyProperty.Register("Level", typeof(MessageLevel), typeof(IconicMessage),
                new UIPropertyMetadata(MessageLevel.Information, OnLevelPropertyChanged));

        public MessageLevel Level
        {
            get { return (MessageLevel)GetValue(LevelProperty); }
            set { SetValue(LevelProperty, value); }
        }

        /// <summary>
        /// Only the icon depends on Level, so only the icon is refreshed.
        /// </summary>
        private static void OnLevelPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            ((IconicMessage)obj).UpdateMessageIcon();
        }

        public static readonly DependencyProperty MessageProperty =
            DependencyProperty.Register("Message", typeof(string), typeof(IconicMessage),
                new UIPropertyMetadata("", OnMessagePropertyChanged));

        public string Message
        {
            get { return (string)GetValue(MessageProperty); }
            set { SetValue(MessageProperty, value); }
        }

        private static void OnMessagePropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            ((IconicMessage)obj).UpdateMessageText();
        }

        public static readonly DependencyProperty TipProperty =
            DependencyProperty.Register("Tip", typeof(string), typeof(IconicMessage),
                new UIPropertyMetadata("", OnTipPropertyChanged));

        public string Tip
        {
            get { return (string)GetValue(TipProperty); }
            set { SetValue(TipProperty, value); }
        }

        private static void OnTipPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            ((IconicMessage)obj).UpdateTipText();
        }
        #endregion

        #region Private auxiliary functions
        private void UpdateMessageIcon()
        {
            if (_messageIcon != null)
            {
                // Each of the three MessageLevel values has an entry in LevelIcons, so the lookup
                // works for every named level.
                _messageIcon.Source = LevelIcons[Level];
            }
        }

        private void UpdateMessageText()
        {
            if (_messageText != null)
            {
                _messageText.Text = Message;
            }
        }

        private void UpdateTipText()
        {
            if (_tipText != null)
            {
                _tipText.Text = Tip;
            }
        }
        #endregion

        #region Private fields
        private Image _messageIcon;
        private TextBlock _messageText;
        private TextBlock _tipText;
        #endregion

        #region Private static data
        private static readonly Dictionary<MessageLevel, BitmapImage> LevelIcons =
            new Dictionary<MessageLevel, BitmapImage>();

        private static readonly Dictionary<MessageLevel, string> LevelIconsNames =
            new Dictionary<MessageLevel, string>
            {
                { MessageLevel.Information, @"MessageInfo.png" },
                { MessageLevel.Ok, @"MessageOk.png" },
                { MessageLevel.Warning, @"MessageWarning.png" },
            };
        #endregion
    }
}
