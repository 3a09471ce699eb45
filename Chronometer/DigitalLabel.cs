/*
 * Label that sets its font to the digital face: "Digital-7Mono" on iOS, "digital7_mono" on
 * Android, and none on WinPhone.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Chronometer
{
    [Preserve(AllMembers = true)]
    public class DigitalLabel : Label
    {
        public DigitalLabel()
        {
            this.FontFamily = Device.OnPlatform(iOS: "Digital-7Mono", Android: "digital7_mono", WinPhone: null);
        }
    }
}
