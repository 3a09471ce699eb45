/*
 * Supplies the notes list to the notes page. LoadCommand runs LoadAsync, which awaits the data
 * manager's fetch and then takes its Notes, and the Notes setter notifies bindings.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Chronometer
{
    public class NotesViewModel : BaseViewModel
    {
        private List<Note> _notes;

        public List<Note> Notes
        {
            get { return _notes; }
            set
            {
                _notes = value;
                NotifyPropertyChanged("Notes");
            }
        }

        private Command loadCommand;

        public NotesViewModel()
        {
        }

        public async Task LoadAsync()
        {
            await DataManager.Instance.GetNotesAsync();
            // After a load Notes is never null, because an empty list stands in when the data
            // manager has none.
            if (DataManager.Instance.Notes != null)
            {
                // Shares the data manager's list instance rather than copying it.
                Notes = DataManager.Instance.Notes;
            }
            else
            {
                Notes = new List<Note>();
            }
        }

        public Command LoadCommand
        {
            get
            {
                // Built once and then cached. Because the lambda is async, Execute returns before
                // loading finishes.
                return loadCommand ?? (loadCommand = new Command(async () => await LoadAsync()));
            }
        }
    }
}
