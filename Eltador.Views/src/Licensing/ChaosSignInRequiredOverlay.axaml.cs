/*
 * Defines a user control that exposes a sign-in command as an Avalonia styled property, so
 * bindings or styles can supply it.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Eltador.AvaloniaTheme;

namespace Eltador.Views.Licensing;

public partial class ChaosSignInRequiredOverlay : UserControl
{
	public static readonly StyledProperty<RoutedCommand?> SignInCommandProperty =
		AvaloniaProperty.Register<ChaosSignInRequiredOverlay, RoutedCommand?>(nameof(SignInCommand));

	public RoutedCommand? SignInCommand
	{
		get => GetValue(SignInCommandProperty);
		set => SetValue(SignInCommandProperty, value);
	}

	/// <summary>
	/// Loads the control's paired XAML markup.
	/// </summary>
	public ChaosSignInRequiredOverlay() => InitializeComponent();
}
