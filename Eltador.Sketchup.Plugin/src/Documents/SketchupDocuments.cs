/*
 * Base for the platform document trackers, holding the events subscribers listen to and the logic
 * that raises them. Derived classes collect event args in a list and call FireEvents, which makes
 * two passes over it. The first pass invokes the opening and closing notifications directly. The
 * second hands every event to the synchronized event queue in list order. The transaction and
 * active-path callbacks take a model and ignore it.
 */
using Eltador.Async;
using Eltador.Cad.Documents;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.Plugin.Documents;

public abstract class SketchupDocuments(ILogger logger, ISynchronizedEventQueue eventQueue)
{
    public event EventHandler<ActiveDocumentChangedEventArgs>? ActiveDocumentChanged;
    public event EventHandler<DocumentOpenedEventArgs>? DocumentOpening;
    public event EventHandler<DocumentOpenedEventArgs>? DocumentOpened;
    public event EventHandler<DocumentClosedEventArgs>? DocumentClosing;
    public event EventHandler<DocumentClosedEventArgs>? DocumentClosed;
    public event EventHandler<DocumentRenamedEventArgs>? DocumentRenamed;
    public event EventHandler<DocumentAccessChangedEventArgs>? DocumentAccessChanged;

    protected ILogger Logger { get; } = logger;
    protected ISynchronizedEventQueue EventQueue { get; } = eventQueue;

    protected void FireEvents(IReadOnlyCollection<EventArgs> eventQueue)
    {
        // Both passes run over the whole list. For Closed(A), Opened(B), ActiveChanged(B),
        // subscribers first get DocumentClosing(A) and DocumentOpening(B) directly. Then
        // DocumentClosed(A), DocumentOpened(B) and ActiveDocumentChanged(B) are queued.
        RaiseEarlyEvents(eventQueue);
        RaiseEvents(eventQueue);
    }

    protected void RaiseEarlyEvents(IEnumerable<EventArgs> events)
    {
        foreach (var eventArgs in events)
        {
            // Only closed and opened args have an early event; active-change and rename args pass
            // through this loop untouched.
            switch (eventArgs)
            {
                case DocumentClosedEventArgs args:
                    Logger.LogDebug("Document closing");
                    EventHandlerExtensions.InvokeAndCatch(DocumentClosing, this, args, Logger);
                    break;

                case DocumentOpenedEventArgs args:
                    Logger.LogDebug("Document opening");
                    EventHandlerExtensions.InvokeAndCatch(DocumentOpening, this, args, Logger);
                    break;
            }
        }
    }

    /// <summary>
    /// Called on its own for renames, which need no early event. Args of any other type are
    /// ignored.
    /// </summary>
    protected void RaiseEvents(IEnumerable<EventArgs> events)
    {
        foreach (var e in events)
        {
            switch (e)
            {
                case DocumentClosedEventArgs args:
                    Logger.LogDebug("Document closed");
                    EventQueue.Invoke(DocumentClosed, this, args);
                    break;

                case DocumentOpenedEventArgs args:
                    Logger.LogDebug("Document opened");
                    EventQueue.Invoke(DocumentOpened, this, args);
                    break;

                case ActiveDocumentChangedEventArgs args:
                    Logger.LogDebug("Document changed");
                    EventQueue.Invoke(ActiveDocumentChanged, this, args);
                    break;

                case DocumentRenamedEventArgs args:
                    Logger.LogDebug("Document renamed");
                    EventQueue.Invoke(DocumentRenamed, this, args);
                    break;
            }
        }
    }

    public void OnActivePathChanged(IModel model)
    {
    }

    public void OnTransactionAbort(IModel model)
    {
    }

    public void OnTransactionCommit(IModel model)
    {
    }

    public void OnTransactionEmpty(IModel model)
    {
    }

    public void OnTransactionRedo(IModel model)
    {
    }

    public void OnTransactionStart(IModel model)
    {
    }

    public void OnTransactionUndo(IModel model)
    {
    }
}
