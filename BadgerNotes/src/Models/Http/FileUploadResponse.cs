/*
 * Returns the Guid that identifies a file after it is uploaded.
 */
using System;

namespace BadgerNotes.Models.Http
{
    public class FileUploadResponse
    {
        public Guid Id { get; set; }
    }
}
