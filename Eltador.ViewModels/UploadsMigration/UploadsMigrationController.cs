/*
 * Runs one migration pass: panoramas are sent one request each, galleries are only counted, and
 * web exports go in a single batch request. Progress counts all three kinds against one total.
 * Failures of single uploads are collected and returned, while cancellation stops the pass, and in
 * every case the provider's cached counts are dropped afterwards.
 */
using Eltador.Panorama.Client;
using Eltador.Panorama.Dto;
using Eltador.Progress;
using Eltador.ViewModels.Panorama;
using Eltador.WebStandalone.Client;
using Eltador.WebStandalone.Dto;

namespace Eltador.ViewModels.UploadsMigration;

/// <summary>
/// Moves the uploads made before the cloud to the account's cloud, one by one with progress: the
/// panoramas through the panorama service's migration, the web exports through the web-standalone
/// migration. The galleries have no migration service and come back as rejected, as does any upload
/// the service refuses.
/// </summary>
public sealed class UploadsMigrationController(UploadsMigrationDataProvider dataProvider, LocalPanoramas localPanoramas, IPanoramaClient panoramaClient,
                                               IWebStandaloneMigrationClient webStandaloneMigrationClient)
{
    public async Task<(IReadOnlyList<PanoramaData> RejectedPanoramas, IReadOnlyList<PanoramaTour> RejectedTours, IReadOnlyList<UserIdentifiedPackageDetails> RejectedWebStandalones)>
        MigrateUploadsAsync(IProgressInfo progressInfo, CancellationToken cancellationToken)
    {
        var panoramas = dataProvider.GetMigrationReadyPanoramas();
        var tours = dataProvider.GetMigrationReadyGalleries();
        var standalones = await dataProvider.GetMigrationReadyStandalonesAsync();
        var total = panoramas.Count + tours.Count + standalones.Count;
        var done = 0;
        var rejectedPanoramas = new List<PanoramaData>();
        var rejectedStandalones = new List<UserIdentifiedPackageDetails>();
        try
        {
            foreach (var panorama in panoramas)
            {
                cancellationToken.ThrowIfCancellationRequested();
                try
                {
                    // The provider lists only panoramas with a view key, so the Value access
                    // holds; a missing image file sends no thumbnail.
                    await panoramaClient.MigrateAsync(new Eltador.Panorama.Dto.MigrationRequest
                    {
                        DeletionGuid = panorama.OnlineViewKey!.Value, ProjectName = panorama.ProjectName, Title = panorama.ProjectName,
                        Width = panorama.Width, Height = panorama.Height, Camera = panorama.Camera, Thubmnail = ReadThumbnail(panorama),
                    }, cancellationToken);
                    // Removed from the local record only after the service accepted it, keeping
                    // the image file on disk.
                    localPanoramas.Remove(panorama.Id, deleteImage: false);
                }
                catch (Exception e) when (e is not OperationCanceledException)
                {
                    // Any failure other than cancellation marks the panorama rejected;
                    // cancellation passes through and stops the pass.
                    rejectedPanoramas.Add(new PanoramaData { ProjectName = panorama.ProjectName, TimeOfCreation = panorama.TimeOfCreation, IsStereo = panorama.IsStereo });
                }
                progressInfo.SetProgress(++done, total, progressInfo.Title);
            }

            // Galleries count as done without any request so the bar can reach the total. Example:
            // 3 panoramas, 2 galleries and 4 web exports give a total of 9; the loop reaches 3,
            // this makes 5, the batch makes 9.
            done += tours.Count;
            if (standalones.Count > 0)
            {
                cancellationToken.ThrowIfCancellationRequested();
                var results = (await webStandaloneMigrationClient.MigrateAsync(standalones.Select(s => s.Id), cancellationToken)).ToList();
                // An export is rejected unless a successful result carries its Id, so one missing
                // from the results counts as rejected.
                rejectedStandalones.AddRange(standalones.Where(s => !results.Any(r => r.WebStandaloneGuid == s.Id && r.WasSuccessful))
                                                        .Select(s => new UserIdentifiedPackageDetails(s, null!)));
                done += standalones.Count;
            }
            progressInfo.SetProgress(done, total, progressInfo.Title);
        }
        finally
        {
            // Runs also on cancellation or failure, so the next count is fetched anew.
            dataProvider.Invalidate();
        }

        return (rejectedPanoramas, tours, rejectedStandalones);
    }

    private static byte[]? ReadThumbnail(LocalPanorama panorama) => File.Exists(panorama.ImagePath) ? Uploads.PanoramaViewModel.CreateThumbnail(File.ReadAllBytes(panorama.ImagePath)) : null;
}
