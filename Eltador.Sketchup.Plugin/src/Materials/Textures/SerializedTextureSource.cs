/*
 * Serializable texture source kinds with explicit numeric values, where zero is SKETCHUP.
 */
using System;

namespace Eltador.Sketchup.Plugin.Materials.Textures
{
    [Serializable]
    public enum SerializedTextureSource
    {
        SKETCHUP = 0,
        TEXTURE_PATH_ABSOLUTE = 1,
        EMBEDDED = 2,
        NONE = 3
    }
}
