/*
 * State of one online panorama view as returned by the state endpoints.
 */
namespace Eltador.Panorama.Dto
{
    public class PanoramaServerStateData
    {
        public string ViewId { get; set; }
        /// <summary>
        /// Defaults to true, so a payload that omits this field still reads as valid.
        /// </summary>
        public bool IsValid { get; set; } = true;
        public bool IsDeleted { get; set; }
        public bool IsTrial { get; set; }
        public int ViewCount { get; set; }
        public string LastView { get; set; }
    }
}
