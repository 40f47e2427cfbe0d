/*
 * Keeps a map view in step with a site-context import dialog's view model. When the data context
 * becomes such a view model, the map recentres on its current geo location, and does so again
 * whenever the view model reports an applied location result. Buttons recentre the map or reset
 * the import area around that location.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.Threading;
using Eltador.AvaloniaTheme;
using Eltador.MapNavigator;
using Eltador.ViewModels.SiteContext;

namespace Eltador.Views.SiteContext;

public partial class SiteContextMap : UserControl
{
	public SiteContextMap()
	{
		InitializeComponent();
	}

	protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
	{
		base.OnPropertyChanged(change);

		if (change.Property == DataContextProperty
			&& change.NewValue is SiteContextImportDialogViewModel viewModel)
		{
			// The callback is posted to the UI thread, so the map moves there whichever thread
			// raises the event. The last argument gives the code that detaches the handler.
			viewModel.LocationResultApplied += WeakEventHandler.Build(
				new EventHandler((_, _) => Dispatcher.UIThread.Post(GoToCurrentGeoLocation)),
				this,
				handler => viewModel.LocationResultApplied -= handler);

			GoToCurrentGeoLocation();
		}
	}

	private void CanDecreaseZoom(object sender, CanExecuteRoutedEventArgs e)
		=> e.CanExecute = Map.ZoomLevel <= 12;

	private void GoToLocation_OnClick(object sender, RoutedEventArgs e)
	{
		GoToCurrentGeoLocation();
		e.Handled = true;
	}

	private void FitToLocation_OnClick(object sender, RoutedEventArgs e)
	{
		if (DataContext is SiteContextImportDialogViewModel viewModel
			&& viewModel.Parameters is { } parameters)
		{
			// Recentres the import area on the current location with the default size and no area
			// or model rotation. Nothing happens when the view model or its parameters are absent.
			parameters.AreaCenter = parameters.CurrentGeoLocation;
			parameters.AreaSize = SiteContextImportParameters.DefaultAreaSize;
			parameters.AreaRotation = 0;
			parameters.CadModelRotation = 0;
			e.Handled = true;
		}
	}

	private void GoToCurrentGeoLocation()
	{
		if (DataContext is SiteContextImportDialogViewModel viewModel)
		{
			Map.CentrePoint = viewModel.Parameters.CurrentGeoLocation;
		}
	}
}
