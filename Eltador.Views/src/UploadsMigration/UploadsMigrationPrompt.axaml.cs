/*
 * Turns the three item counts into a total and per-kind body texts for the migration prompt.
 */
using Avalonia.Controls;
using Eltador.Localization;

namespace Eltador.Views.UploadsMigration;

public partial class UploadsMigrationPrompt : UserControl
{
    public UploadsMigrationPrompt(int panoramaCount, int galleryCount, int standaloneCount)
    {
        // Example: 2 panorama, 3 gallery and 1 standalone items give 6.
        ItemsCount = panoramaCount + galleryCount + standaloneCount;
        PanoramaItemsText = string.Format(UploadManagement.Migration_PanoramaItem_Body, panoramaCount);
        StandaloneItemsText = string.Format(UploadManagement.Migration_StandaloneItem_Body, standaloneCount);
        GalleryItemsText = string.Format(UploadManagement.Migration_GalleryItem_Body, galleryCount);
        // The texts are assigned before the layout loads.
        InitializeComponent();
    }
}
