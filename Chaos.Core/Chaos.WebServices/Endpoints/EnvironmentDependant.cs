/*
 * One value per back-end environment.
 */
namespace Chaos.WebServices.Endpoints;

public sealed class EnvironmentDependant<T>
{
    public required T Production { get; init; }

    public required T Staging { get; init; }
}
