/*
 * Stores a component instance's parametric options as a single string attribute in the
 * "Eltador.ParametricOptions" dictionary under "Data".
 */
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.Plugin.RenderingSync;

public class ParametricOptionsSerializer
{
    public const string DictionaryName = "Eltador.ParametricOptions";
    public const string DataKey = "Data";

    public string ReadFrom(IComponentInstance instance)
    {
        // Reads without creating the dictionary; a missing dictionary or value gives an empty
        // string.
        return instance.AttributeDictionary(DictionaryName, false)?[DataKey] ?? string.Empty;
    }

    public void WriteTo(IComponentInstance instance, string? parametricOptionsData)
    {
        // Creates the dictionary on demand and writes null as an empty string, so null and empty
        // read back the same.
        instance.AttributeDictionary(DictionaryName, true)[DataKey] = parametricOptionsData ?? string.Empty;
    }
}
