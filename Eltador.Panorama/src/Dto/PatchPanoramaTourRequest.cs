/*
 * Tour update body with no required fields; the mode is nullable, so it can be left unset.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Eltador.Panorama.Dto
{
    public class PatchPanoramaTourRequest
    {
        public ICollection<ReferencePanorama> ReferencePanoramas { get; set; }
        public TourMode? TourMode { get; set; }
    }
}
