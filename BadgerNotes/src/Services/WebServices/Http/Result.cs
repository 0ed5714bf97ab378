/*
 * Success-or-failure outcome with no payload, created through the two static factories.
 */
namespace BadgerNotes.Services.WebServices.Http
{
    public class Result
    {
        public static Result WasSuccess()
        {
            return new Result
            {
                Success = true
            };
        }

        public static Result WasFailure(string message)
        {
            return new Result
            {
                Success = false,
                Message = message
            };
        }


        public bool Success { get; set; }

        /// <summary>
        /// Only WasFailure sets this, so after WasSuccess it stays null.
        /// </summary>
        public string Message { get; set; }
    }
}
