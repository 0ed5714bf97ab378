/*
 * Carries an optional boolean answer in the shared API response shape; Result stays null unless
 * the boolean constructor is used.
 */
namespace Priderel.PatientPortal.ServiceModels.ApiResponses
{
    public class BoolApiResponse : BaseApiResponse
    {
        public bool? Result { get; set; }

        protected BoolApiResponse() { Result = null; }


        public BoolApiResponse(bool success, string failureReason) : base(success, failureReason)
        {
        }
        /// <summary>
        /// Always reports success, with no failure reason.
        /// </summary>
        public BoolApiResponse(bool result) : base(true, null)
        {
            Result = result;
        }
    }
}
