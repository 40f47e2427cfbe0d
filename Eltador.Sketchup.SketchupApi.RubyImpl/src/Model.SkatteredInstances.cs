/*
 * The scattered instances of the model: the transformations that the Common plug-in renders for
 * each definition, read from Common.render_instances[model id] (plug-in -> definition -> list of
 * {transformation:}) through ParseDefinitionCallback and ParseLocalDefinitionsCallback.
 */
using System.Runtime.CompilerServices;
using Eltador.Ruby;
using Eltador.Sketchup.SketchupApi.Sketchup;
using GlmSharp;

namespace Eltador.Sketchup.SketchupApi.RubyImpl.Sketchup;

internal partial class Model
{
    public unsafe Dictionary<IComponentDefinition, dmat4[]> GetSkatteredInstances()
    {
        var state = (new Dictionary<IComponentDefinition, dmat4[]>(), this);
        var renderInstances = GetRenderInstances();
        if (renderInstances != RubyValue.Nil)
        {
            foreach (var definitions in (RubyValue[])RubyApi.rb_funcallv(renderInstances, "values"))
            {
                RubyApi.rb_hash_foreach(definitions, &ParseDefinitionCallback, RubyValue.FromPointer((nint)Unsafe.AsPointer(ref state)));
            }
        }
        return state.Item1;
    }

    public unsafe dmat4[] GetSkatteredInstances(IComponentDefinition definition)
    {
        var state = (new List<dmat4>(), definition, this);
        var renderInstances = GetRenderInstances();
        if (renderInstances != RubyValue.Nil)
        {
            RubyApi.rb_hash_foreach(renderInstances, &ParseLocalDefinitionsCallback, RubyValue.FromPointer((nint)Unsafe.AsPointer(ref state)));
        }
        return [.. state.Item1];
    }
}
