/*
 * Serializable bump map kinds, with UNDEFINED as the zero default.
 */
using System;

namespace Eltador.Sketchup.Plugin.Materials
{
    [Serializable]
    public enum SerializedBumpMapKind
    {
        UNDEFINED = 0,
        BUMP = 1,
        NORMAL = 2,
        DISPLACEMENT = 3,
        NONE = 4,
    }
}
