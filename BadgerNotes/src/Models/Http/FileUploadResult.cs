/*
 * Extends Result with the new file's Guid and extension; WasSuccess fills both, while WasFailure
 * leaves them at their defaults and sets only Message.
 */
using System;

namespace BadgerNotes.Models.Http
{
    public class FileUploadResult : Result
    {
        public static FileUploadResult WasSuccess(Guid id, string extension) => new FileUploadResult { Success = true, Id = id, Extension = extension };
        public Guid Id { get; set; }
        public string Extension { get; set; }

        public static FileUploadResult WasFailure(string message) => new FileUploadResult { Success = false, Message = message };
    }
}
