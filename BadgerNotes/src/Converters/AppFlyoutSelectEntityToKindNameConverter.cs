/*
 * Builds the flyout label for a selected care record: a localized prefix picked by record type,
 * then a space and the record's subheader text. Maternity-notes records get the maternity prefix
 * and every other case gets the baby diary prefix. Conversion is one-way.
 */
using System.Globalization;
using BadgerNotes.Models.CareRecord;
using BadgerNotes.Resources.Strings;

namespace BadgerNotes.Converters
{
    public class AppFlyoutSelectEntityToKindNameConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (Equals(value, null))
            {
                return null;
            }

            // A non-null value of another type also gets the baby diary prefix. Its subheader part
            // is empty because the cast gives null, so the label ends with a space.
            if (value is not CareRecordModel)
            {
                return $"{AppResources.FlyoutCareRecordTypeBabyDiary} {(value as CareRecordModel)?.SubHeaderText}";
            }
            else if ((value as CareRecordModel).RecordType == CareRecordType.MaternityNotes)
            {
                return $"{AppResources.FlyoutCareRecordTypeMaternity} {(value as CareRecordModel).SubHeaderText}";
            }
            else 
            {
                return $"{AppResources.FlyoutCareRecordTypeBabyDiary} {(value as CareRecordModel).SubHeaderText}";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) => throw new NotImplementedException();
    }
}
