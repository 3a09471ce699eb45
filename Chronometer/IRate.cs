/*
 * Contract for asking the user for an app review asynchronously.
 */
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Chronometer
{
    public interface IRate
    {
        Task RequestReview();
    }
}
