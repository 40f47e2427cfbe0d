/*
 * The update half of the watcher: a file event (on a file-system thread) is handed to the host's
 * thread, where the proxy definition is rewritten from the file. Loading the file may make
 * another model active in the host; the model the user was in is then activated again.
 */
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.Plugin.RenderingSync;

public partial class ExternalDocumentFileWatcher
{
    private void UpdateProxyComponent(IComponentDefinition definition, FileSystemEventArgs args)
    {
        _dispatcher.InvokeAsync(() =>
        {
            if (definition.IsDeleted)
            {
                return;
            }
            _logger.LogDebug($"'{args.ChangeType}' event for watched file \"{args.FullPath}\"");
            var activeModelPath = _sketchup.ActiveModel?.Path;
            RewriteExternalDocumentDefinition(definition, args.FullPath);
            if (!string.IsNullOrEmpty(activeModelPath) && _sketchup.ActiveModel?.Path != activeModelPath)
            {
                ActivateDocument(activeModelPath);
            }
        }, DispatchSource.Api);
    }
}
