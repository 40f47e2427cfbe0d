using System.Globalization;
using Eltador.EltadorSettings;

namespace Eltador.ViewModels.GeneralSettings;

/// <summary>
/// The preferences tab: the user interface language (it takes effect when the host restarts), the
/// first steps and the preview notification.
/// </summary>
public partial class PreferencesSettingsViewModel : ObservableObject
{
    public PreferencesSettingsViewModel(ISettingsDataProvider settingsDataProvider)
    {
        var data = settingsDataProvider.CurrentSettingsData;
        Language = new LanguageSetting(data.CreateProperty<Setting.Language, string>(), SupportedLanguages);
        ShowFirstSteps = new GeneralSetting<bool>(data.CreateProperty<Setting.ShowFirstSteps, bool>());
        ShowPreviewNotification = new GeneralSetting<bool>(data.CreateProperty<Setting.ShowPreviewNotification, bool>());
        Language.PropertyChanged += (_, _) => RaisePropertyChanged(nameof(IsRestartRequired));
    }

    public IReadOnlyList<CultureInfo> SupportedLanguages { get; } =
        new[] { "en", "de", "es", "fr", "it", "ja", "ko", "pt-BR", "ru", "zh-CN" }.Select(CultureInfo.GetCultureInfo).ToArray();

    public LanguageSetting Language { get; }

    /// <summary>The language was changed; it applies once the host restarts.</summary>
    public bool IsRestartRequired => Language.IsRestartRequired;

    public GeneralSetting<bool> ShowFirstSteps { get; }

    public GeneralSetting<bool> ShowPreviewNotification { get; }

    /// <summary>The language setting (stored as a culture name) as the language box shows it.</summary>
    public partial class LanguageSetting : ObservableObject
    {
        private readonly GeneralSetting<string> _setting;
        private readonly IReadOnlyList<CultureInfo> _languages;

        public LanguageSetting(ICurrentSingleSetting<string> setting, IReadOnlyList<CultureInfo> languages)
        {
            _setting = new GeneralSetting<string>(setting, needsRestart: true);
            _languages = languages;
            _setting.PropertyChanged += (_, e) => RaisePropertyChanged(e.PropertyName == nameof(GeneralSetting<string>.ActiveValue) ? nameof(Value) : e.PropertyName);
        }

        /// <summary>The chosen language; with none chosen, the system's language when it is offered, else English.</summary>
        public CultureInfo Value
        {
            get => _languages.FirstOrDefault(l => l.Name == _setting.Value)
                   ?? _languages.FirstOrDefault(l => l.Name == CultureInfo.CurrentUICulture.Name || l.Name == CultureInfo.CurrentUICulture.TwoLetterISOLanguageName)
                   ?? _languages[0];
            set => _setting.Value = value.Name;
        }

        public bool IsLocked => _setting.IsLocked;

        public bool IsRestartRequired => _setting.IsRestartRequired;
    }
}
