/*
 * Page type hosting StopwatchViewModel through BaseContentPage; its constructor adds nothing.
 */
using Xamarin.Forms;

namespace Chronometer
{
    public class StopwatchPageXaml : BaseContentPage<StopwatchViewModel>
    {
        public StopwatchPageXaml()
        {
        }
    }
}
