/*
 * Lets the user pick a family to link to an asset. Load hands the asset and candidate families to
 * the container-resolved view model; double-tap or Link stores the selected family in
 * SelectedFamily and closes, while Cancel clears it.
 */
using System.Collections.Generic;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Autofac;
using Eltador.AvaloniaTheme;
using Eltador.Cad.Assets;
using Eltador.Localization;
using Eltador.ViewModels.Revit;

namespace Eltador.Views.Revit
{
   public partial class LinkFamilyToAssetWindow : DialogWindow
   {
      private readonly LinkFamilyToAssetViewModel _viewModel;

      /// <summary>
      /// Read after the dialog closes; null means Cancel or no selection.
      /// </summary>
      public Family SelectedFamily { get; private set; }

      public LinkFamilyToAssetWindow()
      {
         AvaloniaContext.Current.Resolve( out _viewModel );

         // Set before InitializeComponent so the loaded markup binds to this view model.
         DataContext = _viewModel;

         InitializeComponent();
      }

      public void Load( AssetReference assetReference, IEnumerable< FamilyWithLinkedAsset > familyItems )
      {
         _viewModel.Load( assetReference, familyItems );
      }

      private void Item_DoubleTapped( object sender, TappedEventArgs e )
      {
         // With no selected item this yields null, so the dialog closes as if cancelled.
         SelectedFamily = _viewModel.SelectedFamilyItem?.Family;
         Close();
      }

      private void LinkButton_Click( object sender, RoutedEventArgs e )
      {
         SelectedFamily = _viewModel.SelectedFamilyItem?.Family;
         Close();
      }

      private void CancelButton_Click( object sender, RoutedEventArgs e )
      {
         SelectedFamily = null;
         Close();
      }
   }
}
