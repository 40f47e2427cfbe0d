/*
 * On Windows, shows a warning with a documentation link when the active GPU's driver is dated six
 * months or more before the build time. The constructor resolves its services from the Avalonia
 * context, loads the markup and then runs the check, logging any exception so the control is still
 * created. The check reads the active GPU from the renderer, finds the system's video processor
 * entry with the same model name and parses its driver date.
 */
using System;
using System.Linq;

using Autofac;

using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Avalonia.Media;

using Eltador.AvaloniaTheme;

using Eltador.RendererApi;
using Eltador.SystemInformation;

using Eltador.Cad;

using Eltador.Localization;
using Eltador.Versioning.Adapter;

namespace Eltador.Views;

public partial class GraphicsDriversRecommendation : UserControl
{
    private readonly IComputerStatsInquirer _computerStatsInquirer;
    private readonly IEltadorInstance _eltadorInstance;
    private readonly ICadEnvironment _cadEnvironment;
    private readonly IVersionReader _versionReader;
    private readonly ShellExecutor _shellExecutor;
    private readonly ILogger _logger;

    public GraphicsDriversRecommendation()
    {
        AvaloniaContext.Current.Resolve(out _computerStatsInquirer);
        AvaloniaContext.Current.Resolve(out _eltadorInstance);
        AvaloniaContext.Current.Resolve(out _cadEnvironment);
        AvaloniaContext.Current.Resolve(out _versionReader);
        AvaloniaContext.Current.Resolve(out _shellExecutor);
        AvaloniaContext.Current.Resolve(out _logger);

        InitializeComponent();

        try
        {
            CheckForOutdatedGraphicsDrivers();
        }
        catch (Exception e)
        {
            _logger.LogException(e, "Failed to check for outdated graphics drivers.");
        }
    }

    private void CheckForOutdatedGraphicsDrivers()
    {
        if (!OperatingSystem.IsWindows()) { return; }

        // Get the current GPU details from the renderer.
        GpuInformation gpuInfo;
        // The scope stays open until the method returns, covering every step below.
        using var scope = _eltadorInstance.BeginApiScope();
        if (scope.GetHardwareApi().GetGpuInformation(
            out var gpus, out var activeGpuIndex) != EltadorResult.Success) { return; }
        gpuInfo = gpus[activeGpuIndex];

        // Try to compare it with the driver date that is reported by the system.
        var videoProcessorDesc = _computerStatsInquirer.GetVideoProcessorInfo()
            .FirstOrDefault(gpuDesc => gpuDesc.VideoProcessor == gpuInfo.Model);

        // Model names must match exactly and case-sensitively; with no match, the check ends
        // without a warning.
        if (videoProcessorDesc == null) { return; }

        // DriverDate is split into characters 0-3 for the year, 4-5 for the month and 6-7 for the
        // day. A null DriverDate yields null parts, and a string shorter than eight characters
        // throws, which the constructor logs.
        var driverYear = videoProcessorDesc.DriverDate?[..4];
        var driverMonth = videoProcessorDesc.DriverDate?.Substring(4, 2);
        var driverDay = videoProcessorDesc.DriverDate?.Substring(6, 2);

        // A non-numeric part ends the check, while an out-of-range month or day makes the DateTime
        // constructor throw instead.
        if (!int.TryParse(driverYear, out var year)
            || !int.TryParse(driverMonth, out var month)
            || !int.TryParse(driverDay, out var day)) { return; }

        var driverDate = new DateTime(year, month, day);
        var recommendedMinDriverDate = _versionReader.BuildTime.AddMonths(-6);

        // Only strictly later drivers pass, so a driver dated exactly six months before the build
        // time is still flagged.
        if (driverDate > recommendedMinDriverDate) { return; }

        string gpuVendor = gpuInfo.Vendor;
        // Known vendors get a localized display name, checked in this order with the first match
        // winning; any other vendor string is shown unchanged.
        if (gpuVendor.Contains("NVidia", StringComparison.OrdinalIgnoreCase))
        {
            gpuVendor = Localization.GeneralSettings.Rendering_Vendor_NVidia_Name;
        }
        else if (gpuVendor.Contains("AMD", StringComparison.OrdinalIgnoreCase))
        {
            gpuVendor = Localization.GeneralSettings.Rendering_Vendor_Amd_Name;
        }
        else if (gpuVendor.Contains("Intel", StringComparison.OrdinalIgnoreCase))
        {
            gpuVendor = Localization.GeneralSettings.Rendering_Vendor_Intel_Name;
        }

        var version = _versionReader.ReadProductVersion();
        var docsUri = ExternalLinks.DocsRecommendedGraphicsDrivers(_cadEnvironment.HostCad);

        var innerContent = new FlowingText
        {
            BaseText = Localization.GeneralSettings.Rendering_OutdatedDriverWarning_Text,
            TextWrapping = TextWrapping.Wrap
        };
        var gpuVendorContent = new global::Avalonia.Controls.Documents.Run(gpuVendor);
        var gpuVersionContent = new global::Avalonia.Controls.Documents.Run(version);

        var hyperlinkButton = new Eltador.AvaloniaTheme.HyperlinkButton
        {
            Content = Localization.GeneralSettings.Rendering_OutdatedDriverWarning_Link,
            NavigateUri = new Uri(docsUri)
        };

        var inlineContent = new global::Avalonia.Controls.Documents.InlineUIContainer(hyperlinkButton);

        innerContent.Items.Add(gpuVendorContent);
        innerContent.Items.Add(gpuVersionContent);
        innerContent.Items.Add(inlineContent);

        // Installs URI navigation for the hyperlink button, passing it the shell executor.
        innerContent.InstallHyperlinkButtonUriNavigation(shellExecutor: _shellExecutor);

        RecommendationContent.Content = innerContent;
        // Visibility is set only here, and every early return above leaves it unchanged, so the
        // warning appears only after all checks pass.
        IsVisible = true;
    }
}
