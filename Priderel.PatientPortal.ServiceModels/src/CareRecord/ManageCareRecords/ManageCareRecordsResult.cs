/*
 * Care record update outcomes, numbered from one; the validator returns Success or one of three
 * failures.
 */
namespace Priderel.PatientPortal.ServiceModels.CareRecord.ManageCareRecords
{
    public enum ManageCareRecordsResult
    {
        Success = 1,
        GeneralError = 2,
        EntityNotFoundFailure = 3,
        LastRemainingVisibleEntityFailure = 4,
        EntityNotClosedFailure = 5,
        InvalidShowRequest = 6
    }
}
