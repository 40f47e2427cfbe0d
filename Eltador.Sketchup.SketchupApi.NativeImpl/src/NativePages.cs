/*
 * Lists the model's saved scenes as pages. GetScenes asks for the scene count, allocates that many
 * handles and lets the native call fill them, and ToArray wraps each handle in a new NativePage.
 * Adding, erasing and selecting pages throw NotSupportedException, and observer calls have no
 * effect.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.Marshalling;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.SketchupApi.NativeImpl
{
    public partial class NativePages : IPages
    {
        /// <summary>
        /// Model whose ModelRef every scene query uses and which each page receives.
        /// </summary>
        private readonly NativeSketchupModel _model;

        // AOT

        [LibraryImport("SketchUpAPI", EntryPoint = "SUModelGetNumScenes")]
        private static partial SUResult ModelGetNumScenes(NativeSketchupModel.ModelRef model, out long numScenes);

        [LibraryImport("SketchUpAPI", EntryPoint = "SUModelGetScenes")]
        private static partial SUResult ModelGetScenes
            (NativeSketchupModel.ModelRef model, long len, [Out] NativePage.SceneRef[] scenes, out long count);

        public NativePages(NativeSketchupModel model)
        {
            _model = model;
        }

        public IModel Parent => _model;

        public IPage[] ToArray()
        {
            // Each call builds new page objects with no parent; a model with no scenes gives an
            // empty array.
            return Array.ConvertAll(GetScenes(), x => (IPage)new NativePage(_model, x, null));
        }

        public void AddObserver(IPagesObserver observer)
        {
        }

        public void RemoveObserver(IPagesObserver observer)
        {
        }

        public IPage AddPage(string name)
        {
            throw new NotSupportedException();
        }

        public bool ErasePage(IPage page)
        {
            throw new NotSupportedException();
        }

        public IPage SelectedPage
        {
            get => throw new NotSupportedException();
            set => throw new NotSupportedException();
        }

        private NativePage.SceneRef[] GetScenes()
        {
            ModelGetNumScenes(_model.Model, out long numScenes);
            // Sized to the count just read, so the fill call receives a buffer of exactly that
            // length.
            var scenes = new NativePage.SceneRef[numScenes];
            ModelGetScenes(_model.Model, numScenes, scenes, out long _);
            return scenes;
        }
    }
}
