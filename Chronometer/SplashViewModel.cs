/*
 * Splash view model whose command counts app launches in the stored settings.
 */
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Chronometer
{
    public class SplashViewModel : BaseViewModel
    {
        Command registerLaunchCommand;

        public SplashViewModel()
        {
        }

        public async Task RegisterLaunchAsync()
        {
            // The load must be awaited first: Settings is null until it completes, and the count
            // must start from the stored value. For example, a stored 4 becomes 5 and is written
            // back.
            await DataManager.Instance.GetSettingsAsync();

            DataManager.Instance.Settings.Executions++;

            await DataManager.Instance.SaveSettingsAsync();
        }

        /// <summary>
        /// Command to register app launch.
        /// </summary>
        public Command RegisterLaunchCommand
        {
            get { return registerLaunchCommand ?? (registerLaunchCommand = new Command(async () => { await RegisterLaunchAsync(); })); }
        }
    }
}
