namespace Eltador.Views.GeneralSettings;

/// <summary>The control holds the weak subscription to its view model while it lives.</summary>
public partial class NetworkSettings : IWeakSubscriptionLifetime
{
}
