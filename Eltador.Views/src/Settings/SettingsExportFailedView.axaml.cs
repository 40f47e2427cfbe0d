/*
 * An Avalonia user control that holds a list of export-settings errors and raises PropertyChanged
 * whenever a different list instance is assigned, so bound views refresh.
 */
using Avalonia.Controls;
using System.Collections.Generic;
using System.ComponentModel;


namespace Eltador.Views.Settings;

public partial class SettingsExportFailedView : UserControl, INotifyPropertyChanged
{
	private List<ExportSettingsError> _errorsList;

	public List<ExportSettingsError>
		ErrorsList
	{
		get { return _errorsList; }
		set
		{
			// List comparison is by reference, so adding to or removing from the current list
			// raises no notification; only assigning another instance does.
			if (_errorsList != value)
			{
				_errorsList = value;
				OnPropertyChanged(nameof(ErrorsList));
			}
		}
	}

	public event PropertyChangedEventHandler
		PropertyChanged;

	protected virtual void OnPropertyChanged (string propertyName)
		=> PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

	public SettingsExportFailedView()
	{
		InitializeComponent();
	}
}
