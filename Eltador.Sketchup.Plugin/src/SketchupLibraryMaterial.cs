/*
 * Wraps a SketchUp library material for display only. The constructor parses it once, with null as
 * the second argument, and keeps its name and preview. It belongs to no document, and reading or
 * writing always throws NotSupportedException.
 */
using System;
using System.Threading.Tasks;
using Eltador.Cad.Documents;
using Eltador.Cad.Materials;
using Eltador.Materials;
using Eltador.Sketchup.Plugin.Materials;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.Plugin;

public class SketchupLibraryMaterial : ICadMaterial
{
    public SketchupLibraryMaterial(IMaterial nativeMaterial, ISketchupMaterialParser materialParser)
    {
        Name = nativeMaterial.GetProperDisplayName();
        
        Material material = materialParser.ParseMaterial(nativeMaterial, null);
        Preview = material.CreatePreview();;
    }

    public ICadDocument Document => null;

    public string Name { get; }

    public MaterialPreview Preview { get; }

    public Task<Material> ReadAsync(TextureSourceOption option = TextureSourceOption.IncludeData)
    {
        throw new NotSupportedException("Not supported for material in SketchUp library");
    }

    public Task WriteAsync(Material data)
    {
        throw new NotSupportedException("Not supported for material in SketchUp library");
    }
}
