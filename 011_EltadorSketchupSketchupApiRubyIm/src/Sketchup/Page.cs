/*
 * Wraps one Ruby scene object. Its properties forward each get and set straight to the matching
 * Ruby method, with nothing cached on the C# side. Apply pushes the scene's saved state onto its
 * model. It checks each Use flag in a fixed order and, for each one that is set, copies one of
 * these from the scene to the model: axes, camera, hidden flags, layer and folder visibility,
 * shadow settings, the selected style, or rendering options. The hidden-entity and layer steps
 * turn the scene's lists into HashSets and then walk the model's collections, so every element
 * visited is explicitly shown or hidden, not only the listed ones.
 */
using System;
using System.Collections.Generic;
using Eltador.Ruby;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.SketchupApi.RubyImpl.Sketchup
{
    internal class Page : Entity, IPage
    {
        /// <summary>
        /// Method names reused inside Apply's loops and helpers are kept as static RubyIds,
        /// converted once at class initialization; one-off calls pass string literals instead.
        /// </summary>
        private static readonly RubyId IdEntities = "entities";
        private static readonly RubyId IdLayers   = "layers";
        private static readonly RubyId IdFolders  = "folders";
        private static readonly RubyId IdToArray  = "to_a";

        private static readonly RubyId IdSetHidden  = "hidden=";
        private static readonly RubyId IdSetVisible = "visible=";
        private static readonly RubyId IdGetItem    = "[]";
        private static readonly RubyId IdSetItem    = "[]=";


        public Page(RubyValue value) : base(value)
        {
        }

        public string Name
        {
            // Every accessor in this class makes a Ruby call on each access, and the bool casts
            // expect the Ruby predicate to answer true or false.
            get => (string)RubyApi.rb_funcallv(Value, "name");
            set => RubyApi.rb_funcallv(Value, "name=", value);
        }

        public bool UseAxes
        {
            get => (bool)RubyApi.rb_funcallv(Value, "use_axes?");
            set => RubyApi.rb_funcallv(Value, "use_axes=", value);
        }

        public bool UseCamera
        {
            get => (bool)RubyApi.rb_funcallv(Value, "use_camera?");
            set => RubyApi.rb_funcallv(Value, "use_camera=", value);
        }

        /// <summary>
        /// Camera, RenderingOptions and ShadowInfo each return a new wrapper around whatever Ruby
        /// returns at that moment.
        /// </summary>
        public ICamera Camera => new Camera(RubyApi.rb_funcallv(Value, "camera"));

        public bool UseHiddenGeometry
        {
            get => (bool)RubyApi.rb_funcallv(Value, "use_hidden_geometry?");
            set => RubyApi.rb_funcallv(Value, "use_hidden_geometry=", value);
        }

        public bool UseHiddenObjects
        {
            get => (bool)RubyApi.rb_funcallv(Value, "use_hidden_objects?");
            set => RubyApi.rb_funcallv(Value, "use_hidden_objects=", value);
        }

        /// <summary>
        /// Returns null, not an empty array, when Ruby answers nil, so callers must check before
        /// iterating. Entities are wrapped through Entity.Create, while layers and folders below
        /// are wrapped directly.
        /// </summary>
        public IEntity[] HiddenEntities
        {
            get
            {
                var ary = RubyApi.rb_funcallv(Value, "hidden_entities");
                if (ary != RubyValue.Nil)
                    return Array.ConvertAll((RubyValue[]) ary, Entity.Create);
                return null;
            }
        }

        public bool UseHiddenLayers
        {
            get => (bool)RubyApi.rb_funcallv(Value, "use_hidden_layers?");
            set => RubyApi.rb_funcallv(Value, "use_hidden_layers=", value);
        }

        public ILayer[] HiddenLayers
        {
            get
            {
                // The list comes from the scene's layers method, the same list Apply treats as the
                // set of layers to hide.
                var ary = RubyApi.rb_funcallv(Value, Page.IdLayers);
                if (ary != RubyValue.Nil)
                    return Array.ConvertAll((RubyValue[]) ary, x => (ILayer)new Layer(x));
                return null;
            }
        }

        public ILayerFolder[] HiddenLayerFolders
        {
            get
            {
                var ary = RubyApi.rb_funcallv(Value, "layer_folders");
                if (ary != RubyValue.Nil)
                    return Array.ConvertAll((RubyValue[]) ary, x => (ILayerFolder)new LayerFolder(x));
                return null;
            }
        }

        public bool UseRenderingOptions
        {
            get => (bool)RubyApi.rb_funcallv(Value, "use_rendering_options?");
            set => RubyApi.rb_funcallv(Value, "use_rendering_options=", value);
        }

        public IRenderingOptions RenderingOptions => new RenderingOptions(RubyApi.rb_funcallv(Value, "rendering_options"));

        public bool UseShadowInfo
        {
            get => (bool)RubyApi.rb_funcallv(Value, "use_shadow_info?");
            set => RubyApi.rb_funcallv(Value, "use_shadow_info=", value);
        }

        public IShadowInfo ShadowInfo => new ShadowInfo(RubyApi.rb_funcallv(Value, "shadow_info"));

        public bool UseSectionPlanes
        {
            get => (bool)RubyApi.rb_funcallv(Value, "use_section_planes?");
            set => RubyApi.rb_funcallv(Value, "use_section_planes=", value);
        }

        public bool UseStyle
        {
            get => (bool)RubyApi.rb_funcallv(Value, "use_style?");
            set => RubyApi.rb_funcallv(Value, "use_style=", value);
        }

        public double TransitionTime
        {
            get => (double)(double)RubyApi.rb_funcallv(Value, "transition_time");
            set => RubyApi.rb_funcallv(Value, "transition_time=", value);
        }


        /// <summary>
        /// Each Use flag is read live, so every test is a Ruby call, and a step is skipped when its
        /// flag is false. For example, a scene with only UseCamera set changes just the active
        /// view's camera.
        /// </summary>
        public void Apply()
        {
            // Copies every key of a hash-like Ruby object onto another through [] and []=; keys
            // that exist only in the target keep their values. Example: source keys A and B give
            // two reads and two writes, and a target key C is left untouched. Keys are cast to
            // string first, so each source key must convert to a C# string.
            void CopyAllKeys(RubyValue source, RubyValue target)
            {
                var keys = Array.ConvertAll((RubyValue[])RubyApi.rb_funcallv(source, "keys"),
                    fp => (string)fp);
                foreach (var key in keys)
                {
                    var value = RubyApi.rb_funcallv(source, IdGetItem, key);
                    RubyApi.rb_funcallv(target, IdSetItem, key, value);
                }
            }

            var model = RubyApi.rb_funcallv(Value, "model");
            // The model's axes are replaced in a single set call, using the scene axes' origin and
            // their three direction vectors.
            if (UseAxes)
            {
                var axes = RubyApi.rb_funcallv(Value, "axes");
                var origin = RubyApi.rb_funcallv(axes, "origin");
                var xaxis  = RubyApi.rb_funcallv(axes, "xaxis");
                var yaxis  = RubyApi.rb_funcallv(axes, "yaxis");
                var zaxis  = RubyApi.rb_funcallv(axes, "zaxis");
                RubyApi.rb_funcallv(RubyApi.rb_funcallv(model, "axes"), "set",
                    origin, xaxis, yaxis, zaxis);
            }

            if (UseCamera)
            {
                var view = RubyApi.rb_funcallv(model, "active_view");
                var camera = RubyApi.rb_funcallv(Value, "camera");
                RubyApi.rb_funcallv(view, "camera=", camera);
            }

            // One hidden_entities lookup serves both the top-level pass and the definition pass
            // below.
            if (UseHiddenGeometry || UseHiddenObjects)
            {
                // Membership is tested by RubyValue equality in the HashSet. Example: model
                // entities e1, e2 and e3 with scene hidden_entities [e2] give e1 hidden=false, e2
                // hidden=true and e3 hidden=false, so an entity hidden before becomes visible
                // unless the scene lists it.
                var hidden_entities = new HashSet<RubyValue>((RubyValue[])RubyApi.rb_funcallv(Value, "hidden_entities"));
                if (UseHiddenGeometry)
                {
                    var entitesSet = RubyApi.rb_funcallv(model, IdEntities);
                    var entities = (RubyValue[])RubyApi.rb_funcallv(entitesSet, IdToArray);
                    foreach (var ent in entities)
                    {
                        bool hidden = hidden_entities.Contains(ent);
                        RubyApi.rb_funcallv(ent, IdSetHidden, hidden);
                    }
                }

                // Walks the entities of every definition in the model, so the same rule reaches
                // geometry that the top-level pass above does not visit.
                if (UseHiddenObjects)
                {
                    var defsSet = RubyApi.rb_funcallv(model, "definitions");
                    var defs = (RubyValue[])RubyApi.rb_funcallv(defsSet, Page.IdToArray);
                    foreach (var def in defs)
                    {
                        var entitiesSet = RubyApi.rb_funcallv(def, IdEntities);
                        var entities = (RubyValue[])RubyApi.rb_funcallv(entitiesSet, IdToArray);
                        foreach (var ent in entities)
                        {
                            bool hidden = hidden_entities.Contains(ent);
                            RubyApi.rb_funcallv(ent, IdSetHidden, hidden);
                        }
                    }
                }
            }

            // A layer is shown unless the scene's layers list contains it, and a folder is shown
            // unless layer_folders contains it.
            if (UseHiddenLayers)
            {
                var hiddenLayers = new HashSet<RubyValue>((RubyValue[])RubyApi.rb_funcallv(Value, Page.IdLayers));
                var hiddenFolders = new HashSet<RubyValue>((RubyValue[])RubyApi.rb_funcallv(Value, "layer_folders"));

                // Recurses through folders: a container's own layers are set first, then each
                // folder is set and its contents visited, one call level per nesting depth.
                // Example: layers L1 and L2 and a folder F holding L3, with the scene listing L2
                // and F, give L1 visible, L2 hidden, F hidden and L3 visible.
                void SetLayerVisibility(RubyValue container)
                {
                    var layers = (RubyValue[])RubyApi.rb_funcallv(container, Page.IdLayers);
                    foreach (var layer in layers)
                        RubyApi.rb_funcallv(layer, Page.IdSetVisible, !hiddenLayers.Contains(layer));

                    var folders = (RubyValue[])RubyApi.rb_funcallv(container, Page.IdFolders);
                    foreach (var folder in folders)
                    {
                        RubyApi.rb_funcallv(folder, Page.IdSetVisible, !hiddenFolders.Contains(folder));
                        SetLayerVisibility(folder);
                    }
                }

                var active_layers = RubyApi.rb_funcallv(model, Page.IdLayers);
                SetLayerVisibility(active_layers);
            }

            if (UseSectionPlanes)
            {
            }

            // Shadow settings are copied key by key, so the model keeps any key that the scene's
            // shadow_info lacks.
            if (UseShadowInfo)
            {
                var src_shadow = RubyApi.rb_funcallv(Value, "shadow_info");
                var dst_shadow = RubyApi.rb_funcallv(model, "shadow_info");
                CopyAllKeys(src_shadow, dst_shadow);
            }

            // The scene's style object itself becomes the model's selected style; it is handed
            // over whole, not copied key by key.
            if (UseStyle)
            {
                var styles = RubyApi.rb_funcallv(model, "styles");
                var style = RubyApi.rb_funcallv(Value, "style");
                RubyApi.rb_funcallv(styles, "selected_style=", style);
            }

            // This copy runs after the style is selected, so for every key the scene carries, the
            // model ends with the scene's value.
            if (UseRenderingOptions)
            {
                var src_renderOpts = RubyApi.rb_funcallv(Value, "rendering_options");
                var dst_renderOpts = RubyApi.rb_funcallv(model, "rendering_options");
                CopyAllKeys(src_renderOpts, dst_renderOpts);
            }
        }
    }
}
