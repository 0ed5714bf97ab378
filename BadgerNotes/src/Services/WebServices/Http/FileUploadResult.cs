/*
 * Result subtype for file uploads built through two factories: success carries the new Id and
 * extension, failure carries only a message.
 */
using System;

namespace BadgerNotes.Services.WebServices.Http
{
    public class FileUploadResult : Result
    {
        public static FileUploadResult WasSuccess(Guid id, string extension)
        {
            return new FileUploadResult
            {
                Success = true,
                Id = id,
                Extension = extension
            };
        }

        /// <summary>
        /// Id stays Guid.Empty and Extension null here, so callers should check Success first.
        /// </summary>
        public static FileUploadResult WasFailure(string message)
        {
            return new FileUploadResult
            {
                Success = false,
                Message = message
            };
        }

        public Guid Id { get; set; }
        public string Extension { get; set; }
    }
}
