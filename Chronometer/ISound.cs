using System.Threading.Tasks;

namespace Chronometer
{
    public interface ISound
    {
        /// <summary>
        /// Plays a beep.
        /// </summary>
        Task Beep();
    }
}
