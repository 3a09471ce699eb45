using System.Threading.Tasks;

namespace Chronometer
{
    public interface ITextToSpeech
    {
        /// <summary>
        /// Initializes Text to Speech
        /// </summary>
        void Initialize ();

        /// <summary>
        /// restoreMusic controls resuming other audio after speaking.
        /// </summary>
        Task Speak(string text, bool restoreMusic);
    }
}
