/*
 * Popup page that shows developer credit and contact lines in its label; DisplayPopup pushes this
 * same instance onto the popup navigation stack.
 */
using Rg.Plugins.Popup.Extensions;
using System.Threading.Tasks;
using Xamarin.Forms.Xaml;

namespace Chronometer
{
	public partial class AboutPage : Rg.Plugins.Popup.Pages.PopupPage 
	{
		public AboutPage ()
		{
			// Creates the XAML label lbl, so it must run before the label's text is set.
			InitializeComponent ();

            var builder = new System.Text.StringBuilder();
            builder.AppendLine("Developed by Sam Placeholder");
            builder.AppendLine("");
            builder.AppendLine("contact@mail.example");
            lbl.Text = builder.ToString();
		}

        public async Task DisplayPopup()
        {
            await Navigation.PushPopupAsync(this);
        }
	}
}
