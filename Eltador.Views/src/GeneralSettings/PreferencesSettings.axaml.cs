using System.Globalization;
using Autofac;
using Avalonia.Controls;
using Eltador.AvaloniaTheme;
using Eltador.Cad;
using Eltador.ViewModels.GeneralSettings;
using static Eltador.Localization.GeneralSettings;

namespace Eltador.Views.GeneralSettings
{
    /// <summary>
    ///     Interaction logic for PreferencesSettings.axaml
    /// </summary>
    public partial class PreferencesSettings : UserControl
    {
        #region Construction

        /// <summary>
        ///     Constructor.
        /// </summary>
        public PreferencesSettings()
        {
            // The XAML bindings are compiled against PreferencesSettingsViewModel, so the
            // DataContext must be set before InitializeComponent or the first binding pass sees no
            // view model.
            DataContext = AvaloniaContext.Current.Resolve<PreferencesSettingsViewModel>();
            // Set before InitializeComponent so the restart notice's $parent binding reads the
            // formatted text on first load.
            RestartHostMessage = string.Format(Preferences_RestartCad_Body, AvaloniaContext.Current.Resolve<ICadEnvironment>().HostBrandName);

            InitializeComponent();
        }

        /// <summary>
        ///     Signals the preparation of the specified container for use in the language ComboBox.
        /// </summary>
        /// <param name="sender">The comboBox.</param>
        /// <param name="e">The event arguments containing the container to prepare.</param>
        private void LanguageComboBox_ContainerPrepared(object sender, ContainerPreparedEventArgs e)
        {
            // Items are realised per container, so the id handler is attached here for each item
            // rather than once on the ComboBox.
            ClickTracking.AddGenerateIdHandler(e.Container, LanguageComboboxItem_OnGenerateId);
        }

        /// <summary>
        ///     Handles the <see cref="ClickTracking.GenerateIdEvent"/> event for a language ComboboxItem.
        /// </summary>
        /// <param name="sender">The object where the event handler is attached.</param>
        /// <param name="e">The event data.</param>
        private void LanguageComboboxItem_OnGenerateId(object? sender, GenerateIdEventArgs e)
        {
            // create a unique id for all ComboBoxes of the language to recognize them
            var cultureInfo = (CultureInfo)((ComboBoxItem)sender!).DataContext!;
            // DisplayName gives each language item a distinct id, so clicks can be told apart per
            // language.
            e.Id = cultureInfo.DisplayName;
        }

        #endregion
    }
}
