/*
 * Bridges host callbacks to .NET events: the constructor registers the instance through
 * ISketchup.AddObserver, and calls to OnObserverAttached and OnRenderInstancesUpdated are
 * re-raised as ObserverAttached and RenderInstancesUpdated. With no subscribers, the callbacks do
 * nothing.
 */
using Eltador.Sketchup.SketchupApi;
using Eltador.Sketchup.SketchupApi.Sketchup;
using System;

namespace Eltador.Sketchup.Plugin.RenderingSync.Observers
{
    public class RenderInstancesObserver : ICommonObserver
    {
        public RenderInstancesObserver(ISketchup sketchup)
        {
            sketchup.AddObserver(this);
        }

        public event EventHandler ObserverAttached;

        public event EventHandler<RenderInstancesUpdatedEventArgs> RenderInstancesUpdated;

        public void OnObserverAttached()
        {
            ObserverAttached?.Invoke(this, EventArgs.Empty);
        }

        public void OnRenderInstancesUpdated(EntityId modelId, string pluginName, IComponentDefinition componentDefinition)
        {
            // Packs the callback's three arguments into a new args object on every call.
            RenderInstancesUpdated?.Invoke(
                this,
                new RenderInstancesUpdatedEventArgs() { ModelId = modelId, PluginName = pluginName, ComponentDefinition = componentDefinition });
        }
    }

    public class RenderInstancesUpdatedEventArgs
    {
        public EntityId ModelId { get; set; }
        public string PluginName { get; set; }
        public IComponentDefinition ComponentDefinition { get; set; }
    }
}
