/*
 * Maps a trip status value, or its name, to one of three configurable objects for the not-started,
 * in-progress and completed states. Null or unparseable input returns null, and conversion runs
 * one way only because ConvertBack always returns null.
 */
using System;
using System.Globalization;
using obbeRa.Models.DataModel;
using Xamarin.Forms;

namespace obbeRa.Converters
{
    public class TripStatusToButtonStateConverter : IValueConverter
    {
        public object NotStartedValue { get; set; }
        public object InProgressValue { get; set; }
        public object CompletedValue { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if(value == null)
                return null;

            // Parsing ignores case, so "inprogress" matches InProgress, and an enum value
            // round-trips through its name. A numeric string parses even when no member has that
            // number; such a status matches no case below and gets NotStartedValue.
            if(!Enum.TryParse(value.ToString(), true, out TripStatus tripStatus))
                return null;

            object notStartedValue = NotStartedValue;
            object inProgressValue = InProgressValue;
            object completedValue = CompletedValue;

            if(NotStartedValue is string notStartedString)
                notStartedValue = notStartedString;

            if (InProgressValue is string inProgressString)
                inProgressValue = inProgressString;

            if (CompletedValue is string completedString)
                completedValue = completedString;

            // This starting value is what any status outside the three cases below receives.
            object returnValue = NotStartedValue;

            switch (tripStatus)
            {
                case TripStatus.NotStarted:
                    returnValue = notStartedValue;
                    break;
                case TripStatus.InProgress:
                    returnValue = inProgressValue;
                    break;
                case TripStatus.Completed:
                    returnValue = completedValue;
                    break;
            }

            return returnValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
