/*
 * Keeps every open model as a document keyed by its model and turns host callbacks into document
 * events. New, open and activate callbacks hand the model to CheckModelAndOpenNew. A one-second
 * timer calls CheckClosedDocuments, which finds models that became invalid and closes their
 * documents. Each handler builds a list of event args and passes it to FireEvents, so events are
 * raised in list order. The callbacks and the timer share _openDocuments and _activeDocument.
 */
using Eltador.Cad.Documents;
using Eltador.Localization;
using Eltador.Sketchup.SketchupApi.Sketchup;
using Eltador.Threading;

namespace Eltador.Sketchup.Plugin.Documents;

public partial class MacSketchupDocuments : SketchupDocuments, ISketchupDocuments, IAppObserver, IModelObserver, ISketchupShutdownObserver
{
    public ICadDocument? ActiveDocument => _activeDocument;

    public event EventHandler<EventArgs>? SketchupShutdown;

    public ICadDocument[] GetAllDocuments() => [.. _openDocuments.Values];

    private readonly Dictionary<IModel, SketchupDocument> _openDocuments = [];
    private readonly ISketchup _sketchup;
    private readonly ICadDispatcher _dispatcher;
    private SketchupDocument? _activeDocument;

    public MacSketchupDocuments(
        ISketchup sketchup,
        ILogger logger,
        ICadDispatcher dispatcher,
        ISynchronizedEventQueue eventQueue
    ) : base(logger, eventQueue)
    {
        _sketchup = sketchup;
        _dispatcher = dispatcher;
        _sketchup.AddObserver((IAppObserver)this);
        // Closed models are found by polling: every second the tracked models are checked for
        // validity.
        _sketchup.RegisterTimer(CheckClosedDocuments, TimeSpan.FromSeconds(1));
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
        Logger.LogDebug($"OnActivateModel {model}: {model?.Path}");
        CheckModelAndOpenNew(model);
    }

    public void CheckClosedDocuments()
    {
        if (_activeDocument is null)
        {
            return;
        }

        // Closed documents are already removed from the map when this returns, so a later tick
        // does not report them again.
        var eventQueue = CloseDocuments();
        if (eventQueue.Count is 0)
        {
            return;
        }

        // When the host has no active model left, the null active change goes first. With
        // Closed(A) in the list, FireEvents raises DocumentClosing(A), then queues
        // ActiveDocumentChanged(null) and DocumentClosed(A).
        if (_sketchup.ActiveModel is null)
        {
            eventQueue.Insert(0, new ActiveDocumentChangedEventArgs() { ActiveDocument = null });
            _activeDocument = null;
        }

        FireEvents(eventQueue);
    }

    private void CreateNewDocument(IModel model, List<EventArgs> eventQueue)
    {
        Logger.LogDebug("Create new Document");
        model.AddObserver(this);
        var document = new SketchupDocument(model);
        document.Update(model);
        // Dictionary.Add throws if the model is already a key, so one model must not be added
        // twice.
        _openDocuments.Add(model, document);

        // Opened is always queued, but the document becomes active only when it is the host's
        // current model. Events the caller queued earlier stay ahead of these in the same list.
        var isActive = Equals(_sketchup.ActiveModel, model);
        eventQueue.Add(new DocumentOpenedEventArgs() { Document = document });
        if (isActive)
        {
            _activeDocument = document;
            eventQueue.Add(new ActiveDocumentChangedEventArgs() { ActiveDocument = document });
        }

        FireEvents(eventQueue);
    }

    private List<EventArgs> CloseDocuments()
    {
        var eventQueue = new List<EventArgs>();
        foreach (var document in _openDocuments.Values)
        {
            if (!document.Model.IsValid)
            {
                var eventArgs = CloseDocument(document);
                eventQueue.Add(eventArgs);
            }
        }

        return eventQueue;
    }

    private EventArgs CloseDocument(SketchupDocument document)
    {
        var eventArgs = new DocumentClosedEventArgs();
        eventArgs.Document = document;
        document.Close();
        _openDocuments.Remove(document.Model);
        return eventArgs;
    }

    public void OnQuit()
    {
        Logger.LogDebug("SketchUp Quit");
        var eventArgs = new List<EventArgs>();
        // The snapshot fixes which documents get closed events, and those events follow the null
        // active change.
        var openDocuments = _openDocuments.Values.ToArray();
        _activeDocument = null;
        eventArgs.Add(new ActiveDocumentChangedEventArgs() { ActiveDocument = null });
        foreach (var document in openDocuments)
        {
            eventArgs.Add(new DocumentClosedEventArgs() { Document = document });
        }

        FireEvents(eventArgs);
        SketchupShutdown?.Invoke(this, EventArgs.Empty);
    }

    public void OnPreSaveModel(IModel model)
    {
        Logger.LogDebug($"PreSaveModel {model}: {model.Path}");
    }

    public void OnPostSaveModel(IModel model)
    {
        if (!model.IsValid)
        {
            Logger.LogDebug($"PostSaveModel {model}");
            return;
        }
        Logger.LogDebug($"PostSaveModel {model}: {model.Path}");
        // The indexer throws KeyNotFoundException for a model that is not in the map.
        var document = _openDocuments[model];
        var previousName = document.Name;
        var previousPath = document.Filepath;

        document.Update(model);

        // A first save of an untitled model changes both name and path, so it is reported as a
        // rename. The event is raised without an early phase.
        if (document.Name != previousName || document.Filepath != previousPath)
        {
            RaiseEvents([new DocumentRenamedEventArgs() { Document = document }]);
        }
    }

    public SketchupDocument GetDocument(IModel model) => _openDocuments[model];
}
