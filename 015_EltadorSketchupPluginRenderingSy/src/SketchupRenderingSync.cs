/*
 * Implements the rendering-sync contract for the host modeler: it starts a live rendering session
 * for the active document, stops the current session and relays renderer, live-link and
 * document-panel requests as async events. Session creation runs entirely inside one dispatcher
 * call that also receives the shared event queue, and the same queue is handed to the viewport
 * wrapper. The running session is read from the rendering state provider rather than tracked here.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Eltador.Cad.RenderingSync;
using Eltador.Sketchup.Plugin.Documents;
using Eltador.Sketchup.Plugin.DependencyInjection;
using Eltador.Cad.Documents;
using Eltador.Threading;

namespace Eltador.Sketchup.Plugin.RenderingSync;

public class SketchupRenderingSync : ICadRenderingSync
{
    private readonly ICadDispatcher _dispatcher;
    private readonly ISketchupRenderingSessionFactory _renderingSessionFactory;
    private readonly CurrentRenderingStateProvider _currentRenderingStateProvider;
    private readonly ICadDocuments _documents;
    private readonly ISynchronizedEventQueue _eventQueue;
    public SketchupRenderingSync(ICadDispatcher dispatcher, 
        ISketchupRenderingSessionFactory renderingSessionFactory,
        ICadDocuments documents,
        ISynchronizedEventQueue eventQueue,
        CurrentRenderingStateProvider currentRenderingStateProvider)
    {
        _dispatcher = dispatcher;
        _renderingSessionFactory = renderingSessionFactory;
        _currentRenderingStateProvider = currentRenderingStateProvider;
        _documents = documents;
        _eventQueue = eventQueue;
    }
    
    public event EventHandler<AsyncEventArgs>? StartRendererRequested;
    public event EventHandler<AsyncEventArgs>? StartEnvisionLiveLinkRequested;
    public event EventHandler<AsyncEventArgs>? OpenDocumentPanelRequested;


    public async Task<ICadRenderingSession> ExportAndStartLiveSyncAsync(ILiveViewport viewport,
        ExportTarget exportTarget,
        CancellationToken cancellationToken)
    {
        // Everything below runs through the dispatcher's InvokeAndFlushAsync with the shared event
        // queue, and VerifyAccess relies on running there.
        return await _dispatcher.InvokeAndFlushAsync<ISketchupRenderingSession>(_eventQueue, () =>
        {
            // Requires an active document that is a SketchupDocument; with none or another type
            // the null-forgiving cast fails.
            var document = (SketchupDocument)_documents.ActiveDocument!;
            document.VerifyAccess();
            
            var synchronizedViewport = new SynchronizedLiveViewport(viewport, _eventQueue);
            var renderingSession = _renderingSessionFactory.CreateRenderingSession(synchronizedViewport);

            try
            {
                // Any failure closes the new session before rethrowing, so the caller never
                // receives a half-initialized session.
                renderingSession.Initialize(document, exportTarget, cancellationToken);
            }
            catch
            {
                // Dispose what was created, if initialization fails or is cancelled
                renderingSession.Close();
                throw;
            }
            return renderingSession;
        });
    }

    /// <summary>
    /// Accepts the view but keeps nothing, returning an already completed task.
    /// </summary>
    public Task PreselectViewForNextStartAsync(Cad.Views.ICadView view)
    {
        return Task.CompletedTask;
    }

    /// <summary>
    /// The flag is ignored and the returned task is already complete.
    /// </summary>
    public Task SetGraphicsOverrideStateAsync(bool isEnabled)
    {
        return Task.CompletedTask;
    }

    public async Task StopAllLiveSyncAsync()
    {
        // Only the session in the current rendering state is stopped; with none the method returns
        // at once.
        var session = _currentRenderingStateProvider.CurrentState.Session;
        if (session == null)
            return;
        await session.StopLiveSyncAsync();
    }

    public async Task RequestStartRendererAsync()
    {
        // Each request creates fresh event args and awaits the subscribed handlers through
        // InvokeAsync, so completion depends on them.
        await StartRendererRequested.InvokeAsync(this, new AsyncEventArgs());
    }

    public async Task RequestStartEnvisionLiveLinkAsync()
    {
        await StartEnvisionLiveLinkRequested.InvokeAsync(this, new AsyncEventArgs());
    }

    public async Task RequestOpenDocumentPanelAsync()
    {
        await OpenDocumentPanelRequested.InvokeAsync(this, new AsyncEventArgs());
    }
}
