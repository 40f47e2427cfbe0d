/*
 * Carries the new file path given to subscribers when a tracked path changes.
 */
using System;
using JetBrains.Annotations;

namespace Eltador.Integration
{
    [PublicAPI]
    public class FilePathChangedEventArgs : EventArgs
    {
        public FilePathChangedEventArgs(string filePath)
        {
            FilePath = filePath;
        }

        public string FilePath { get; }
    }
}
