using System;
using Autofac;
using Eltador.AvaloniaTheme;
using Eltador.Cad;
using Eltador.EltadorSettings;

namespace Eltador.Views;

/// <summary>
/// The first steps: the getting-started picture, the link to the host's first-steps page and the
/// choice not to show them again (the "Show first steps" preference).
/// </summary>
public partial class FirstStepsWindow : DialogWindow
{
    private readonly ISettingsDataProvider _settingsDataProvider;

    public FirstStepsWindow()
    {
        AvaloniaContext.Current.Resolve(out _settingsDataProvider);
        var cadEnvironment = AvaloniaContext.Current.Resolve<ICadEnvironment>();

        InitializeComponent();
        this.InstallHyperlinkButtonUriNavigation();

        FirstStepsLink.NavigateUri = new Uri(ExternalLinks.DocsFirstSteps(cadEnvironment.HostCad));
        DoNotShowAgainCheckBox.IsChecked = !_settingsDataProvider.CurrentSettingsData.GetValue<Setting.ShowFirstSteps, bool>();
    }

    protected override void OnClosed(EventArgs e)
    {
        base.OnClosed(e);

        _settingsDataProvider.CurrentSettingsData.SetValue<Setting.ShowFirstSteps, bool>(DoNotShowAgainCheckBox.IsChecked != true);
        _settingsDataProvider.SaveGeneralSettings();
    }
}
