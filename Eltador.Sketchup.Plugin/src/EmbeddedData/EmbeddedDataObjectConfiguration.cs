/*
 * Holds the dictionary name used for embedded object data.
 */
namespace Eltador.Sketchup.Plugin.EmbeddedData;

public class EmbeddedDataObjectConfiguration
{
    public string DictionaryName { get; init; }
}
