/*
 * Contract for measuring text width and picking a font size that fits.
 */
namespace Chronometer
{
    public interface IText
    {
        double calculateWidth(string text);

        double getFittestFontSize(string text, string fontFamily, double totalWidth);
    }
}
