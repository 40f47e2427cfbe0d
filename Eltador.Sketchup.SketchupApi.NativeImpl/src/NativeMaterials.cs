/*
 * Lists every material in a model. It asks the native side for the count, fills a buffer of that
 * size, and wraps each reference. Adding materials and observers is refused, and Current always
 * reads as null and ignores assignments.
 */
using System;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.SketchupApi.NativeImpl
{
    public partial class NativeMaterials : IMaterials
    {
        /// <summary>
        /// The managed model is handed to each material wrapper, while the native handle drives the
        /// queries.
        /// </summary>
        private readonly NativeSketchupModel _model;
        private readonly NativeSketchupModel.ModelRef _modelHandle;

        public NativeMaterials(NativeSketchupModel model, NativeSketchupModel.ModelRef modelHandle)
        {
            _model = model;
            _modelHandle = modelHandle;
        }

        /// <inheritdoc cref="IMaterials.GetAllMaterials" />
        public IMaterial[] GetAllMaterials()
        {
            ModelGetNumMaterials(_modelHandle, out var count);

            var materials = new NativeMaterial.MaterialRef[count];
            ModelGetMaterials(_modelHandle, count, materials, out var count2);

            // Every slot is wrapped with no parent entity, including any slot whose handle is
            // zero.
            return Array.ConvertAll(materials, x => (IMaterial)new NativeMaterial(_model, x, null));
        }

        /// <inheritdoc cref="IMaterials.Add(string)" />
        public IMaterial Add(string name) => throw new NotSupportedException();

        /// <inheritdoc cref="IMaterials.AddObserver(IMaterialsObserver)" />
        public void AddObserver(IMaterialsObserver observer) => throw new NotSupportedException();

        /// <inheritdoc cref="IMaterials.RemoveObserver(IMaterialsObserver)" />
        public void RemoveObserver(IMaterialsObserver observer) => throw new NotSupportedException();

        /// <inheritdoc cref="IMaterials.Current" />
        public IMaterial Current { get => null; set { } }
    }
}
