/*
 * Body for creating a tour from indexed reference panoramas; data-annotation validation rejects it
 * when the panorama list is null or the name is missing or empty.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Eltador.Panorama.Dto
{
    public class CreatePanoramaTourRequest
    {
        [Required]
        public ICollection<ReferencePanorama> ReferencePanoramas { get; set; }
        [Required]
        public string Name { get; set; }
        public TourMode TourMode { get; set; }
        public Guid? ParentGuid { get; set; }
    }
}
