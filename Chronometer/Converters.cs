using System;
using Xamarin.Forms.Internals;

namespace Chronometer
{
    [Preserve(AllMembers = true)]
    public class BoolToNotBoolConverter : global::Xamarin.Forms.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Any value that is not a bool, null included, gives false rather than true.
            if (!(value is bool)) { return false; }
            return !((bool)value);
        }

        /// <summary>
        /// ConvertBack is the same negation, so two-way bindings round-trip.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (!(value is bool)) { return false; }
            return !((bool)value);
        }
    }

    [Preserve(AllMembers = true)]
    public class TickstoHoursComponentConverter : global::Xamarin.Forms.IValueConverter
    {
        /// <summary>
        /// Gets a value representing the hours.
        /// </summary>
        /// <param name="value">Timeout in ticks.</param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns>The hours as at least two digits, or "--".</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null value is not Int64 either, so it returns "--" here; the null check below
            // never yields zero.
            if (!(value is Int64)) { return "--"; }

            long hours = value != null ? Utils.TicksToHours((long)value) : 0;

            string hoursStr = hours.ToString();

            // Single digits get a leading zero, e.g. 7 becomes "07"; values of 100 or more keep
            // all their digits.
            if (hours < 10) { hoursStr = "0" + hoursStr; }

            return hoursStr;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    [Preserve(AllMembers = true)]
    public class TickstoMinutesComponentConverter : global::Xamarin.Forms.IValueConverter
    {
        /// <summary>
        /// Gets a value representing the minutes.
        /// </summary>
        /// <param name="value">Timeout in ticks.</param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns>The minutes as at least two digits, or "--".</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Any value that is not a long, boxed ints included, shows "--".
            if (!(value is Int64)) { return "--"; }

            long minutes = value != null ? Utils.TicksToMinutes((long)value) : 0;

            string minutesStr = minutes.ToString();

            // A leading zero keeps two digits, e.g. 5 becomes "05".
            if (minutes < 10) { minutesStr = "0" + minutesStr; }

            return minutesStr;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    [Preserve(AllMembers = true)]
    public class TickstoSecondsComponentConverter : global::Xamarin.Forms.IValueConverter
    {
        /// <summary>
        /// Gets a value representing the seconds.
        /// </summary>
        /// <param name="value">Timeout in ticks.</param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns>The seconds as two digits, or "--".</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (!(value is Int64)) { return "--"; }

            long seconds = Utils.TicksToTotalSeconds((long)value);

            string secondsStr = seconds.ToString();

            if (seconds < 10) { secondsStr = "0" + secondsStr; }

            return secondsStr;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
