namespace Eltador.Versioning.Dto
{

    /// <summary>
    /// Represents the data structure required when requesting a software update from the versioning service.
    /// This DTO encapsulates property values that identify the client's environment and version.
    /// </summary>
    public class UpdateDataRequest
    {
        /// <summary>
        /// Every property is sent as a URL-encoded query parameter; null strings leave the server
        /// to decide what missing values mean.
        /// </summary>
        public Platform Platform { get; set; }
        public string? CurrentVersion { get; set; }
        public string? HostProgramName { get; set; }
        public string? HostProgramVersion { get; set; }
        public bool IsAlphaUser { get; set; }
    }
}
