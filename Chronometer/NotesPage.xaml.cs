/*
 * Notes screen that reloads notes each time it appears, by running its view model's load command.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Chronometer
{
	public partial class NotesPage : NotesPageXaml 
	{
		public NotesPage ()
		{
			InitializeComponent ();
		}

        protected override void OnAppearing ()
        {           
            base.OnAppearing ();
            ViewModel.LoadCommand.Execute(null);
        }
    }
}
