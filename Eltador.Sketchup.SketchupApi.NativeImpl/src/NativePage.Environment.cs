/*
 * Scene environments are not read from model files: like the style and rendering-option members,
 * they throw NotSupportedException.
 */
using System;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.SketchupApi.NativeImpl
{
    public partial class NativePage
    {
        public bool UseEnvironment
        {
            get => throw new NotSupportedException();
            set => throw new NotSupportedException();
        }

        public IEnvironment Environment
        {
            get => throw new NotSupportedException();
            set => throw new NotSupportedException();
        }
    }
}
