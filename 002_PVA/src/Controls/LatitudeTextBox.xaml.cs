/*
 * Location text box that sets IsLatitude to true when it is constructed.
 */
namespace PVA.Controls
{
    public class LatitudeTextBox : LocationTextBox
    {
        public LatitudeTextBox()
        {
            IsLatitude = true;
        }
    }
}
