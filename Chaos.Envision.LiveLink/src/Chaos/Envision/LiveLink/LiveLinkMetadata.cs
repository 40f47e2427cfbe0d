/*
 * Carries the host and document details sent when a connection is requested.
 */
namespace Chaos.Envision.LiveLink
{
    public record LiveLinkMetadata(
        string CadName,
        string CadVersion,
        string EltadorVersion,
        string DocumentName,
        string DocumentFilePath
    );
}
