using System;
using System.Drawing; // for converting Icon to ImageSource
using System.Windows;
using System.Windows.Interop; // for converting Icon to ImageSource
using System.Windows.Media;
using System.Windows.Media.Imaging; // for converting Icon to ImageSource

using ManagedLocale;

namespace PVA.Windows
{
    /// <summary>
    /// Interaction logic for MessageBox.xaml
    /// </summary>
    public partial class MessageBox
    {
        private readonly ButtonStyle _mBtnStyle;
        private readonly string _mMessage;

        /// <summary>
        /// Frees a GDI object, such as the bitmap handle that Bitmap.GetHbitmap creates.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("gdi32.dll")]
        internal static extern bool DeleteObject(IntPtr hObject);

        /// <summary>
        /// Loads one of a number of standard system icons.
        /// These icons are user customizable as part of the system theme.
        /// </summary>
        public static Icon GetIcon(MessageBoxIcon icon)
        {
            // Only these members map to a system icon; None, Shield and WinLogo fall to the
            // default and give no icon.
            switch (icon)
            {
                case MessageBoxIcon.Application:
                    return SystemIcons.Application;

                case MessageBoxIcon.Asterisk:
                    return SystemIcons.Asterisk;

                case MessageBoxIcon.Error:
                    return SystemIcons.Error;

                case MessageBoxIcon.Exclamation:
                    return SystemIcons.Exclamation;

                case MessageBoxIcon.Hand:
                    return SystemIcons.Hand;

                case MessageBoxIcon.Information:
                    return SystemIcons.Information;

                case MessageBoxIcon.Question:
                    return SystemIcons.Question;

                case MessageBoxIcon.Warning:
                    return SystemIcons.Warning;

                default:
                    // A null icon leaves the Image collapsed in every Show overload.
                    return null;
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public MessageBox()
        {
            // this should never happen but is required for the
            // compiled xaml to build
        }


        internal MessageBox(String msg, String caption, ButtonStyle btnStyle, 
                            String oKBtnText = null, String cancelBtnText = null, String doNotShowText = null)
        {
            // Message and BtnStyle are plain properties with no change notification, so they must
            // be set before InitializeComponent creates the bindings that read them.
            _mBtnStyle = btnStyle;
            _mMessage = msg;

            Title = caption;

            // A defaulted OkText is a resource key, not display text; the XAML resolves it through
            // ResourceStringConverter.
            if (oKBtnText == null) SetOkButtonText(btnStyle);
            else OkText = oKBtnText;

            // A defaulted CancelText is a resource key, resolved in the XAML through
            // ResourceStringConverter.
            if (cancelBtnText == null) SetCancelButtonText(btnStyle);
            else CancelText = cancelBtnText;

            // Unlike the button texts, this is stored as loaded text, because its XAML binding has
            // no converter.
            if (doNotShowText == null) DoNotShowAgainText = Locale.LoadString("PVA:Resources:IDS_DoNotShowThisMessageAgain");
            else DoNotShowAgainText = doNotShowText;

            // Runs after every bound property is set so the first binding pass sees final values.
            InitializeComponent();
        }

        /// <summary>
        /// Returns message.
        /// </summary>
        public String Message
        {
            get { return _mMessage; }
        }

        /// <summary>
        /// Returns button style.
        /// </summary>
        public ButtonStyle BtnStyle
        {
            get { return _mBtnStyle; }
        }

        /// <summary>
        /// Returns text to be displayed in the OK button.
        /// </summary>
        public String OkText { get; internal set; }

        /// <summary>
        /// Returns text to be displayed in the Cancel/No button.
        /// </summary>
        public String CancelText { get; internal set; }

        /// <summary>
        /// Returns custom do not show again text
        /// </summary>
        public string DoNotShowAgainText { get; internal set; }

        /// <summary>
        /// Standard Show method of the message box
        /// This method simply shows a message with an Ok button
        /// </summary>
        public static Boolean Show (String msg)
        {
            return Show(msg, String.Empty, ButtonStyle.Ok);
        }

        /// <summary>
        /// Standard Show method of the message box
        /// </summary>
        public static Boolean Show (String msg, ButtonStyle btnStyle)
        {
            return Show(msg, String.Empty, btnStyle);
        }

        /// <summary>
        /// Standard Show method of the message box
        /// </summary>
        public static Boolean Show(String msg, String caption)
        {
            return Show(msg, caption, ButtonStyle.Ok);
        }

        /// <summary>
        /// Standard Show method of the message box
        /// </summary>
        public static Boolean Show (String msg, String caption, MessageBoxIcon icon)
        {
            return Show(msg, caption, ButtonStyle.Ok, icon);
        }

        /// <summary>
        /// Standard Show method of the message box
        /// </summary>
        public static Boolean Show (String msg, String caption, ButtonStyle btnStyle, MessageBoxIcon requestedIcon)
        {
            // The checkbox is hidden in this overload, so its state is never reported.
            var msgBox = new MessageBox(msg, caption, btnStyle)
            {
                mDoNotShowAgainCheck =
                {
                    Visibility = Visibility.Collapsed
                }
            };

            // Get appropriate icon
            Icon icon = GetIcon(requestedIcon);

            // Convert icon to ImageSource
            if (icon != null)
            {
                // Scaled to 40 by 40 to match the Image size in the XAML.
                Bitmap iconBmp = icon.ToBitmap();
                Bitmap bmp = new Bitmap(iconBmp, 40, 40);
                IntPtr hBitmap = bmp.GetHbitmap();
                ImageSource wpfBmp = Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                // The image source holds its own copy, so the handle and the bitmaps are freed now.
                DeleteObject(hBitmap);
                bmp.Dispose();
                iconBmp.Dispose();

                // Assign the Bitmap to the Image control
                msgBox.mIcon.Source = wpfBmp;
                msgBox.mIcon.Visibility = Visibility.Visible;
            }
            // Needed for WindowStartupLocation CenterOwner to centre on the main window.
            msgBox.Owner = App.Current.MainWindow;

            Boolean? res = msgBox.ShowDialog();
            // True only when DialogResult is true; closing the window or pressing Cancel gives
            // null or false, both reported as false.
            return res.HasValue && res.Value;
        }

        /// <summary>
        /// Standard Show method of the message box
        /// </summary>
        public static Boolean Show(String msg, String caption, ButtonStyle btnStyle)
        {
            // Same as the icon overload minus the icon; the checkbox is hidden.
            var msgBox = new MessageBox(msg, caption, btnStyle)
            {
                mDoNotShowAgainCheck =
                {
                    Visibility = Visibility.Collapsed
                }
            };
            msgBox.Owner = App.Current.MainWindow;

            Boolean? res = msgBox.ShowDialog();
            return res.HasValue && res.Value;
        }

        /// <summary>
        /// Standard Show method of the message box
        /// </summary>
        public static Boolean Show (String msg, String caption, ButtonStyle btnStyle, MessageBoxIcon requestedIcon, 
                                    Boolean showDoNotShowCheck, out Boolean doNotShowCheck)
        {
            // The checkbox is shown only on request; a hidden one stays unchecked, so
            // doNotShowCheck comes back false.
            var msgBox = new MessageBox(msg, caption, btnStyle)
            {
                mDoNotShowAgainCheck =
                {
                    Visibility = showDoNotShowCheck ? Visibility.Visible : Visibility.Collapsed
                }
            };

            // Get appropriate icon
            Icon icon = GetIcon(requestedIcon);

            // Convert icon to ImageSource
            if (icon != null)
            {
                Bitmap iconBmp = icon.ToBitmap();
                Bitmap bmp = new Bitmap(iconBmp, 40, 40);
                IntPtr hBitmap = bmp.GetHbitmap();
                ImageSource wpfBmp = Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                // The image source holds its own copy, so the handle and the bitmaps are freed now.
                DeleteObject(hBitmap);
                bmp.Dispose();
                iconBmp.Dispose();

                // Assign the Bitmap to the Image control
                msgBox.mIcon.Source = wpfBmp;
                msgBox.mIcon.Visibility = Visibility.Visible;
            }
            msgBox.Owner = App.Current.MainWindow;

            Boolean? res = msgBox.ShowDialog();
            // Read after ShowDialog returns, when the user's final choice is known; an
            // indeterminate state counts as false.
            doNotShowCheck = msgBox.mDoNotShowAgainCheck.IsChecked.GetValueOrDefault();
            return res.HasValue && res.Value;
        }

        /// <summary>
        /// Standard Show method of the message box
        /// </summary>
        public static Boolean Show(String msg, String caption, ButtonStyle btnStyle, MessageBoxIcon requestedIcon, 
                                    String okBtnText, string cancelBtnText, Boolean showDoNotShowCheck, string doNotShowText,
                                    out Boolean doNotShowCheck)
        {
            // Null button or checkbox texts fall back to the defaults chosen in the constructor; a
            // supplied OK or Cancel text still goes through ResourceStringConverter.
            var msgBox = new MessageBox(msg, caption, btnStyle, okBtnText, cancelBtnText, doNotShowText)
            {
                mDoNotShowAgainCheck =
                {
                    Visibility = showDoNotShowCheck ? Visibility.Visible : Visibility.Collapsed
                }
            };

            // Get appropriate icon
            Icon icon = GetIcon(requestedIcon);

            // Convert icon to ImageSource
            if (icon != null)
            {
                Bitmap iconBmp = icon.ToBitmap();
                Bitmap bmp = new Bitmap(iconBmp, 40, 40);
                IntPtr hBitmap = bmp.GetHbitmap();
                ImageSource wpfBmp = Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                // The image source holds its own copy, so the handle and the bitmaps are freed now.
                DeleteObject(hBitmap);
                bmp.Dispose();
                iconBmp.Dispose();

                // Assign the Bitmap to the Image control
                msgBox.mIcon.Source = wpfBmp;
                msgBox.mIcon.Visibility = Visibility.Visible;
            }
            msgBox.Owner = App.Current.MainWindow;

            Boolean? res = msgBox.ShowDialog();
            // Read after the dialog has closed; an indeterminate state counts as false.
            doNotShowCheck = msgBox.mDoNotShowAgainCheck.IsChecked.GetValueOrDefault();
            return res.HasValue && res.Value;
        }

        /// <summary>
        /// Standard Show method of the message box.
        /// </summary>
        public static Boolean Show (String msg, String caption, ButtonStyle btnStyle, 
                                    Boolean showDoNotShowCheck, out Boolean doNotShowCheck)
        {
            var msgBox = new MessageBox(msg, caption, btnStyle)
            {
                mDoNotShowAgainCheck =
                {
                    Visibility = showDoNotShowCheck ? Visibility.Visible : Visibility.Collapsed
                }
            };
            msgBox.Owner = App.Current.MainWindow;

            Boolean? res = msgBox.ShowDialog();
            // Read after the dialog has closed; an indeterminate state counts as false.
            doNotShowCheck = msgBox.mDoNotShowAgainCheck.IsChecked.GetValueOrDefault();
            return res.HasValue && res.Value;
        }

        /// <summary>
        /// Standard Show method of the message box, with additional UserControl element.
        /// </summary>
        public static Boolean Show (String msg, String caption, ButtonStyle btnStyle, MessageBoxIcon requestedIcon, 
                                    Boolean showDoNotShowCheck, out Boolean doNotShowCheck, FrameworkElement userControl)
        {
            // The caller's control is added under the icon and message row in mContentPanel.
            var msgBox = new MessageBox(msg, caption, btnStyle)
                {
                    mDoNotShowAgainCheck =
                        {
                            Visibility = showDoNotShowCheck ? Visibility.Visible : Visibility.Collapsed
                        }
                };

            // Append content to StackPanel
            msgBox.mContentPanel.Children.Add(userControl);

            // Get appropriate icon
            Icon icon = GetIcon(requestedIcon);

            // Convert icon to ImageSource
            if (icon != null)
            {
                Bitmap iconBmp = icon.ToBitmap();
                Bitmap bmp = new Bitmap(iconBmp, 40, 40);
                IntPtr hBitmap = bmp.GetHbitmap();
                ImageSource wpfBmp = Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                // The image source holds its own copy, so the handle and the bitmaps are freed now.
                DeleteObject(hBitmap);
                bmp.Dispose();
                iconBmp.Dispose();

                // Assign the Bitmap to the Image control
                msgBox.mIcon.Source = wpfBmp;
                msgBox.mIcon.Visibility = Visibility.Visible;
            }
            msgBox.Owner = App.Current.MainWindow;

            Boolean? res = msgBox.ShowDialog();
            doNotShowCheck = msgBox.mDoNotShowAgainCheck.IsChecked.GetValueOrDefault();
            
            // just in case the user control gets reused
            msgBox.mContentPanel.Children.Remove(userControl);
            return res.HasValue && res.Value;
        }

        /// <summary>
        /// Standard Show method of the message box, with additional UserControl element.
        /// </summary>
        public static Boolean Show(String msg, String caption, ButtonStyle btnStyle,
                                    Boolean showDoNotShowCheck, out Boolean doNotShowCheck, FrameworkElement userControl)
        {
            var msgBox = new MessageBox(msg, caption, btnStyle)
            {
                mDoNotShowAgainCheck =
                    {
                        Visibility = showDoNotShowCheck ? Visibility.Visible : Visibility.Collapsed
                    }
            };

            // Append content to StackPanel
            msgBox.mContentPanel.Children.Add(userControl);

            msgBox.Owner = App.Current.MainWindow;

            Boolean? res = msgBox.ShowDialog();
            doNotShowCheck = msgBox.mDoNotShowAgainCheck.IsChecked.GetValueOrDefault();

            // just in case the user control gets reused
            msgBox.mContentPanel.Children.Remove(userControl);
            return res.HasValue && res.Value;
        }

        /// <summary>
        /// Sets the text in the Ok button from parameter.
        /// </summary>
        private void SetOkButtonText (ButtonStyle btnStyle)
        {
            // Any style not listed leaves OkText null.
            switch (btnStyle)
            {
                case ButtonStyle.YesNo:
                    OkText = "PVA:Resources:IDS_Yes";
                    break;

                case ButtonStyle.OkCancel:
                case ButtonStyle.Ok:
                    OkText = "PVA:Resources:IDS_Ok";
                    break;

                case ButtonStyle.IAgree:
                    OkText = "PVA:Resources:IDS_IAgree";
                    break;
            }
        }

        /// <summary>
        /// Sets the text in the Cancel button from parameter.
        /// </summary>
        private void SetCancelButtonText (ButtonStyle btnStyle)
        {
            // OkCancel gets Cancel and every other style No; whether the Cancel button is visible
            // is decided by CancelBtnVisibilityConverter.
            CancelText = btnStyle == ButtonStyle.OkCancel ? "PVA:Resources:IDS_Cancel" : "PVA:Resources:IDS_No";
        }

        /// <summary>
        /// OK, Yes or I Agree closes the dialog with DialogResult true, the answer Show returns.
        /// </summary>
        private void OkClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
        
        /// <summary>
        /// Selection of buttons to be displayed at the bottom.
        /// </summary>
        public enum ButtonStyle
        {
            /// <summary>
            /// The default OK text and Cancel visibility both switch on these values, so adding a
            /// member means updating SetOkButtonText and CancelBtnVisibilityConverter.
            /// </summary>
            Ok,
            YesNo,
            IAgree,
            OkCancel
        }

        /// <summary>
        /// Icons that can be displayed in the message box.
        /// </summary>
        public enum MessageBoxIcon
        {
            Application,
            Asterisk,
            Error,
            Exclamation,
            Hand,
            Information,
            None,
            Question,
            Shield,
            Warning,
            WinLogo
        }
    }
}
