/*
 * Contract for checking a DataItemGroupViewModel recording asynchronously and translating a
 * Severity into a MessageType; implementations supply both.
 */
using Priderel.PatientPortal.ServiceModels.Core;
using Priderel.PatientPortal.ServiceModels.MotherRegistrationDetailsDataItemGroup;
using Priderel.PatientPortal.ServiceModels.PushNotifications;
using System.Threading.Tasks;

namespace BadgerNotes.Helpers;

public interface IRecordingsHelper
{
    Task<bool> IsRecordingValid(DataItemGroupViewModel digViewModel);
    MessageType MapSeverityToMessageType(Severity severity);
}
