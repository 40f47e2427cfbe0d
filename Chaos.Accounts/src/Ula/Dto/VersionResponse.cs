/*
 * Version parts reported by the agent, each kept as a string, including the pre-release tag.
 */
namespace Chaos.Accounts.Ula.Dto;

public class VersionResponse
{
    public required string Major { get; init; }
    public required string Minor { get; init; }
    public required string Patch { get; init; }
    public required string PreRelease { get; init; }
}
