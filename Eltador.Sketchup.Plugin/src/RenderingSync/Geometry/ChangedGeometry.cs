/*
 * Collects the hosted entities added, modified and removed in one sync step; the get-only lists
 * are filled in place, and HasData reports whether any of them holds an entry.
 */
using System.Collections.Generic;
using System.Linq;

namespace Eltador.Sketchup.Plugin.RenderingSync.Geometry
{
    public class ChangedGeometry
    {
        public List<HostedEntity> AddedEntities { get; } = new List<HostedEntity>();

        public List<HostedEntity> ModifiedEntities { get; } = new List<HostedEntity>();

        public List<HostedEntityId> RemovedEntityIds { get; } = new List<HostedEntityId>();

        public bool HasData { get => AddedEntities.Any() || ModifiedEntities.Any() || RemovedEntityIds.Any(); }
    }
}
