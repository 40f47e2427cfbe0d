/*
 * Tracks a single document: the model the host last created or opened. There is no activation
 * handling and no polling for closed models. Each new or open callback closes the current document
 * and replaces it, reporting the closing, the opening and the active change in one batch. Quit and
 * save callbacks update or clear that one document.
 */
using Eltador.Cad.Documents;
using Eltador.Localization;
using Eltador.Sketchup.SketchupApi.Sketchup;
using Eltador.Threading;

namespace Eltador.Sketchup.Plugin.Documents;

public class WindowsSketchupDocuments : SketchupDocuments, ISketchupDocuments, IAppObserver, IModelObserver, ISketchupShutdownObserver
{
    public ICadDocument? ActiveDocument => _activeDocument;

    public event EventHandler<EventArgs>? SketchupShutdown;

    /// <summary>
    /// Returns either an empty array or a one-element array, because at most one document is ever
    /// held.
    /// </summary>
    public ICadDocument[] GetAllDocuments() => _activeDocument is null ? [] : [_activeDocument];

    private readonly ICadDispatcher _dispatcher;
    private SketchupDocument? _activeDocument;

    public WindowsSketchupDocuments(
        ISketchup sketchup,
        ILogger logger,
        ICadDispatcher dispatcher,
        ISynchronizedEventQueue eventQueue
    ) : base(logger, eventQueue)
    {
        _dispatcher = dispatcher;
        sketchup.AddObserver((IAppObserver)this);
    }

    public void OnNewModel(IModel model)
    {
        Logger.LogDebug($"OnNewModel {model}: {model?.Path}");
        CheckModelAndOpenNew(model);
    }

    public void OnOpenModel(IModel model)
    {
        Logger.LogDebug($"OnOpenModel {model}: {model?.Path}");
        CheckModelAndOpenNew(model);
    }

    public void OnActivateModel(IModel model)
    {
        // Any host call here ends in an exception; switching between models is not tracked.
        throw new NotSupportedException();
    }

    public void CheckClosedDocuments()
    {
        // not applicable
    }

    private void CheckModelAndOpenNew(IModel model)
    {
        var eventQueue = new List<EventArgs>();
        if (_activeDocument is not null)
        {
            // A repeated callback for the same model, matched by unique id, changes nothing and
            // fires no events.
            if (_activeDocument.UniqueId == model.UniqueId)
            {
                Logger.LogDebug("Ignore new/open model event because model has unmodified UniqueId");
                return;
            }

            Logger.LogDebug("Close active document");
            var args = new DocumentClosedEventArgs { Document = _activeDocument };
            eventQueue.Add(args);

            // The old document is closed before the new one is created, so VerifyAccess on it
            // fails from here on.
            _activeDocument.Close();
            _activeDocument = null;
        }

        Logger.LogDebug("Create new document");
        model.AddObserver(this);
        var document = new SketchupDocument(model);
        document.Update(model);
        eventQueue.Add(new DocumentOpenedEventArgs() { Document = document });
        // A new document always becomes active at once, and the events go out as Closed(old),
        // Opened(new), ActiveChanged(new).
        eventQueue.Add(new ActiveDocumentChangedEventArgs() { ActiveDocument = document });
        _activeDocument = document;

        FireEvents(eventQueue);
    }

    public void OnQuit()
    {
        Logger.LogDebug("SketchUp Quit");
        if (_activeDocument is not null)
        {
            // The args are built before the field is cleared, so the closed event still carries
            // the document. The null active change is listed first.
            EventArgs[] eventArgs = [new ActiveDocumentChangedEventArgs() { ActiveDocument = null }, new DocumentClosedEventArgs() { Document = _activeDocument },];
            _activeDocument.Close();
            _activeDocument = null;
            FireEvents(eventArgs);
        }

        SketchupShutdown?.Invoke(this, EventArgs.Empty);
    }

    public void OnPreSaveModel(IModel model)
    {
        Logger.LogDebug($"PreSaveModel {model}: {model.Path}");
    }

    public void OnPostSaveModel(IModel model)
    {
        // A save that arrives after the model was invalidated or the document was closed is only
        // logged.
        if (!model.IsValid || _activeDocument!.IsClosed)
        {
            Logger.LogDebug($"PostSaveModel {model}");
            return;
        }

        Logger.LogDebug($"PostSaveModel {model}: {model.Path}");

        var document = _activeDocument;
        var previousName = document.Name;
        var previousPath = document.Filepath;
        document.Update(model);

        if (document.Name != previousName || document.Filepath != previousPath)
        {
            RaiseEvents([new DocumentRenamedEventArgs() { Document = document }]);
        }
    }

    /// <summary>
    /// Both Equals with the tracked model and a matching unique id are required, so a model whose
    /// unique id has changed is rejected.
    /// </summary>
    public SketchupDocument GetDocument(IModel model) => _activeDocument is null || !Equals(_activeDocument.Model, model) || _activeDocument.Model.UniqueId != model.UniqueId
        ? throw new ArgumentException("There is no document for that model") : _activeDocument;
}
