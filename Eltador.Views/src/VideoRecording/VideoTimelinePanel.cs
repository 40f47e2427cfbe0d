/*
 * Provides the video editor's timeline panel. It resolves its view model, video exporter and
 * export window factory from the application container and handles routed commands for exporting
 * video and inserting keyframes. It also supplies filters that pass only keyframes with a
 * particular value set.
 */
using System;
using Autofac;
using Avalonia.Controls;
using Avalonia.Controls.Shapes;
using Eltador.AvaloniaTheme;
using Eltador.VideoRecording;
using Eltador.ViewModels.VideoRecording;
using Eltador.Views.VideoRecording;

namespace Eltador.Views.VideoRecording;

public partial class VideoTimelinePanel : UserControl
{
	private VideoEditorViewModel ViewModel => (VideoEditorViewModel)DataContext!;

	public VideoTimelinePanel()
	{
		AvaloniaContext.Current.Resolve(out _viewModel);
		AvaloniaContext.Current.Resolve(out _videoExporter);
		AvaloniaContext.Current.Resolve(out _videoExportWindowFactory);

		// The view model is assigned before InitializeComponent so that bindings created while
		// loading the markup resolve against it.
		DataContext = _viewModel;

		InitializeComponent();
	}

	#region Commands

	static VideoTimelinePanel()
	{
		ExportVideoCommand = new RoutedCommand("ExportVideo", null);
	}

	private void ExportVideo_OnCanExecuted(object? sender, global::Eltador.AvaloniaTheme.CanExecuteRoutedEventArgs e)
	{
		// Export stays disabled until the exporter reports that it can export.
		e.CanExecute = _videoExporter.CanExport();
	}

	private void ExportVideo_Executed(object? sender, ExecutedRoutedEventArgs e)
	{
		var vm = _videoExportWindowFactory();

		vm.ShowDialog(EltadorWindow.GetWindow(this));
	}

	private void InsertKeyframe_CanExecute(object? sender, CanExecuteRoutedEventArgs e)
	{
		// Keyframes cannot be inserted while a preview is running.
		e.CanExecute = !_viewModel.IsPreviewing;
	}
	private void InsertKeyframe_Executed(object? sender, ExecutedRoutedEventArgs e)
	{
		if (e.Parameter is int index)
		{
			// Clamping keeps the index within the list, so with 3 keyframes a parameter of 7
			// inserts at position 3 and -2 at position 0.
			index = Math.Clamp(index, 0, ViewModel.Keyframes.Count);

			ViewModel.InsertKeyframe(index);
		}
		else
			ViewModel.AppendKeyframe();
	}

	#endregion Commands

	#region Filters

	private void Filter_Timestamp(object? sender, KeyframeFilterEventArgs e)
	{
		// Each filter passes a keyframe only when its corresponding nullable value has been set.
		e.Accept = e.Keyframe.Timestamp.HasValue;
	}

	private void Filter_TimeOfDay(object? sender, KeyframeFilterEventArgs e)
	{
		e.Accept = e.Keyframe.TimeOfDay.HasValue;
	}

	private void Filter_FocalPoint(object? sender, KeyframeFilterEventArgs e)
	{
		e.Accept = e.Keyframe.FocalDistance.HasValue;
	}

	private void Filter_FOV(object? sender, KeyframeFilterEventArgs e)
	{
		e.Accept = e.Keyframe.FieldOfView.HasValue;
	}

	#endregion

}
