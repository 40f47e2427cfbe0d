using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using Autofac;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Autofac;
using Eltador.AvaloniaTheme;
using Eltador.Cad;
using Eltador.RendererApi;
using Eltador.Versioning.Adapter;
using Eltador.Versioning.Dto;
using static Eltador.Localization.Miscellaneous;
using Eltador.ViewModels;
using Eltador.Views.LicenseAcknowledgement;

namespace Eltador.Views;

public partial class AboutWindow : DialogWindow
{
    private readonly ShellExecutor _shellExecutor;
    private readonly Func<LicenseAcknowledgementWindow> _licenseAcknowledgementWindowFactory;
    private readonly IUpdateStatusProvider _updateStatusProvider;

    /// <summary>
    /// Because the Obsolete attribute is marked as an error, direct `new AboutWindow()` calls fail
    /// to compile, while container activation can still run this constructor.
    /// </summary>
    [Obsolete("Do not construct this object directly. Resolve it from an AutoFac container instead.", true)]
    public AboutWindow()
    {
        AvaloniaContext.Current.Resolve(out _shellExecutor);
        AvaloniaContext.Current.Resolve(out _licenseAcknowledgementWindowFactory);
        AvaloniaContext.Current.Resolve(out _updateStatusProvider);
        var cadEnvironment = AvaloniaContext.Current.Resolve<ICadEnvironment>();

        Title = string.Format(About_Title, cadEnvironment.HostBrandName);

        // The named controls (BuyEltadorLink, the version runs and so on) only exist after this
        // call, so every assignment to them must follow it.
        InitializeComponent();
        this.InstallHyperlinkButtonUriNavigation(null, _shellExecutor);

        var versionReader = AvaloniaContext.Current.Resolve<IVersionReader>();

        var eltadorInstance = AvaloniaContext.Current.Resolve<IEltadorInstance>();

        BuyEltadorLink.NavigateUri = new Uri(ExternalLinks.EltadorStoreAbout(cadEnvironment.HostCad));
        RendererVersionRun.Text = eltadorInstance.GetVersion();

        var assembly = typeof(AboutWindow).Assembly;

        EltadorVersionRun.Text = versionReader.ReadTechnicalVersion();

        BuildDateRun.Text = versionReader.ReadBuildDate();

        CopyrightYearsRun.Text = GetCopyrightYearsRunText(assembly);

        // This expects the assembly to carry an AssemblyCompanyAttribute; the null-forgiving
        // operator does not guard the access.
        CompanyRun.Text = assembly.GetCustomAttribute<AssemblyCompanyAttribute>()!.Company;
    }

    private void LicenseLink_Click(object sender, RoutedEventArgs e)
    {
        // The factory creates a new window on each click, and ShowDialog makes it modal to this
        // window.
        var window = _licenseAcknowledgementWindowFactory();
        window.ShowDialog(this);
    }

    private async void CheckForUpdate_Click(object sender, RoutedEventArgs e)
    {
        var cts = new CancellationTokenSource();
        // The ModalOperation receives the same token source, so cancelling it ends the WaitAsync
        // below.
        this.ModalOperation = new(VersionCheck_ButtonTitle, new ProgressBar()
        {
            IsIndeterminate = true
        }, cts);

        UpdateDataResponse? updateDataResponse = null;

        try
        {
            updateDataResponse = await _updateStatusProvider.QueryUpdateDataAsync().WaitAsync(cts.Token);
        }
        catch (Exception ex)
        {
            // When the wait stopped because of cancellation, the exception is swallowed quietly.
            // Only real query failures show an error box.
            if (!cts.IsCancellationRequested)
            {
                await MessageBox.ShowAsync(
                    owner: this,
                    title: VersionCheck_ErrorTitle,
                    contentControl: ex.Message,
                    buttonConfigurator: b => b.WithOkButton());
            }
            return;
        }
        finally
        {
            // This runs before any result dialog is shown, so the progress overlay is cleared and
            // the token source disposed in every case, including early return.
            this.ModalOperation = null;
            cts.Dispose();
        }

        // A null response means no newer version is available.
        if (updateDataResponse is not null)
        {
            var content = new StackPanel();
            content.Children.Add(new TextBlock
            {
                FontWeight = Avalonia.Media.FontWeight.Bold,
                Text = updateDataResponse.Kind switch
                {
                    ReleaseKind.Preview => VersionCheck_NewPreviewVersion_Title,
                    ReleaseKind.Release => VersionCheck_NewVersion_Title,
                    _ => throw new ArgumentOutOfRangeException(nameof(updateDataResponse.Kind)),
                },
                Margin = new(0, 0, 0, 4)
            });
            content.Children.Add(new BulletedList
            {
                MaxWidth = 380,
                ItemsSource = updateDataResponse.Notifications.Take(3).ToArray(),
            });

            if (await MessageBox.ShowAsync(
                owner: this,
                title: VersionCheck_Title,
                contentControl: content,
                buttonConfigurator: b => b.WithOkButton(Generic_Download_Button).WithCancelButton()) == DialogResult.Okay)
            {
                _shellExecutor.Execute(updateDataResponse.DownloadUrl);
            }
        }
        else
        {
            await MessageBox.ShowAsync(
                owner: this,
                title: VersionCheck_Title,
                contentControl: VersionCheck_Message,
                buttonConfigurator: b => b.WithOkButton());
        }
    }

    /// <summary>
    /// This matches two four-digit numbers separated by optional spaces and an optional hyphen, as
    /// in "2015-2024" or "2015 - 2024".
    /// </summary>
    [GeneratedRegex(@"\b\d{4}\s*-?\s*\d{4}\b", RegexOptions.Compiled)]
    private static partial Regex CopyrightYearsRegex();

    private static string GetCopyrightYearsRunText(Assembly assembly)
    {
        var copyright = assembly.GetCustomAttribute<AssemblyCopyrightAttribute>()!.Copyright;
        var copyrightYears = CopyrightYearsRegex().Match(copyright);
        var startingYear = copyrightYears.Success ? copyrightYears.Value : "2015";
        return $"Copyright © {startingYear}";
    }
}
