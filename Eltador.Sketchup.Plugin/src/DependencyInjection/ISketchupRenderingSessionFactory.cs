using Eltador.Sketchup.Plugin.RenderingSync;

namespace Eltador.Sketchup.Plugin.DependencyInjection
{
    /// <summary>
    /// Factory interface for creating <see cref="ISketchupRenderingSession"/> instances.
    /// </summary>
    public interface ISketchupRenderingSessionFactory
    {
        /// <summary>
        /// Creates a new instance of <see cref="ISketchupRenderingSession"/>.
        /// </summary>
        /// <param name="liveViewport">
        /// The live viewport with which the session should be synchronized.
        /// </param>
        /// <returns>A new <see cref="ISketchupRenderingSession"/> instance.</returns>
        ISketchupRenderingSession CreateRenderingSession(ISynchronizedLiveViewport liveViewport);
    }
}
