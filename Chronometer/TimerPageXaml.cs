/*
 * Non-generic base that ties the timer page to TimerViewModel through BaseContentPage.
 */
using Xamarin.Forms;

namespace Chronometer
{
    public class TimerPageXaml : BaseContentPage<TimerViewModel>
    {
        public TimerPageXaml()
        {
        }
    }
}
