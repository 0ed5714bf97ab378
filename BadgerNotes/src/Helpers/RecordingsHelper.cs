/*
 * Checks a recording form before it is submitted and maps reading severities to message types.
 * IsRecordingValid walks every line of every group and stops at the first non-numeric entry or
 * out-of-range vital sign, showing an information popup. It returns true only when nothing fails.
 * Pick lists with non-numeric text are exempt from the digit check, and IsDigitsOnly performs that
 * check.
 */
using Priderel.PatientPortal.ServiceModels.MotherRegistrationDetailsDataItemGroup;
using Priderel.PatientPortal.ServiceModels.PushNotifications;
using Priderel.Shared.Mobile.Framework.Popup;
using BadgerNotes.Resources.Strings;
using System.Linq;
using System.Threading.Tasks;
using Priderel.PatientPortal.ServiceModels.Core;
using BadgerNotes.Models.Shared;

namespace BadgerNotes.Helpers
{
    public class RecordingsHelper : IRecordingsHelper
    {
        /// <summary>
        /// These are the line item ids whose values are also checked against their own numeric
        /// range; any other id is only checked for digits.
        /// </summary>
        private const string _o2Saturations = "O2Saturations";
        private const string _pulse = "Pulse";
        private const string _systolicBP = "SystolicBP";
        private const string _diastolicBP = "DiastolicBP";
        private readonly IPopupService _popupService;

        public RecordingsHelper(IPopupService popupService)
        {
            _popupService = popupService;
        }

        public async Task<bool> IsRecordingValid(DataItemGroupViewModel digViewModel)
        {
            // The walk returns at the first failing line, so at most one popup is shown per call.
            foreach (var group in digViewModel.Groups)
            {
                foreach (var element in group.Kids)
                {
                    // The type must match exactly, so subclasses of MaternityDIGLine are not
                    // inspected; only the first item of each line is checked.
                    if (element.GetType() == typeof(MaternityDIGLine))
                    {
                        var lineItem = ((MaternityDIGLine) element).LineItems.First();
                        // Null or empty text counts as digits-only, so blank fields pass. A minus
                        // sign or a decimal point makes the text non-numeric.
                        if (lineItem != null && !IsDigitsOnly(lineItem.StoredStringWorking))
                        {
                            // A pick list with a non-numeric value skips only this line; the rest
                            // of this group's lines are still checked.
                            if (lineItem.GetType() == typeof(MaternityDIGPickList))
                                continue;
                            else
                            {
                                await _popupService.ShowInformationPopup(AppResources.SubmitRecordingError);
                                return false;
                            }
                        }

                        // Empty text and digit strings too large for int, such as 99999999999,
                        // fail TryParse and skip the range check.
                        if (int.TryParse(lineItem.StoredStringWorking, out int enteredValue))
                        {
                            if (lineItem.Id == _o2Saturations || lineItem.Id == _pulse || lineItem.Id == _systolicBP ||
                                lineItem.Id == _diastolicBP)
                            {
                                // The four range-checked ids must belong to text boxes, because
                                // the cast throws otherwise. Min and Max are truncated to int.
                                var textBox = (MaternityDIGTextBox)lineItem;
                                int min = (int)textBox.NumericDetails.NumberRange.Min;
                                int max = (int)textBox.NumericDetails.NumberRange.Max;

                                // Both bounds are inclusive: with a range of 40 to 200, the values
                                // 40 and 200 pass and 201 fails.
                                if (enteredValue < min || enteredValue > max)
                                {
                                    string errorMessage = string.Empty;
                                    switch (lineItem.Id)
                                    {
                                        case _o2Saturations:
                                            errorMessage = AppResources.O2SaturationRange;
                                            break;

                                        case _pulse:
                                            errorMessage = AppResources.PulseRange;
                                            break;

                                        case _systolicBP:
                                            errorMessage = AppResources.SystolicPBRange;
                                            break;

                                        case _diastolicBP:
                                            errorMessage = AppResources.DiastolicBPRange;
                                            break;
                                    }

                                    // The message template receives min as argument 0 and max as
                                    // argument 1.
                                    await _popupService.ShowInformationPopup(string.Format(errorMessage, min, max));
                                    return false;
                                }
                            }
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Severe maps to a red warning and Warn to an amber warning. Every
        /// other severity, including any added later, falls back to informational.
        /// </summary>
        public MessageType MapSeverityToMessageType(Severity severity)
        {
            if (severity == Severity.Severe)
            {
                return MessageType.RedWarningReading;
            }
            
            if (severity == Severity.Warn)
            {
                return MessageType.AmberWarningReading;
            }

            return MessageType.InformationalReading;
        }

        /// <summary>
        /// Accepts only ASCII 0 to 9, so other Unicode digits fail, and null or empty text returns
        /// true. For example, "123" gives true and "12a" gives false.
        /// </summary>
        private bool IsDigitsOnly(string str)
        {
            if (!string.IsNullOrEmpty(str))
            {
                foreach (char c in str)
                {
                    if (c < '0' || c > '9')
                        return false;
                }
            }

            return true;
        }
    }
}
