/*
 * Base outcome type: WasSuccess sets only Success, while WasFailure sets Success to false and
 * records a message.
 */
namespace BadgerNotes.Models.Http
{
    public class Result
    {
        public static Result WasSuccess() => new Result { Success = true };

        public bool Success { get; set; }
        public string Message { get; set; }

        public static Result WasFailure(string message) => new Result { Success = false, Message = message };
    }
}
