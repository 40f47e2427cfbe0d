namespace Eltador.Views.GeneralSettings
{
    public partial class PreferencesSettings
    {
        /// <summary>The notice that the language changes once the host CAD restarts.</summary>
        public string RestartHostMessage { get; }
    }
}
