/*
 * Event data for a finished upload that pairs the upload result with the identity of the owner.
 */
using System;

namespace Eltador.WebStandalone.Dto
{
    public class PackageUploadedEventArgs : EventArgs
    {
        public PackageUploadedEventArgs(UploadResult uploadResult, UserIdentity owner)
        {
            UploadResult = uploadResult;
            Owner = owner;
        }

        public UploadResult UploadResult { get; }

        public UserIdentity Owner { get; }
    }
}
