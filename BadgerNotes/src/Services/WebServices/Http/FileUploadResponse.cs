/*
 * Holds the Guid id returned after a file upload.
 */
using System;

namespace BadgerNotes.Services.WebServices.Http
{
    public class FileUploadResponse
    {
        public Guid Id { get; set; }
    }
}
