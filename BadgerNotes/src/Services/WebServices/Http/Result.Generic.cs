/*
 * Success or failure outcome that carries an optional typed value and a message. The static
 * factories are the intended way to build instances.
 */
namespace BadgerNotes.Services.WebServices.Http
{
    public class Result<T>
    {
        public static Result<T> WasSuccess(T data)
        {
            return new Result<T>
            {
                Success = true,
                Value = data
            };
        }

        /// <summary>
        /// A failure can still carry data, for example a partial response, alongside its message.
        /// </summary>
        public static Result<T> WasFailure(T data, string message)
        {
            return new Result<T>
            {
                Success = false,
                Value = data,
                Message = message
            };
        }

        public static Result<T> WasFailure(string message)
        {
            return new Result<T>
            {
                Success = false,
                Message = message
            };
        }

        /// <summary>
        /// WasSuccess(null) is allowed, so Success can be true while HasValue is false.
        /// </summary>
        public T? Value { get; set; }

        public bool Success { get; set; }

        public string Message { get; set; }

        /// <summary>
        /// For a value type such as bool, Value is never null, so HasValue stays true even after
        /// WasFailure(message).
        /// </summary>
        public bool HasValue => Value != null;
    }
}
