/*
 * Tracks the video path stored for each open CAD document and keeps the renderer's video editor
 * showing the path of the active document. Editor events write the editor's current path back into
 * the dictionary under the active document. Active-document changes, engine start and document
 * closes push the stored path to the editor through SendVideoPathState. The capture API state is
 * mirrored as IsExporting, IsPreviewing and IsAvailable. While an export runs, document closes and
 * active-document switches are queued and replayed once the state leaves exporting; Start and Stop
 * mark that period.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Eltador.Cad.Documents;
using Eltador.Renderer;
using Eltador.VideoRecording;
using Eltador.RendererApi;
using Eltador.ViewModels.Renderer;

namespace Eltador.Views.VideoRecording
{
    /// <summary>
    /// Provides information about the current state of video capturing.
    /// </summary>
    public sealed class VideoCaptureState : ObservableObject
    {
        private readonly IEltadorInstance _instance;
        private readonly IApiCaptureState _apiCaptureState;
        private readonly IRendererActiveDocumentObserver _rendererActiveDocumentObserver;
        private readonly IVideoEditor _videoEditor;
        /// <summary>
        /// Keyed by document instance; VideoPaths is a read-only view over this same dictionary, so
        /// changes show through it.
        /// </summary>
        private readonly Dictionary<ICadDocument, VideoPath> _videoPaths;
        /// <summary>
        /// Document closes received during an export, guarded by a lock on the list itself and
        /// drained by ApplyDeferredEvents.
        /// </summary>
        private readonly List<DocumentClosedEventArgs> _deferredCloseEvents = [];
        /// <summary>
        /// Set when the active document changed during an export, so the path can be resent
        /// afterwards.
        /// </summary>
        private bool _activeDocumentSwitchDeferred;

        /// <summary>
        /// Event that occures when a video path is indirectly removed on document close.
        /// </summary>
        public event EventHandler<DocumentClosedEventArgs>? RemovingVideoPath;

        /// <summary>
        /// Event that is triggered when the current active video path has invalid animation.
        /// </summary>
        public event EventHandler<ActiveDocumentChangedEventArgs>? InvalidActiveVideoPath;

        public VideoCaptureState(IEltadorInstance instance,
                                 IApiCaptureState apiCaptureState,
                                 ICadDocuments documents,
                                 IRendererActiveDocumentObserver rendererActiveDocumentObserver,
                                 IVideoEditor videoEditor)
        {
            _instance = instance;
            _apiCaptureState = apiCaptureState;
            _rendererActiveDocumentObserver = rendererActiveDocumentObserver;
            _videoEditor = videoEditor;

            _videoEditor.PreviewStarted += VideoEditor_OnPreviewStarted;
            _videoEditor.PreviewStopped += VideoEditor_OnPreviewStopped;
            _videoEditor.PathChanged += VideoEditor_OnPathChanged;
            _videoEditor.PathPropertiesChanged += VideoEditor_PathPropertiesChanged;
            _videoPaths = [];
            VideoPaths = new ReadOnlyDictionary<ICadDocument, VideoPath>(_videoPaths);

            _apiCaptureState.PropertyChanged += (_, args) =>
            {
                switch (args.PropertyName)
                {
                    case nameof(IApiCaptureState.State):
                        RaisePropertyChanged(nameof(IsExporting));
                        RaisePropertyChanged(nameof(IsPreviewing));
                        // Runs on every non-exporting state change, preview start or stop
                        // included; with nothing queued and no deferred switch it does nothing.
                        if (!IsExporting) ApplyDeferredEvents();
                        break;
                    case nameof(IApiCaptureState.IsAvailable):
                        RaisePropertyChanged(nameof(IsAvailable));
                        break;
                }
            };

            // Once the engine has started, the active document's stored path is pushed to the
            // editor.
            _instance.AddStartedWeakEventHandler((_, _) => UpdateActiveVideoPath(), this);
            _rendererActiveDocumentObserver.PropertyChanged += (_, _) =>
            {
                // Switching the active document mid-export only sets a flag; ApplyDeferredEvents
                // sends the path later.
                if (!IsExporting)
                    UpdateActiveVideoPath();
                else
                    _activeDocumentSwitchDeferred = true;
            };
            documents.DocumentClosed += DocumentsProviderOnDocumentClosed;
        }

        /// <summary>
        /// Process event queue which has been deferred during video export
        /// </summary>
        private void ApplyDeferredEvents()
        {
            DocumentClosedEventArgs[] events;

            // The snapshot is taken under the same lock that DocumentsProviderOnDocumentClosed
            // uses to enqueue.
            lock (_deferredCloseEvents)
            {
                events = _deferredCloseEvents.ToArray();
                _deferredCloseEvents.Clear();
            }

            var switchDeferred = _activeDocumentSwitchDeferred;
            _activeDocumentSwitchDeferred = false;

            // With nothing deferred the active path is resent only if the active document changed;
            // otherwise it is resent once after all removals.
            if (events.Length == 0)
            {
                if (switchDeferred)
                    UpdateActiveVideoPath();
                return;
            }

            // Each replayed close now runs fully because IsExporting is false, so it raises
            // RemovingVideoPath and removes the path.
            foreach (var @event in events)
                DocumentsProviderOnDocumentClosed(null, @event);

            // This single resend after all removals also covers any deferred switch.
            UpdateActiveVideoPath();
        }

        public ICadDocument? SourceDocument => _rendererActiveDocumentObserver.Source;

        public bool IsAvailable => _apiCaptureState.IsAvailable;

        public bool IsExporting => _apiCaptureState.State == CaptureStates.VideoExporting;

        public bool IsPreviewing => _apiCaptureState.State == CaptureStates.VideoPreview;

        public bool HasValidPath => ActiveVideoPath?.IsValid ?? false;

        public IReadOnlyDictionary<ICadDocument, VideoPath> VideoPaths { get; }

        public VideoPath? ActiveVideoPath
        {
            get
            {
                // Null when there is no active document or when no path has been stored for it.
                if (SourceDocument is not { } document)
                    return null;

                VideoPaths.TryGetValue(document, out var path);
                return path;
            }
        }

        public void Start()
        {
            // While the capture API is occupied for exporting, document closes and active-document
            // switches are deferred.
            _apiCaptureState.Occupy(CaptureStates.VideoExporting);
        }

        public void Stop()
        {
            // The resulting State change is what replays the deferred events.
            _apiCaptureState.Release(CaptureStates.VideoExporting);
        }

        public void LoadVideoPath(ICadDocument document,
                                  byte[]? data)
        {
            // Null data removes the stored path. Otherwise a new entry starts with keyframe count
            // -1 and state Loading, or an existing entry gets the new data and keeps its count and
            // state.
            if (data is null)
            {
                _videoPaths.Remove(document, out _);
            }
            else
            {
                _videoPaths.AddOrUpdate(document,
                                        _ => new VideoPath(document, data, -1, VideoPathState.Loading),
                                        (_, vp) =>
                                        {
                                            vp.Data = data;
                                            return vp;
                                        });
            }

            // The path is sent without the document-switch flag, even when the document is not the
            // active one. If the editor rejects it, the entry is dropped and the exception
            // propagates before any ActiveVideoPath notification.
            try
            {
                SendVideoPathState(document, false);
            }
            catch
            {
                _videoPaths.Remove(document);
                throw;
            }

            OnDocumentPathChanged(document);
        }

        private void VideoEditor_OnPathChanged(object? sender, VideoPathChangedEventArgs e)
        {
            // Changes with no collection action are ignored; Reset maps to VideoPathState.Reset
            // and every other action to Modified.
            if (e.Action is not null)
            {
                var state = e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Reset
                    ? VideoPathState.Reset
                    : VideoPathState.Modified;
                UpdateActiveVideoPath(state);
            }
        }

        private void VideoEditor_PathPropertiesChanged(object? sender, EventArgs e)
        {
            UpdateActiveVideoPath(VideoPathState.Modified);
        }

        private void UpdateActiveVideoPath(VideoPathState state)
        {
            // Editor state belongs to the active document, so nothing is stored when there is
            // none.
            if (SourceDocument is null)
                return;

            // Keyframe count and path data are read from the editor and stored under the active
            // document, in place if an entry already exists.
            var keyframeCount = _videoEditor.GetVideoPathkeyframeCount();
            var pathData = _videoEditor.GetVideoPath();
            _videoPaths.AddOrUpdate(SourceDocument,
                                    d => new VideoPath(d, pathData, keyframeCount, state),
                                    (d, p) =>
                                    {
                                        p.KeyframeCount = keyframeCount;
                                        p.Data = pathData;
                                        p.State = state;
                                        return p;
                                    });

            OnDocumentPathChanged(SourceDocument);
        }

        private void VideoEditor_OnPreviewStarted(object? sender, EventArgs e)
        {
            // A preview claims the capture API only when it is available, while stopping a preview
            // always releases it.
            if (IsAvailable)
                _apiCaptureState.Occupy(CaptureStates.VideoPreview);
        }

        private void VideoEditor_OnPreviewStopped(object? sender, EventArgs e)
        {
            _apiCaptureState.Release(CaptureStates.VideoPreview);
        }

        private void UpdateActiveVideoPath()
        {
            var doc = SourceDocument;
            // A failure to apply the path is turned into InvalidActiveVideoPath carrying the
            // document; ActiveVideoPath is re-raised in either case.
            try
            {
                SendVideoPathState(doc, true);
            }
            catch
            {
                InvalidActiveVideoPath?.Invoke(this, new ActiveDocumentChangedEventArgs { ActiveDocument = doc });
            }

            RaisePropertyChanged(nameof(ActiveVideoPath));
        }

        private void DocumentsProviderOnDocumentClosed(object? sender, DocumentClosedEventArgs e)
        {
            //Block event - OCC in renderer can fail.
            if (IsExporting)
            {
                lock (_deferredCloseEvents)
                {
                    _deferredCloseEvents.Add(e);
                }

                return;
            }

            // Subscribers get a new args object carrying the same document before its entry is
            // removed.
            var document = e.Document;
            RemovingVideoPath?.Invoke(this, new DocumentClosedEventArgs { Document = document });

            _videoPaths.Remove(document);
            OnDocumentPathChanged(document);

            // The entry is already gone, so the editor receives null data with the document-switch
            // flag.
            if (ReferenceEquals(document, SourceDocument))
                SendVideoPathState(document);
        }

        private void OnDocumentPathChanged(ICadDocument document)
        {
            // Reference comparison: only changes to the active document's entry raise
            // ActiveVideoPath.
            if (ReferenceEquals(document, SourceDocument))
                RaisePropertyChanged(nameof(ActiveVideoPath));
        }

        private void SendVideoPathState(ICadDocument? document, bool isDocumentSwitch = true)
        {
            // Nothing is sent before the engine runs; the started handler calls
            // UpdateActiveVideoPath later.
            if (!_instance.IsRunning)
                return;

            VideoPath? path = null;

            // A null document, or one without an entry, sends null data and clears the editor's
            // path.
            if (document != null)
                VideoPaths.TryGetValue(document, out path);

            _videoEditor.SetVideoPath(path?.Data, isDocumentSwitch);
        }
    }
}
