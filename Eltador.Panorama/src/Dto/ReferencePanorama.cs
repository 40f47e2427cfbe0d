/*
 * Refers to a panorama by GUID together with its position in a tour.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Eltador.Panorama.Dto
{
    public class ReferencePanorama
    {
        [Required]
        public Guid Guid { get; set; }
        [Required]
        public int Index { get; set; }
    }
}
