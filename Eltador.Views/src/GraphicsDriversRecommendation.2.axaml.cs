/*
 * Shows a warning with a link to recommended graphics drivers when the active GPU's driver is no
 * newer than six months before the application's build time. The constructor resolves its services
 * from AvaloniaContext, builds the XAML content, then runs the check once, logging any exception
 * it throws. The check gets the active GPU from the renderer's hardware API and matches it by
 * model name against the system's video processor list to read a driver date. If that date is old
 * enough, it fills RecommendationContent with the warning text, vendor, product version and link,
 * then makes the control visible.
 */
using System.Runtime.Versioning;
using Avalonia.Controls;
using Avalonia.Platform.Storage;
using Eltador.AvaloniaTheme;
using Eltador.Cad;
using Eltador.Core;
using Eltador.FeatureFlags;
using Eltador.Localization;
using Eltador.RendererApi;
using Eltador.SystemInformation;
using Eltador.SceneModel;
using System;
using System.Linq;
using Avalonia.Controls.Primitives;
using HyperlinkButton = Eltador.AvaloniaTheme.HyperlinkButton;

namespace Eltador.Views
{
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
            // Services are resolved before InitializeComponent and the check, because both the
            // check and the catch's logging read these fields.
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
            catch (Exception ex)
            {
                // Catches every failure inside the check, for example a driver date shorter than
                // eight characters or an impossible calendar date, so a bad driver record never
                // breaks construction of the control.
                _logger.LogException(ex, "Failed to check for outdated graphics drivers.");
            }
        }

        private void CheckForOutdatedGraphicsDrivers()
        {
            if (!OperatingSystem.IsWindows())
            {
                return;
            }
            
            // The scope stays open for the rest of the method and is disposed when it returns, on
            // every path.
            using var api = _eltadorInstance.BeginApiScope();
            if (api.GetHardwareApi().GetGpuInformation(out var specifications, out var activeGpu) 
                != EltadorResult.Success)
            {
                return;
            }

            // activeGpu is an index into the specifications returned by the same call.
            var gpuInfo = specifications[activeGpu];
            // Only the first video processor whose name equals the active GPU's model exactly is
            // used; with no match there is no driver date, so no warning.
            var gpuDesc = _computerStatsInquirer.GetVideoProcessorInfo()
                .FirstOrDefault(gpuDesc => gpuDesc.VideoProcessor == gpuInfo.Model);
            if (gpuDesc is null)
            {
                return;
            }

            // The first eight characters of DriverDate are read as year, month and day. A null
            // DriverDate gives null parts, TryParse rejects them, and the method returns.
            var driverYear = gpuDesc.DriverDate?[..4];
            var driverMonth = gpuDesc.DriverDate?[4..6];
            var driverDay = gpuDesc.DriverDate?[6..8];
            if (!int.TryParse(driverYear, out var year) ||
                !int.TryParse(driverMonth, out var month) ||
                !int.TryParse(driverDay, out var day))
            {
                return;
            }

            var driverDate = new DateTime(year, month, day);
            var buildTime = _versionReader.BuildTime;
            // The cut-off is measured from the build time, not from the current time. A driver
            // dated after the cut-off counts as current; one on or before it triggers the warning.
            var date = buildTime.AddMonths(-6);

            if (driverDate > date)
            {
                return;
            }
            
            // The three known vendors are replaced by localized display names; any other vendor
            // string is shown exactly as reported.
            var vendorName = gpuInfo.Vendor;
            if (vendorName.Contains("NVidia", StringComparison.OrdinalIgnoreCase))
            {
                vendorName = GeneralSettings.Rendering_Vendor_NVidia_Name;
            }
            else if (vendorName.Contains("AMD", StringComparison.OrdinalIgnoreCase))
            {
                vendorName = GeneralSettings.Rendering_Vendor_Amd_Name;
            }
            else if (vendorName.Contains("Intel", StringComparison.OrdinalIgnoreCase))
            {
                vendorName = GeneralSettings.Rendering_Vendor_Intel_Name;
            }
            
            var currentProductVersion = _versionReader.ReadProductVersion();
            // Any host not listed maps to an empty link string.
            var linkUrl = _cadEnvironment.HostCad switch
            {
                HostCad.Revit => ExternalLinks.DocsRecommendedGraphicsDriversRevit,
                HostCad.SketchUp => ExternalLinks.DocsRecommendedGraphicsDriversSketchUp,
                HostCad.Rhino => ExternalLinks.DocsRecommendedGraphicsDriversRhino,
                HostCad.VectorWorks => ExternalLinks.DocsRecommendedGraphicsDriversVectorWorks,
                HostCad.Archicad => ExternalLinks.DocsRecommendedGraphicsDriversArchiCad,
                _ => string.Empty
            };
            
            var firstRow = new FlowingText
            {
                BaseText = GeneralSettings.Rendering_OutdatedDriverWarning_Text,
                TextWrapping = Avalonia.Media.TextWrapping.Wrap,
            };
            var name = new Avalonia.Controls.Documents.Run(vendorName);
            var version = new Avalonia.Controls.Documents.Run(currentProductVersion);
            var latestDriversLink = new Avalonia.Controls.Documents.InlineUIContainer(
                new HyperlinkButton
                {
                    Content = GeneralSettings.Rendering_OutdatedDriverWarning_Link,
                    NavigateUri = new Uri(linkUrl),
                });
            firstRow.Items.Add(name);
            firstRow.Items.Add(version);
            firstRow.Items.Add(latestDriversLink);
            firstRow.InstallHyperlinkButtonUriNavigation(null, _shellExecutor);
            RecommendationContent.Content = firstRow;
            // IsVisible is set only here, after all content is built, so no earlier return changes
            // the control's visibility.
            IsVisible = true;
        }
    }
}
