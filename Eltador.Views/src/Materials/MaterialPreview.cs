/*
 * Shows a rendered preview image of a material, scaled to the control's pixel size. A property
 * change or an arrange pass calls RefreshPreview, which looks up or starts a PreviewJob in a
 * static cache keyed by material and clamped pixel size, so controls showing the same material at
 * the same size share one render. Each job counts the controls using it. When the last user
 * leaves, an unfinished render is cancelled, or a finished one is dropped from the cache after
 * SceneKeepAliveSeconds. A completion continuation updates IsRendering and HasErrors and triggers
 * a redraw, and Render then draws the finished bitmap.
 */
using Autofac;

using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Layout;
using Avalonia.Logging;
using Avalonia.Media;
using Avalonia.Media.Imaging;

using Eltador.Views;

using Eltador.AvaloniaTheme;
using Eltador.Common;
using Eltador.SceneModel;
using Eltador.ViewModels;
using Eltador.ViewModels.Materials;
using Eltador.EltadorSettings;
using Eltador.RendererApi;

using GlmSharp;

using SkiaSharp;

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Numerics;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;

namespace Eltador.Views.Materials
{
    public partial class MaterialPreview : Control
    {
        /// <summary>
        /// Forwards renderer messages to Avalonia's logger; the single Instance is handed to each
        /// scene the default scene provider starts.
        /// </summary>
        private class RendererLogger : IRendererLogger
        {
            public static readonly RendererLogger Instance = new RendererLogger();

            /// <summary>
            /// Logs the opening text at Information level and returns a disposable that logs the
            /// closing text, so a using block brackets the scoped work in the log.
            /// </summary>
            public IDisposable BeginScope(string textBegin, string textEnd)
            {
                Logger.TryGet(LogEventLevel.Information, Area)?.Log(this, textBegin);
                return new ScopeEnd(textEnd);
            }

            public void Log(RendererLogLevel level, string text)
            {
                // Renderer levels are translated case by case; any level not listed falls back to
                // Information.
                var logLevel = level switch
                {
                    RendererLogLevel.Verbose => LogEventLevel.Debug,
                    RendererLogLevel.Info => LogEventLevel.Warning,
                    RendererLogLevel.Error => LogEventLevel.Error,
                    _ => LogEventLevel.Information,
                };
                Logger.TryGet(logLevel, Area)?.Log(this, text);
            }

            private class ScopeEnd : IDisposable
            {
                private readonly string text;

                public ScopeEnd(string text)
                    => this.text = text;

                public void Dispose()
                    => Logger.TryGet(LogEventLevel.Information, Area)?.Log(this, text);
            }
        }

        // Amount of time to keep the scene created by this control 'alive'
        public static int SceneKeepAliveSeconds = 20;

        /// <summary>
        /// Reading this on any OS other than macOS or Windows throws PlatformNotSupportedException.
        /// </summary>
        public static uint InstanceMemoryBytes => OperatingSystem.IsMacOS() ?
            MacOsInstanceMemoryBytes : OperatingSystem.IsWindows() ?
            WindowsInstanceMemoryBytes : throw new PlatformNotSupportedException();

        /// <summary>
        /// We access the shared scene as a weak handle because we don't want to keep that thing loaded if nothing uses it.
        /// </summary>
        private static GCHandle _sharedSceneHandle = GCHandle.Alloc(null, GCHandleType.Weak);

        /// <summary>
        /// The material to preview; setting it re-renders once the control has a valid measure.
        /// </summary>
        public static readonly StyledProperty<Material> MaterialProperty =
            AvaloniaProperty.Register<MaterialPreview, Material>(nameof(Material));

        /// <summary>
        /// Defaults to true, so controls share one scene through the weak static handle unless told
        /// otherwise.
        /// </summary>
        public static readonly StyledProperty<bool> UseSharedRendererInstanceProperty =
            AvaloniaProperty.Register<MaterialPreview, bool>(nameof(UseSharedRendererInstance), defaultValue: true);

        private bool _isRendering;
        private bool _hasErrors;
        private readonly SkyboxProvider _skyboxProvider;
        private readonly IMaterialPreviewSceneProvider _sceneProvider;
        /// <summary>
        /// Scene used to start new jobs; null makes the next refresh start a scene or fetch the
        /// shared one.
        /// </summary>
        private IMaterialPreviewScene _scene;
        /// <summary>
        /// Job whose bitmap this control displays; the control holds exactly one user count on it
        /// while it is set.
        /// </summary>
        private PreviewJob _currentJob;

        public Material Material
        {
            get => GetValue(MaterialProperty);
            set => SetValue(MaterialProperty, value);
        }

        public bool UseSharedRendererInstance
        {
            get => GetValue(UseSharedRendererInstanceProperty);
            set => SetValue(UseSharedRendererInstanceProperty, value);
        }

        public bool IsRendering
        {
            get => _isRendering;
            private set => SetAndRaise(IsRenderingProperty, ref _isRendering, value);
        }

        public bool HasErrors
        {
            get => _hasErrors;
            private set => SetAndRaise(HasErrorsProperty, ref _hasErrors, value);
        }

        public static readonly DirectProperty<MaterialPreview, bool> HasErrorsProperty =
            AvaloniaProperty.RegisterDirect<MaterialPreview, bool>(nameof(HasErrors), o => o.HasErrors);

        public static readonly DirectProperty<MaterialPreview, bool> IsRenderingProperty =
            AvaloniaProperty.RegisterDirect<MaterialPreview, bool>(
                nameof(IsRendering), o => o.IsRendering);

        /// <summary>
        /// Shared by all instances; entries are removed only by PreviewJob.RemoveUser, and only
        /// while they still map to that job.
        /// </summary>
        private static readonly ConcurrentDictionary<(Material, PixelSize), PreviewJob> ThumbnailCache = new();

        /// <summary>
        /// Services come from the current Avalonia container; if no scene provider is registered, a
        /// default one built on the renderer scene is used.
        /// </summary>
        public MaterialPreview()
        {
            _skyboxProvider = AvaloniaContext.Current.Resolve<SkyboxProvider>();
            _sceneProvider = AvaloniaContext.Current.ResolveOptional<IMaterialPreviewSceneProvider>()
                ?? new DefaultMaterialSceneProvider(AvaloniaContext.Current.Resolve<ILogger>(), _skyboxProvider);
        }

        protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
        {
            base.OnPropertyChanged(change);
            if (change.Property == MaterialProperty)
            {
                // Before the first measure there is no size to render at, so the refresh is left
                // to ArrangeOverride.
                if (IsMeasureValid)
                {
                    try
                    {
                        RefreshPreview(Bounds.Size);
                    }
                    catch (Exception ex)
                    {
                        Logger.TryGet(LogEventLevel.Error, "MaterialPreview")?.Log(this, ex.ToString());
                        // Skips InvalidateVisual, since no new job was set up.
                        return;
                    }
                    InvalidateVisual();
                }
            }
            if (change.Property == UseSharedRendererInstanceProperty)
            {
                // This will make it look up a new scene when the material preview is rendered
                _scene = null;
            }
        }

        protected override void OnAttachedToVisualTree(VisualTreeAttachmentEventArgs e)
        {
            base.OnAttachedToVisualTree(e);
            // Re-registers with the job, so its cache entry is not cleaned up while the control is
            // shown again.
            _currentJob?.AddUser();
        }

        protected override void OnDetachedFromVisualTree(VisualTreeAttachmentEventArgs e)
        {
            base.OnDetachedFromVisualTree(e);
            // Releases this control's count and forgets the job; the next arrange or material
            // change picks a job again.
            _currentJob?.RemoveUser();
            _currentJob = null;
        }

        protected override void OnSizeChanged(SizeChangedEventArgs e)
        {
            var newSize = RenderPixelSize(e.NewSize);
            // Only a change in clamped pixel size drops the job; for example, resizing from 100 to
            // 300 logical pixels at scale 1 stays at 512 and keeps it.
            if (newSize != _currentJob?.Size)
            {
                _currentJob?.RemoveUser();
                _currentJob = null;
            }
            base.OnSizeChanged(e);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            finalSize = base.ArrangeOverride(finalSize);
            var newSize = RenderPixelSize(finalSize);
            // When the current job already matches the arranged size, no new render is requested,
            // so repeated arrange passes are cheap.
            if (newSize != _currentJob?.Size)
            {
                try
                {
                    this.RefreshPreview(finalSize);
                }
                catch (Exception ex)
                {
                    Logger.TryGet(LogEventLevel.Error, "MaterialPreview")?.Log(this, ex.ToString());
                }
            }
            return finalSize;
        }

        private class DefaultMaterialSceneProvider : IMaterialPreviewSceneProvider
        {
            private readonly ILogger logger;
            private readonly SkyboxProvider skyboxProvider;

            public DefaultMaterialSceneProvider(ILogger logger, SkyboxProvider skyboxProvider)
            {
                this.logger = logger;
                this.skyboxProvider = skyboxProvider;
            }

            /// <summary>
            /// Converts the pixel size to the renderer's vector type and applies only those skybox
            /// settings that are renderer settings.
            /// </summary>
            public IMaterialPreviewScene StartNewScene(PixelSize size, SkyboxProvider.Skybox skybox)
            {
                var scene = MaterialPreviewScene.StartNew(new ivec2(size.Width, size.Height), RendererLogger.Instance, logger);
                scene.Settings = skyboxProvider.GetSkyboxSettings(skybox).OfType<IRendererSetting>().ToArray();
                return scene;
            }
        }

        /// <summary>
        /// Returns a pixelsize based on <paramref name="size"/>, but clamped between 512 and 8192 for the width and height.
        /// </summary>
        private PixelSize RenderPixelSize(Size size)
        {
            // Without a top level the scale is taken as 1. Example: 200×100 logical at scale 2
            // gives 400×200, which clamps to 512×512.
            var ps = PixelSize.FromSize(size, TopLevel.GetTopLevel(this)?.RenderScaling ?? 1);
            return new(
                (int)Math.Clamp((uint)ps.Width, 512u, 8192u),
                (int)Math.Clamp((uint)ps.Height, 512u, 8192u)
            );
        }

        private void RefreshPreview(Size renderSize)
        {
            var m = Material;
            if (m is null)
            {
                return;
            }

            var size = RenderPixelSize(renderSize);

            if (!ThumbnailCache.TryGetValue((m, size), out var job))
            {
                // (Re-)create the rendered scene
                if (_scene is null)
                {
                    if (!UseSharedRendererInstance)
                    {
                        _scene = _sceneProvider.StartNewScene(size, SkyboxProvider.Skybox.WoodenLoungeBW);
                    }
                    else
                    {
                        // The weak target is null before the first scene and after the garbage
                        // collector reclaims an unused scene; either way a new scene is started
                        // and stored.
                        if (!(_sharedSceneHandle.Target is IMaterialPreviewScene scene))
                        {
                            _sharedSceneHandle.Target = scene = _sceneProvider.StartNewScene(size, SkyboxProvider.Skybox.WoodenLoungeBW);
                        }
                        // The control keeps a strong reference to the shared scene, so it lives at
                        // least as long as this control keeps _scene.
                        _scene = scene;
                    }
                }

                // A new job starts with one user, which stands for this control.
                job = ThumbnailCache[(m, size)] = new(m, size, _scene);
            }
            else if (job != _currentJob)
            {
                // Re-use running thumbnail generation
                job.AddUser();
            }
            // Releasing the old job after acquiring the new one keeps a still-wanted job from
            // being cancelled in between.
            if (job != _currentJob)
            {
                _currentJob?.RemoveUser();
            }
            _currentJob = job;

            // A job already finished leaves IsRendering untouched, but the continuation below
            // still runs and refreshes HasErrors and the visual.
            if (!job.BitmapTask.IsCompleted)
            {
                IsRendering = true;
            }

            // "this" is bound to the continuation, we don't want that
            var renderCompleteThisHandle = GCHandle.Alloc(this, GCHandleType.Weak);

            // A continuation is attached on every refresh, including reuse of a finished job, and
            // runs on the calling thread's synchronization context.
            job.BitmapTask.ContinueWith(t =>
            {
                if (renderCompleteThisHandle.Target is MaterialPreview tA)
                {
                    tA.IsRendering = false;
                    tA.HasErrors = job.HasErrors;
                    tA.InvalidateVisual();
                }
                // The handle is freed on every path, whether or not the control still exists.
                renderCompleteThisHandle.Free();
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// One render of one material at one pixel size, shared through the cache and counted by
        /// the controls that display it.
        /// </summary>
        private class PreviewJob
        {
            public readonly Material Material;
            public readonly PixelSize Size;
            public readonly Task<Bitmap> BitmapTask;
            /// <summary>
            /// Number of controls displaying this job; at zero the job cancels or schedules its
            /// removal from the cache.
            /// </summary>
            private int _users;
            private readonly CancellationTokenSource _renderCts;
            private CancellationTokenSource _cleanupCts;

            public bool HasErrors { get; private set; }

            /// <summary>
            /// The render token source is disposed only when the job itself is collected, because
            /// cancellation can be requested until then.
            /// </summary>
            ~PreviewJob()
                => _renderCts.Dispose();

            public PreviewJob(Material material, PixelSize size, IMaterialPreviewScene previewScene)
            {
                this.Material = material;
                this.Size = size;
                _users = 1;
                _renderCts = new();

                // The scene's render size is set just before the render starts.
                previewScene.RenderSize = new ivec2(size.Width, size.Height);
                var task = previewScene.GenerateMaterialPreviewAsync(material, _renderCts.Token);

                this.BitmapTask = task.ContinueWith(t =>
                {
                    // The delay continuation captures the scene as its state, keeping it strongly
                    // reachable for SceneKeepAliveSeconds after the render ends so the weak shared
                    // handle can still find it; a full collection then follows.
                    Task.Delay(TimeSpan.FromSeconds(MaterialPreview.SceneKeepAliveSeconds))
                        .ContinueWith((g, o) => GC.KeepAlive(o), previewScene)
                        .ContinueWith(_ => GC.Collect());
                    // Set before the bitmap is returned, so readers continuing from BitmapTask see
                    // the final value; a cancelled render leaves it false and yields null.
                    HasErrors = t.IsFaulted;
                    if (t.IsCompletedSuccessfully)
                    {
                        // The rendered texture is disposed once it has been converted to an
                        // Avalonia bitmap.
                        using var diffuseTex = t.Result;
                        return ImageConverter.Convert(diffuseTex, null) as Bitmap;
                    }
                    else if (t.IsFaulted)
                    {
                        Logger.TryGet(LogEventLevel.Error, "MaterialPreview")
                            ?.Log(this, $"Failed to render preview: {t.Exception}");

                        // On failure, the material's diffuse texture file is shown instead; with
                        // no file path the result is null and nothing is drawn.
                        string uri = material.TextureData.DiffuseTexture.File;
                        if (string.IsNullOrEmpty(uri))
                            return null;

                        using var fStream = File.OpenRead(uri);
                        // Decoding scales by the larger side; 1024×512 decodes to width 1024, and
                        // a square size decodes by height.
                        return size.Width > size.Height
                            ? Bitmap.DecodeToWidth(fStream, size.Width, BitmapInterpolationMode.HighQuality)
                            : Bitmap.DecodeToHeight(fStream, size.Height, BitmapInterpolationMode.HighQuality);
                    }
                    else
                    {
                        return null;
                    }
                });
            }

            public void AddUser()
            {
                ++_users;
                // Cancelling a pending delayed removal keeps the cached job alive for the new
                // user.
                _cleanupCts?.Cancel();
            }

            public void RemoveUser()
            {
                --_users;
                if (_users is 0)
                {
                    // Stop rendering if it's still running
                    if (!BitmapTask.IsCompletedSuccessfully)
                    {
                        // An unfinished or failed job is dropped at once, so the next request
                        // starts a fresh render instead of reusing it.
                        _renderCts.Cancel();
                        // Remove job from cache as it's probably not valid anymore.
                        ThumbnailCache.TryRemove(KeyValuePair.Create((Material, Size), this));
                    }
                    else
                    {
                        // Remove cache entry after a while
                        var cts = _cleanupCts = new();
                        // The delay runs with its own token, so AddUser can stop this removal
                        // before it happens.
                        Task.Delay(TimeSpan.FromSeconds(MaterialPreview.SceneKeepAliveSeconds), cts.Token)
                            .ContinueWith(t =>
                            {
                                // A cancelled delay means a new user arrived, so the entry stays.
                                if (t.IsCompletedSuccessfully)
                                {
                                    // Remove job from cache as it's probably not valid anymore.
                                    ThumbnailCache.TryRemove(KeyValuePair.Create((Material, Size), this));
                                }
                                // Clears the field only if it still holds this source, so a
                                // cleanup scheduled later keeps its own.
                                Interlocked.CompareExchange(ref _cleanupCts, null, cts);
                                cts.Dispose();
                            });
                    }
                }
            }
        }

        public override void Render(DrawingContext context)
        {
            // Draws only after the bitmap task succeeded; while rendering, or with a null result,
            // nothing is drawn.
            if (_currentJob?.BitmapTask is { IsCompletedSuccessfully: true, Result: var image })
            {
                if (image is not null)
                {
                    using var state = context.PushRenderOptions(new()
                    {
                        // Use bicubic for better preview
                        BitmapInterpolationMode = BitmapInterpolationMode.HighQuality
                    });
                    // The bitmap is stretched to fill the bounds with high-quality interpolation.
                    context.DrawImage(image, Bounds);
                }
            }
        }
    }
}
