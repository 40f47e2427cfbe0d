/*
 * Serializable material types with explicit values; GENERIC is zero, so it is what an unset field
 * of this type holds.
 */
using System;

namespace Eltador.Sketchup.Plugin.Materials
{
    [Serializable]
    public enum SerializedMaterialType
    {
        GENERIC = 0,
        GRASS = 1,
        WATER = 2,
        FOLIAGE = 3,
        CLEARCOAT = 4,
        CARPET = 5,
        SELF_ILLUMINATED = 6,
        GLASS = 7,
    }
}
