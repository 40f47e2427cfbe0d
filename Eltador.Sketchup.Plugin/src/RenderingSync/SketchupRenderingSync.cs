/*
 * Starts live rendering sessions on the CAD dispatcher and stops the one the rendering state
 * provider currently holds. The caller's viewport is wrapped with the shared synchronized event
 * queue before the session factory builds a session from it. The same queue is handed to the
 * dispatcher for the start. The three request methods only raise their async events for listeners.
 * Preselecting a view and the graphics override return completed tasks.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using Eltador.Cad.Documents;
using Eltador.Cad.RenderingSync;
using Eltador.Cad.Views;
using Eltador.Sketchup.Plugin.DependencyInjection;
using Eltador.Sketchup.Plugin.Documents;
using Eltador.Sketchup.SketchupApi.Sketchup;
using Eltador.Threading;

namespace Eltador.Sketchup.Plugin.RenderingSync
{
    public class SketchupRenderingSync: ICadRenderingSync
    {
        private readonly ICadDispatcher _dispatcher;
        private readonly ISketchupRenderingSessionFactory _renderingSessionFactory;
        private readonly CurrentRenderingStateProvider _currentRenderingStateProvider;
        private readonly ICadDocuments _documents;
        private readonly ISynchronizedEventQueue _eventQueue;

        public SketchupRenderingSync(ICadDispatcher dispatcher, ISketchupRenderingSessionFactory renderingSessionFactory, ICadDocuments documents, ISynchronizedEventQueue eventQueue, CurrentRenderingStateProvider currentRenderingStateProvider)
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

        public async Task<ICadRenderingSession> ExportAndStartLiveSyncAsync(ILiveViewport viewport, ExportTarget exportTarget, CancellationToken cancellationToken)
        {
            // Reading the active document, creating the session and initializing it all happen
            // inside this one dispatched call, which is also given the event queue.
            return await _dispatcher.InvokeAndFlushAsync(_eventQueue, () =>
            {
                // The cast throws if the active document is not a SketchupDocument.
                var model = (SketchupDocument)_documents.ActiveDocument;
                model.VerifyAccess();

                var liveViewport = new SynchronizedLiveViewport(viewport, _eventQueue);
                var session = _renderingSessionFactory.CreateRenderingSession(liveViewport);

                // Any failure closes the session and rethrows, so a failed or cancelled start
                // never hands a session back to the caller.
                try
                {
                    session.Initialize(model, exportTarget, cancellationToken);
                }
                catch
                {
                    session.Close();
                    throw;
                }

                return session;
            }, DispatchSource.EltadorCore);
        }

        public Task PreselectViewForNextStartAsync(ICadView view)
        {
            return Task.CompletedTask;
        }

        public Task SetGraphicsOverrideStateAsync(bool isEnabled)
        {
            return Task.CompletedTask;
        }

        public async Task StopAllLiveSyncAsync()
        {
            // With no current session there is nothing to stop, and the task completes at once.
            if (_currentRenderingStateProvider.CurrentState.Session == null)
                return;

            await _currentRenderingStateProvider.CurrentState.Session.StopLiveSyncAsync();
        }

        public async Task RequestStartRendererAsync()
        {
            // A fresh AsyncEventArgs is passed and the event's async invocation is awaited before
            // this method completes.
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
}
