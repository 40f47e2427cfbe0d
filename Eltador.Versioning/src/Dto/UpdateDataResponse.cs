/*
 * Carries the update_data reply: newest version, whether it is important, notifications, download
 * link and release kind.
 */
namespace Eltador.Versioning.Dto
{
    public partial class UpdateDataResponse
    {
        public bool IsImportant { get; set; }
        public string? Version { get; set; }
        public string[]? Notifications { get; set; }
        public string? DownloadUrl { get; set; }
        public ReleaseKind Kind { get; set; }
    }
}
