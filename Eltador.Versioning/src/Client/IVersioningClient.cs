using Eltador.Versioning.Dto;

namespace Eltador.Versioning.Client
{

    /// <summary>
    /// Defines the contract for a client that interacts with the Eltador Versioning web service.
    /// This interface provides methods for retrieving software update information and installer lists.
    /// </summary>
    public interface IVersioningClient
    {
        /// <summary>
        /// Sends the client's environment and version and gets back whether a newer, possibly
        /// important, release exists.
        /// </summary>
        Task<UpdateDataResponse> GetUpdateDataAsync(UpdateDataRequest request);
        /// <summary>
        /// Returns an empty string rather than throwing when the service reports failure.
        /// </summary>
        Task<string> GetLatestVersionAsync(Platform platform, ReleaseKind kind, Target target);
        /// <summary>
        /// Returns one installer despite the plural name.
        /// </summary>
        Task<Installer> GetLatestInstallersAsync(Platform platform, ReleaseKind kind, Target target);
        Task<InstallerCollection> GetInstallersAsync(Platform platform, ReleaseKind kind, Target target);
    }
}
