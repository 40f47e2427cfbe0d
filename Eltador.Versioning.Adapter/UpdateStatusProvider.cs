/*
 * Builds an update request from the running platform, the product's technical version and the host
 * program's name and semantic version, and sends it to the versioning client. The client's
 * response, null or not, is returned unchanged. Every operating system other than macOS is
 * reported as Windows.
 */
using Eltador.Cad;
using Eltador.Versioning.Client;
using Eltador.Versioning.Dto;

namespace Eltador.Versioning.Adapter;

/// <summary>Asks the versioning service whether a newer version than this one exists for this host.</summary>
public class UpdateStatusProvider(IVersioningClient versioningClient, IVersionReader versionReader, ICadEnvironment cadEnvironment)
    : IUpdateStatusProvider
{
    public async Task<UpdateDataResponse?> QueryUpdateDataAsync() =>
        await versioningClient.GetUpdateDataAsync(new UpdateDataRequest
        {
            Platform = OperatingSystem.IsMacOS() ? Platform.Mac : Platform.Win,
            CurrentVersion = versionReader.ReadTechnicalVersion(),
            HostProgramName = cadEnvironment.HostCad.ToString(),
            HostProgramVersion = cadEnvironment.SemanticHostVersion.ToSemanticString(),
        }).ConfigureAwait(false);
}
