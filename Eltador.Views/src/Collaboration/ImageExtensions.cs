/*
 * Attached properties let an Image show a collaboration image chosen by Guid from a provider,
 * which can be set on any ancestor because Provider inherits. A change of Provider or Guid on an
 * Image starts a load: the image's previous job is cancelled, the new job is stored in a private
 * attached property, and IsLoading is true while the bitmap is fetched. Images no larger than 350
 * by 350 fetch a thumbnail, others the full image. Only the job that is still current when it ends
 * clears IsLoading and its job entry.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Media.Imaging;
using Eltador.AvaloniaTheme;
using Eltador.ViewModels.Collaboration;
using SkiaSharp;
using System;
using System.Globalization;
using System.Threading;

namespace Eltador.Views.Collaboration
{
    public static class ImageExtensions
    {
        public static readonly AttachedProperty<ICollaborationImageProvider?> ProviderProperty =
            AvaloniaProperty.RegisterAttached<AvaloniaObject, ICollaborationImageProvider?>(
                "Provider",
                typeof(ImageExtensions),
                inherits: true);

        public static readonly AttachedProperty<Guid> GuidProperty =
            AvaloniaProperty.RegisterAttached<Image, Guid>(
                "Guid",
                typeof(ImageExtensions));

        public static readonly AttachedProperty<bool> IsLoadingProperty =
            AvaloniaProperty.RegisterAttached<AvaloniaObject, bool>(
                "IsLoading",
                typeof(ImageExtensions));

        /// <summary>
        /// Per-image record of the running load; because LoadJob is a struct, each read returns a
        /// copy.
        /// </summary>
        private static readonly AttachedProperty<LoadJob> LoadJobProperty =
            AvaloniaProperty.RegisterAttached<AvaloniaObject, LoadJob>(
                "LoadJob",
                typeof(ImageExtensions));

        public static ICollaborationImageProvider? GetProvider(AvaloniaObject obj) => obj.GetValue(ProviderProperty);

        public static void SetProvider(AvaloniaObject obj, ICollaborationImageProvider? value) => obj.SetValue(ProviderProperty, value);

        public static Guid GetGuid(Image image) => image.GetValue(GuidProperty);

        public static void SetGuid(Image image, Guid value) => image.SetValue(GuidProperty, value);

        public static bool GetIsLoading(AvaloniaObject obj) => obj.GetValue(IsLoadingProperty);

        static ImageExtensions()
        {
			// Both handlers act only on Image targets, and an inherited Provider change on an
			// ancestor reaches each Image below it.
			ProviderProperty.Changed.AddClassHandler<Image>(OnImageGuidChangedAsync);
			GuidProperty.Changed.AddClassHandler<Image>(OnImageGuidChangedAsync);
        }

        private static async void OnImageGuidChangedAsync(Image image, AvaloniaPropertyChangedEventArgs e)
        {
			// Only a new Guid blanks the picture; a provider change keeps the old image until a
			// new one arrives.
			if (e.Property == GuidProperty)
			{
				image.Source = null;
			}

			// An image with no stored job yields the default struct: an empty Guid and a null
			// provider.
			LoadJob job = image.GetValue(LoadJobProperty);

            LoadJob newJob = new LoadJob
			{
				Provider = GetProvider(image),
				Id = GetGuid(image),
			};

			// A change that leaves both id and provider as stored starts no new load.
			if (newJob.Id != job.Id || newJob.Provider != job.Provider)
			{
				job.CancellationTokenSource?.Cancel();
				// Stored even when no load will run, so the cancelled job is no longer treated as
				// current.
				image.SetValue(LoadJobProperty, newJob);

				try
				{
					if (newJob.Id != Guid.Empty && newJob.Provider != null)
					{
						newJob.CancellationTokenSource = new();
						// Stored a second time because the earlier stored copy lacks the new token
						// source.
						image.SetValue(LoadJobProperty, newJob);
						// A 300 by 200 image gets a thumbnail; a 400 by 200 image gets the full
						// image.
						bool isSmallImage = image.Bounds.Width <= 350 && image.Bounds.Height <= 350;
						image.SetValue(IsLoadingProperty, true);
						SKBitmap? bitmap = isSmallImage 
							? await newJob.Provider.GetThumbnailAsync(newJob.Id, newJob.CancellationTokenSource.Token)
							: await newJob.Provider.GetImageAsync(newJob.Id, newJob.CancellationTokenSource.Token);

						// A load that was superseded but returned without throwing still never
						// sets the Source.
						if (!newJob.CancellationTokenSource.IsCancellationRequested)
						{
							image.Source = MarkupSingletonValueConverter<ImageConverter>.Instance.Convert(bitmap, typeof(Bitmap), null, CultureInfo.InvariantCulture) as Bitmap;
						}
					}
				}
				catch (OperationCanceledException)
				{
					// A newer Guid or provider cancelled this load; that load sets the image.
				}
				finally
				{
					// Token sources compared by reference identify the current job; a superseded
					// job leaves the newer job's IsLoading alone. With no load, both sources are
					// null and the entries are cleared.
					if (ReferenceEquals(image.GetValue(LoadJobProperty).CancellationTokenSource, newJob.CancellationTokenSource))
					{
						image.ClearValue(IsLoadingProperty);
						image.ClearValue(LoadJobProperty);
					}
					// Each job disposes only its own token source once it has finished.
					newJob.CancellationTokenSource?.Dispose();
				}
			}
        }

        private struct LoadJob
        {
            public Guid                        Id;
            public ICollaborationImageProvider? Provider;
            public CancellationTokenSource?     CancellationTokenSource;
        }
    }
}
