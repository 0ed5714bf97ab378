/*
 * Reports whether a verification code was sent and whether the send limit was reached. The
 * protected constructor makes outside callers supply both flags.
 */
namespace Priderel.PatientPortal.ServiceModels.Security.VerificationCodes
{
    public class VerificationCodeSendResult
    {
        protected VerificationCodeSendResult()
        {
            
        }

        public VerificationCodeSendResult(bool sent, bool sendLimitReached)
        {
            Sent = sent;
            SendLimitReached = sendLimitReached;
        }

        public bool Sent { get; set; }
        public bool SendLimitReached { get; set; }
    }
}
