/*
 * The link between the CAD and the renderer. The renderer runs in the CAD's process here and is
 * reached without a transport: the server hands the CAD to the consumer, and the consumer answers
 * the CAD's start request by starting a live session on the renderer's viewport (where the views
 * run, their renderer window starts it once the licence agreement is accepted).
 */
using Eltador.Cad.RenderingSync;
using Eltador.Core.Logging;

namespace Eltador.Cad.Remote
{
    /// <summary>The renderer's side of the link: it works with the CAD it is connected to.</summary>
    public interface ICadConsumer
    {
        void Connect(ICad cad);
    }

    /// <summary>
    /// The renderer as the CAD reaches it: a start request of the CAD starts a live session on the
    /// renderer's viewport (none registered: the request is only logged), unless the renderer's
    /// window starts it.
    /// </summary>
    public class RemoteCadConsumer(IEnumerable<ILiveViewport> viewports, ILogger logger) : ICadConsumer
    {
        private readonly ILiveViewport? _viewport = viewports.LastOrDefault();
        private ICad? _cad;

        public ICadRenderingSession? Session { get; private set; }

        /// <summary>
        /// Whether the renderer's window starts the live session when the renderer starts (after the
        /// licence agreement) instead of the CAD's start request.
        /// </summary>
        public bool StartedByRenderer { get; set; }

        public void Connect(ICad cad)
        {
            _cad = cad;
            cad.RenderingSync.StartRendererRequested += async (_, _) =>
            {
                if (!StartedByRenderer)
                {
                    await StartLiveSessionAsync();
                }
            };
        }

        /// <summary>Exports the connected CAD's model to the renderer's viewport and keeps it in sync.</summary>
        public async Task StartLiveSessionAsync()
        {
            if (_viewport == null || _cad == null)
            {
                logger.LogWarning("No renderer to start");
                return;
            }
            try
            {
                Session = await _cad.RenderingSync.ExportAndStartLiveSyncAsync(_viewport, ExportTarget.Eltador, CancellationToken.None);
            }
            catch (Exception ex)
            {
                logger.LogException(ex, "The renderer could not be started", LogLevel.Error);
            }
        }
    }

    /// <summary>Serves the CAD to the renderer.</summary>
    public class RemoteCadServer(ICad cad, ICadConsumer consumer)
    {
        public void Start() => consumer.Connect(cad);
    }
}

namespace Eltador.Remote
{
    /// <summary>How the renderer program is started; it runs in the CAD's process here.</summary>
    public class EltadorProcessStartInfoProvider : Eltador.Execution.IProcessStartInfoProvider
    {
    }
}
