/*
 * Grass height settings stored with a material; GetDefault fills them from the shared grass
 * defaults and is used when a GRASS or CARPET material was read without them.
 */
using System;
using Eltador.Materials.Keywords;
using GlmSharp;

namespace Eltador.Sketchup.Plugin.Materials;

[Serializable]
public class SerializedGrassMaterial
{
    public double Height { get; set; }

    public double HeightVariation { get; set; }

    public static SerializedGrassMaterial GetDefault()
    {
        var defaults = GrassSettingsKeywordsDefaults.DefaultSettings;

        return new SerializedGrassMaterial
               {
                   Height = defaults.Height,
                   HeightVariation = defaults.HeightVariation
               };
    }
}
