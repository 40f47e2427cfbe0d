using Autofac;

namespace Eltador.ViewModels;

/// <summary>
/// The GUI mode of the renderer window. Subscriptions made for the current mode hang on
/// <see cref="CurrentModeSubscriptionLifetime"/>, which ends when the mode is left.
/// </summary>
public partial interface IApplicationState
{
    GuiMode GuiMode { get; }

    ILifetimeScope CurrentModeSubscriptionLifetime { get; }

    event EventHandler<GuiModeChangingEventArgs>? GuiModeChanging;

    event EventHandler<GuiModeChangedEventArgs>? GuiModeChanged;

    event EventHandler<GuiModeAvailabilityChangedEventArgs>? GuiModeAvailabilityChanged;

    bool CanEnterGuiMode(GuiMode mode);

    /// <summary>Enters the mode; false when it is not available.</summary>
    Task<bool> TryEnterGuiModeAsync(GuiMode mode);

    void SetGuiModeAvailability(GuiMode mode, bool isAvailable);
}
