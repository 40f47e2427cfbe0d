/*
 * Upload target from RequestUploadAsync: the package id and the absolute URL for UploadAsync.
 */
using System;

namespace Eltador.WebStandalone.Dto
{
    public class UploadPackageTarget
    {
        public Guid Id { get; set; }

        public string UploadUrl { get; set; }
    }
}
