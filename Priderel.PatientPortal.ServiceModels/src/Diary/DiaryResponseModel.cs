/*
 * Wraps a single Diary as a response body.
 */
namespace Priderel.PatientPortal.ServiceModels.Diary
{
    public class DiaryResponseModel
    {
        public Diary Diary { get; set; }
    }
}
