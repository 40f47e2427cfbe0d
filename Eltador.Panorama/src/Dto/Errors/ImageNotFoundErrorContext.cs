/*
 * Error details naming the panorama and the type of its missing image.
 */
using System;

namespace Eltador.Panorama.Dto.Errors
{
    public class ImageNotFoundErrorContext
    {
        public Guid PanoramaGuid { get; set; }
        public string ImageType { get; set; }
    }
}
