/*
 * Defines what the plugin uses to reach the viewer: connect and disconnect, a connection flag with
 * its change event, and one call per scene change. Models and materials can be added or removed;
 * instances, lights and views can also be updated; and the document, camera and environment each
 * have a single update call.
 */
using CyreLor;

namespace Chaos.Envision.LiveLink
{
    public interface IEnvisionLiveLink
    {
        /// <summary>
        /// The bool argument is the new connection state: true when a link is accepted, false when
        /// it is lost.
        /// </summary>
        event EventHandler<bool>? ConnectionStateChanged;

        Task ConnectAsync(LiveLinkMetadata? metadata = null, CancellationToken cancellationToken = default);

        Task DisconnectAsync();

        bool IsConnected { get; }

        void ClearWorld();

        void AddModel(Model modelData, CancellationToken cancellationToken = default);

        void RemoveModel(string persistentId, CancellationToken cancellationToken = default);

        void AddMaterial(Material materialData, CancellationToken cancellationToken = default);

        void RemoveMaterial(string persistentId, CancellationToken cancellationToken = default);

        void AddModelInstance(Instance instanceData, CancellationToken cancellationToken = default);

        void UpdateModelInstance(Instance instanceData, CancellationToken cancellationToken = default);

        void RemoveModelInstance(string persistentId, CancellationToken cancellationToken = default);

        void AddLight(Light lightData, CancellationToken cancellationToken = default);

        void UpdateLight(Light lightData, CancellationToken cancellationToken = default);

        void RemoveLight(string persistentId, CancellationToken cancellationToken = default);

        void AddView(View viewData, CancellationToken cancellationToken = default);

        void UpdateView(View viewData, CancellationToken cancellationToken = default);

        void RemoveView(string name, CancellationToken cancellationToken = default);

        void ChangeDocument(string documentName, string documentFilePath, CancellationToken cancellationToken = default);

        void UpdateLiveView(Camera cameraData, CancellationToken cancellationToken = default);

        void UpdateEnvironment(CyreLor.Environment environmentData, CancellationToken cancellationToken = default);

        /// <summary>
        /// FinishUpdate and InitialUpdateCompleted carry no scene data; they only signal the
        /// server.
        /// </summary>
        void FinishUpdate(CancellationToken cancellationToken = default);

        void InitialUpdateCompleted(CancellationToken cancellationToken = default);
    }
}
