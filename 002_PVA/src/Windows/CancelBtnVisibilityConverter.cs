/*
 * Maps a MessageBox button style to the visibility of its Cancel/No button for WPF binding: YesNo
 * and OkCancel show it, while Ok and IAgree collapse it.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace PVA.Windows
{
    [ValueConversion(typeof(MessageBox.ButtonStyle), typeof(Visibility))]
    public class CancelBtnVisibilityConverter : IValueConverter
    {
        public Object Convert (Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            // A null value or any value that is not a ButtonStyle throws at this cast.
            switch ((MessageBox.ButtonStyle)value)
            {
                case MessageBox.ButtonStyle.YesNo:
                case MessageBox.ButtonStyle.OkCancel:
                    return Visibility.Visible;

                case MessageBox.ButtonStyle.Ok:
                case MessageBox.ButtonStyle.IAgree:
                    return Visibility.Collapsed;
            }

            // Reached only for a ButtonStyle value outside the four cases above.
            return null;
        }

        public Object ConvertBack (Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
