/*
 * Contract for opening a SketchUp model from a file path.
 */
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.Plugin;

public interface ISketchupNativeModelLoader
{
    IModel LoadModel(string filePath);
}
