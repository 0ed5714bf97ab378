/*
 * Generic success-or-failure wrapper carrying an optional value and message. The factories set
 * Success, and HasValue checks only for null, so a failure can still carry a value.
 */
namespace BadgerNotes.Models.Http
{
    public class Result<T>
    {
        public T Value { get; set; }
        public bool Success { get; set; }
        public string Message { get; set; }
        public bool HasValue => Value != null;

        public static Result<T> WasSuccess(T data)
        {
            return new Result<T> { Success = true, Value = data };
        }

        /// <summary>
        /// Keeps partial data alongside the failure message.
        /// </summary>
        public static Result<T> WasFailure(T data, string message)
        {
            return new Result<T> { Success = false, Value = data, Message = message };
        }

        public static Result<T> WasFailure(string message)
        {
            return new Result<T> { Success = false, Message = message };
        }
    }
}
