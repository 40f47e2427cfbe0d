using Eltador.Sketchup.SketchupApi;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.Plugin.RenderingSync;

/// <summary>
///     Resolved (finalized) entity including host where it was found.
///     Essentially this bundles an <see cref="IEntity" /> with the <see cref="IEntitiesHost" /> that also contains this
///     instance. Realizing this as class means that storing this information in the <see cref="AttributeBaseManager" /> is
///     feasible, so we can recover this information in <see cref="BaseObject" /> and exporters.
/// </summary>
public record HostedEntity(IEntity Entity, IEntitiesHost Host)
{
}

/// <summary>
///     Same as <see cref="HostedEntity" /> but stores only the persistent id.
/// </summary>
public record HostedEntityId(EntityId Id, IEntitiesHost Host)
{
}
