/*
 * Presents a native tag folder as an ILayerFolder. Visibility, child folders, the enclosing folder
 * and layers are read from the native side on every access and never cached. Each child or parent
 * is wrapped as a new object that shares the same model, with no parent entity passed.
 */
using System.Linq;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.SketchupApi.NativeImpl
{
    public partial class NativeLayerFolder : NativeEntity, ILayerFolder
    {
        /// <summary>
        /// Native reference used for every query; it is set once in the constructor.
        /// </summary>
        private readonly LayerFolderRef _handle;

        /// <inheritdoc cref="ILayerFolder.IsVisible" />
        public bool IsVisible
        {
            get
            {
                GetVisibility(_handle, out bool visible);
                return visible;
            }
        }

        public NativeLayerFolder(NativeSketchupModel model, LayerFolderRef handle, IEntity? parent)
            : base(model, ToEntity(handle), parent)
        {
            _handle = handle;
        }

        public ILayerFolder[] GetFolders()
        {
            GetNumLayerFolders(_handle, out var count);

            // The buffer is sized from the count just read, and slots still holding a zero handle
            // are dropped below.
            var folders = new LayerFolderRef[count];
            GetLayerFolders(_handle, count, folders, out var _);

            return folders
                .Where(f => f.Handle != 0)
                .Select(f => new NativeLayerFolder(NativeModel, f, null))
                .ToArray();
        }

        public ILayerFolder? GetFolder()
        {
            GetParentLayerFolder(_handle, out var parent);
            // A zero handle means there is no enclosing folder.
            if (parent.Handle == 0)
                return null;
            return new NativeLayerFolder(NativeModel, parent, null);
        }

        public ILayer[] GetLayers()
        {
            GetNumLayers(_handle, out var count);

            var layers = new NativeLayer.LayerRef[count];
            GetLayers(_handle, count, layers, out var _);

            return layers
                .Where(l => l.Handle != 0)
                .Select(l => new NativeLayer(NativeModel, l, null))
                .ToArray();
        }
    }
}
