/*
 * Holds the serialized settings of a material texture: where it comes from, its file path,
 * brightness, inversion, and an optional explicit width, height and rotation.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Eltador.Sketchup.Plugin.Materials.Textures;

[Serializable]
public class SerializedTexture
{
    public SerializedTextureSource Source { get; set; }
    public string Filepath { get; set; }

    public double Brightness { get; set; }

    public bool IsInverted { get; set; }

    public bool UseExplicitTransformation { get; set; }
    public double Width { get; set; }
    public double Height { get; set; }
    public double Rotation { get; set; }
}
