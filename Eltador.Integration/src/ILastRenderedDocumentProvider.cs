/*
 * Exposes a file path plus an event announcing its changes.
 */
using System;

namespace Eltador.Integration
{
    public interface ILastRenderedDocumentProvider
    {
        string FilePath { get; }

        event EventHandler<FilePathChangedEventArgs> FilePathChanged;
    }
}
