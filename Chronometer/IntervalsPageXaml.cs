/*
 * Non-generic base that ties the intervals page to IntervalsViewModel through BaseContentPage.
 */
using Xamarin.Forms;

namespace Chronometer
{
    public class IntervalsPageXaml : BaseContentPage<IntervalsViewModel>
    {
        public IntervalsPageXaml()
        {
        }
    }
}
