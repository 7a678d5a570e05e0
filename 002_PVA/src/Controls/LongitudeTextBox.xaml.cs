/*
 * Location text box for longitude. It overrides RerequestEntryFromUser to ask the user to confirm
 * a longitude whose sign disagrees with the local time zone's base UTC offset. It returns the
 * Yes/No message box result, or false when no confirmation is needed.
 */
using System;

namespace PVA.Controls
{
    public class LongitudeTextBox : LocationTextBox
    {
        public LongitudeTextBox()
        {
            IsLatitude = false;
        }

        protected override bool RerequestEntryFromUser(double? location)
        {
            if (!location.HasValue)
                return false;

            var currentTimeZone = TimeZoneInfo.Local;
            float? utcOffsetHours = (float)currentTimeZone.BaseUtcOffset.TotalHours;
            if (!utcOffsetHours.HasValue)
                return false;

            // The hh\:mm TimeSpan format drops the sign, so the sign is added by hand; an offset
            // of -5 h becomes "-05:00".
            string utcOffsetString = currentTimeZone.BaseUtcOffset.ToString("hh\\:mm");
            var utcOffsetInHour = string.Format("{0}{1}",
                (utcOffsetHours > 0) ? "+" : "-",
                utcOffsetString);

            var confirmationMessage = String.Empty;
            // Offsets strictly between -1 and +1 hours never prompt. For example, an offset of -5
            // h with longitude 10 asks for east confirmation, and +2 h with longitude -3 asks for
            // west confirmation.
            if (utcOffsetHours <= -1 && location.Value > 0)
                confirmationMessage = ManagedLocale.Locale.FormatString(@"PVA:Resources:IDS_ConfirmEastLongitude", utcOffsetInHour);
            else if (utcOffsetHours >= 1 && location.Value < 0)
                confirmationMessage = ManagedLocale.Locale.FormatString(@"PVA:Resources:IDS_ConfirmWestLongitude", utcOffsetInHour);

            if (string.IsNullOrEmpty(confirmationMessage))
                return false;

            return PVA.Windows.MessageBox.Show(confirmationMessage, ManagedLocale.Locale.LoadString(@"PVA:Resources:IDS_Warning"), PVA.Windows.MessageBox.ButtonStyle.YesNo);
        }
    }
}
