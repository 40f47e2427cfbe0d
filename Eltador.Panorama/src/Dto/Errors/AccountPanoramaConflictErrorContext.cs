/*
 * Error details that pair the stored state for a panorama GUID with the conflicting metadata sent
 * for it.
 */
using System;
using Eltador.Panorama.Dto;

namespace Eltador.Panorama.Dto.Errors
{
    public class AccountPanoramaConflictErrorContext
    {
        public Guid Guid { get; set; }
        public AccountPanoramaServerStateData ExistingValue { get; set; }
        public AccountPanoramaMetaData ConflictValue { get; set; }
    }
}
