using Avalonia.Input;
using Avalonia.Interactivity;

namespace Eltador.Views.SiteContext;

using Eltador.AvaloniaTheme;
using Eltador;
using Eltador.Localization;

/// <summary>
/// Prompt for removing site context
/// </summary>
public partial class RemoveSiteContextPrompt : DialogWindow
{
	/// <summary>
	/// Sets a title and description
	/// </summary>
	public RemoveSiteContextPrompt()
	{
		// Loads the title and body from the XAML.
		this.InitializeComponent();
	}

	/// <summary>
	/// Delete Click Event
	/// </summary>
	private void Delete_Click(object sender, RoutedEventArgs e)
	{
		// The Remove button is also IsDefault, so Enter closes here with DialogResult.Delete.
		this.Close(DialogResult.Delete);
	}

	/// <summary>
	/// Cancel Click Event
	/// </summary>
	private void Cancel_Click(object sender, RoutedEventArgs e)
	{
		this.Close(DialogResult.Cancel);
	}

	/// <summary>
	/// Closes the prompt as cancelled when escape is pressed
	/// </summary>
	private void OnKeyDown(object sender, KeyEventArgs e)
	{
		// Escape is handled directly so it still cancels when the Cancel button is not focused.
		if (e.Key == Key.Escape)
		{
			this.Close(DialogResult.Cancel);
		}
	}
}
