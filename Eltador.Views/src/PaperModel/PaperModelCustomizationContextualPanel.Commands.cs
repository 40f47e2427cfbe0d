/*
 * Handles the apply and discard commands. Each handler marks its routed event handled and then
 * awaits the matching customization-state operation. Because the handlers are async void, any
 * exception they raise is logged here instead of escaping.
 */
using Eltador.AvaloniaTheme;

namespace Eltador.Views.PaperModel;

// The apply and discard handlers PaperModelCustomizationContextualPanel.axaml names.
public partial class PaperModelCustomizationContextualPanel
{
	private async void OnApplyChangesExecute(object? sender, ExecutedRoutedEventArgs eventArgs)
	{
		eventArgs.Handled = true;
		try
		{
			await _customizationState.ApplyChangesAsync();
		}
		catch (Exception exception)
		{
			_logger.LogException(exception);
		}
	}

	private async void OnDiscardChangesExecute(object? sender, ExecutedRoutedEventArgs eventArgs)
	{
		eventArgs.Handled = true;
		try
		{
			await _customizationState.DiscardChangesAsync();
		}
		catch (Exception exception)
		{
			_logger.LogException(exception);
		}
	}
}
