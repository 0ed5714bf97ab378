/*
 * Carries a success flag and an optional failure reason. The protected parameterless constructor
 * leaves Success false for subclasses to set later.
 */
namespace Priderel.PatientPortal.ServiceModels.ApiResponses
{
    public class BaseApiResponse
    {
        public bool Success { get; set; }
        public string FailureReason { get; set; }

        protected BaseApiResponse()
        {
        }

        public BaseApiResponse(bool success, string failureReason = null)
        {
            Success = success;
            FailureReason = failureReason;
        }
    }
}
