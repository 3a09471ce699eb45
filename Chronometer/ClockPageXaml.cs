/*
 * Non-generic base that fixes BaseContentPage's view model type to ClockViewModel.
 */
namespace Chronometer
{
    public class ClockPageXaml : BaseContentPage<ClockViewModel>
    {
    }
}
