/*
 * Reports whether a save succeeded, with an optional message for the user and a Severity.
 */
namespace Priderel.PatientPortal.ServiceModels.Core
{
    public class GenericSaveResponse
    {
        protected GenericSaveResponse()
        {
        }

        /// <summary>
        /// Without a message, Severity is set to None and UserMessage stays null.
        /// </summary>
        public GenericSaveResponse(bool success)
        {
            Success = success;
            Severity = Severity.None;
        }

        public GenericSaveResponse(bool success, string userMessage, Severity severity = Severity.None)
        {
            Success = success;
            UserMessage = userMessage;
            Severity = severity;
        }

        public bool Success { get; set; }

        public string UserMessage { get; set; }

        public Severity Severity { get; set; }
    }
}
