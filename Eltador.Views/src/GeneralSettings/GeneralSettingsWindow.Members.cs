namespace Eltador.Views.GeneralSettings
{
    /// <summary>The window holds the weak subscription to the capture state while it lives.</summary>
    public partial class GeneralSettingsWindow : IWeakSubscriptionLifetime
    {
    }
}
