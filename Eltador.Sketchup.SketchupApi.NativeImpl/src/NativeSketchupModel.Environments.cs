/*
 * Environments are not read from model files: like the rendering options, they throw
 * NotSupportedException.
 */
using System;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.SketchupApi.NativeImpl
{
    public partial class NativeSketchupModel
    {
        public IEnvironments Environments => throw new NotSupportedException();
    }
}
