/*
 * Mirrors the file path of the viewport context's document and raises FilePathChanged only when
 * that path differs from the stored one.
 */
using System;
using System.ComponentModel;

namespace Eltador.Integration
{
    public class LastRenderedDocumentProvider : ILastRenderedDocumentProvider
    {
        private readonly IViewportContextProvider _viewportContextProvider;

        public LastRenderedDocumentProvider(IViewportContextProvider viewportContextProvider)
        {
            _viewportContextProvider = viewportContextProvider;
            // The stored path stays null until the provider first raises a property change.
            _viewportContextProvider.PropertyChanged += ViewportContextProviderOnPropertyChanged;
        }

        public string FilePath { get; private set; }
        public event EventHandler<FilePathChangedEventArgs> FilePathChanged;

        private void ViewportContextProviderOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Runs on every property change, whatever its name; a null context leaves the stored
            // path untouched.
            if (_viewportContextProvider.Context is { } context)
            {
                var newFileName = context.Document.Filepath;
                // The path starts as null, so the first path seen counts as a change; the same
                // path seen again raises nothing.
                if (FilePath != newFileName)
                {
                    FilePath = newFileName;

                    var args = new FilePathChangedEventArgs(newFileName);
                    FilePathChanged?.Invoke(this, args);
                }
            }
        }
    }
}
