/*
 * Shows a dialog saying an asset placement is under way, with the asset's name and preview image
 * and the target document's name. The body text, key hint and OK button depend on the host CAD.
 * Closes started by the user are turned into a hide instead.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using Eltador.AvaloniaTheme;
using Eltador.Cad;
using Eltador.Localization;
using Eltador.ViewModels.Assets;
using SkiaSharp;

namespace Eltador.Views.Assets;

public partial class OngoingPlacementWindow : DialogWindow
{
   public string PlacementOngoingBody { get; } = Localization.Assets.Placement_Ongoing_Body;
   public string PlacementOngoingKeyText { get; } = Localization.Assets.Placement_Ongoing_Escape;
   public string AssetName { get; }
   public string DocumentName { get; }
   public SKBitmap Thumbnail { get; }
   public bool ShowOKButton { get; } = true;

   public OngoingPlacementWindow(AssetDefinition assetDefinition, string documentName, HostCad? hostCad)
   {
      AssetName    = assetDefinition.Name;
      Thumbnail    = assetDefinition.PreviewImage;
      DocumentName = documentName;

      // A null hostCad matches neither branch, so the default body, key text and OK button stay.
      if (hostCad is HostCad.None)
      {
         PlacementOngoingBody = Localization.Assets.Placement_Ongoing_BodyAlternative;
         ShowOKButton         = false;
      }
      else if (hostCad is HostCad.Vectorworks)
      {
         PlacementOngoingBody    = Vectorworks.Assets_Placement_Ongoing_Body;
         PlacementOngoingKeyText = Vectorworks.Assets_Placement_Ongoing_ExampleKey;
      }

      // The display properties are all set before InitializeComponent runs.
      InitializeComponent(true);
   }

   private void Ok_Click(object? sender, RoutedEventArgs e) => HideAndDeactivate();

   protected override void OnClosing(WindowClosingEventArgs e)
   {
      // A user-started close is cancelled and handed to HideAndDeactivate, so the window is not
      // closed. Only programmatic closes reach the base handler.
      if (!e.IsProgrammatic)
      {
         e.Cancel = true;
         HideAndDeactivate();
      }
      else
      {
         base.OnClosing(e);
      }
   }
}
