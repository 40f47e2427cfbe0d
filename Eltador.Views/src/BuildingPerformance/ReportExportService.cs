/*
 * Exports building performance results as either a PDF summary or an Excel workbook, depending on
 * the report type in the settings. The summary path builds a PDF page by page. Each page keeps a
 * running vertical cursor while it draws text, the cached logo and snapshots of the injected
 * dashboard and comfort panels, then logs a warning if the cursor ran past the page. The detailed
 * path generates the detailed report and a viewport screenshot, then fills three worksheets whose
 * labels and values are kept in parallel arrays. Both paths convert metric results to imperial
 * figures with fixed factors when the imperial unit system is chosen. Both need stored building
 * performance data for the renderer's current source, and the summary path also needs a named
 * active document.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;
using Avalonia.Platform;
using Eltador.AvaloniaTheme;
using Eltador.BuildingPerformance;
using Eltador.Cad.Documents;
using Eltador.EltadorSettings.Localization;
using Eltador.Export.Pdf;
using Eltador.Export.Xlsx;
using Eltador.Localization;
using Eltador.Progress;
using Eltador.Renderer;
using Eltador.SiteContext.Geocoding;
using Eltador.Versioning.Adapter;
using Eltador.ViewModels.BuildingPerformance;
using Eltador.ViewModels.Renderer;
using SkiaSharp;
using TextAlignment = Eltador.Export.Pdf.TextAlignment;

namespace Eltador.Views.BuildingPerformance;

public partial class ReportExportService : IReportExportService
{
    /// <summary>
    /// Set once by the constructor and only read afterwards by the two export paths.
    /// </summary>
    private readonly IReportExportSnapshotProvider _snapshotProvider;
    private readonly IPdfDocumentFactory _pdfDocumentFactory;
    private readonly IXlsxExporter _xlsxExporter;
    private readonly ILanguagesProvider _languagesProvider;
    private readonly ICadDocuments _cadDocuments;
    private readonly IVersionReader _versionReader;
    private readonly IThumbnailCreator _thumbnailCreator;
    /// <summary>
    /// Queried in both export paths with the renderer observer's current source to get the stored
    /// building data; a missing entry aborts the export with InvalidOperationException.
    /// </summary>
    private readonly IBuildingPerformanceStorage _buildingPerformanceStorage;
    private readonly IRendererActiveDocumentObserver _rendererActiveDocumentObserver;
    private readonly IBuildingPerformanceReportGenerator _buildingPerformanceReportGenerator;
    private readonly ILogger _logger;

    /// <summary>
    /// Stores the views to be snapshotted and the export collaborators. The two comfort panels are
    /// separate instances, fixed here to yearly and monthly granularity, so the annual and monthly
    /// PDF pages each snapshot their own panel.
    /// </summary>
    public ReportExportService(DashboardView dashboardView,
                               RoomComfortReportPanel yearlyRoomComfortReportPanel,
                               RoomComfortReportPanel monthlyRoomComfortReportPanel,
                               IReportExportSnapshotProvider snapshotProvider,
                               IPdfDocumentFactory pdfDocumentFactory,
                               IXlsxExporter xlsxExporter,
                               ILanguagesProvider languagesProvider,
                               ICadDocuments cadDocuments,
                               IVersionReader versionReader,
                               IThumbnailCreator thumbnailCreator,
                               IBuildingPerformanceStorage buildingPerformanceStorage,
                               IRendererActiveDocumentObserver rendererActiveDocumentObserver,
                               IBuildingPerformanceReportGenerator buildingPerformanceReportGenerator,
                               ILogger logger)
    {
        _dashboardView = dashboardView;

        _yearlyRoomComfortReportPanel = yearlyRoomComfortReportPanel;
        _yearlyRoomComfortReportPanel.Granularity = ReportGranularity.Yearly;

        _monthlyRoomComfortReportPanel = monthlyRoomComfortReportPanel;
        _monthlyRoomComfortReportPanel.Granularity = ReportGranularity.Monthly;

        _snapshotProvider = snapshotProvider;
        _pdfDocumentFactory = pdfDocumentFactory;
        _xlsxExporter = xlsxExporter;
        _cadDocuments = cadDocuments;
        _versionReader = versionReader;
        _languagesProvider = languagesProvider;
        _thumbnailCreator = thumbnailCreator;
        _buildingPerformanceStorage = buildingPerformanceStorage;
        _rendererActiveDocumentObserver = rendererActiveDocumentObserver;
        _buildingPerformanceReportGenerator = buildingPerformanceReportGenerator;

        _logger = logger;
    }

    /// <inheritdoc />
    public async Task ExportAsync(ReportExportSettings reportExportSettings,
                                  RoomDetectionHandler roomDetectionHandler,
                                  IProgressInfo progressInfo,
                                  CancellationToken cancellationToken)
    {
        try
        {
            // Summary writes a PDF and Detailed writes an Excel workbook; any other enum value
            // throws ArgumentOutOfRangeException, which the catch below also logs.
            switch (reportExportSettings.ReportType)
            {
                case ReportType.Summary:
                    await ExportSummaryReportAsync(reportExportSettings, roomDetectionHandler, progressInfo, cancellationToken);
                    break;

                case ReportType.Detailed:
                    await ExportDetailedReportAsync(reportExportSettings, roomDetectionHandler, progressInfo, cancellationToken);
                    break;

                default:
                    throw new ArgumentOutOfRangeException(nameof(reportExportSettings.ReportType), reportExportSettings.ReportType, "Invalid report type specified.");
            }
        }
        catch (Exception exc)
        {
            // Every exception, including cancellation, is logged as an error and then rethrown
            // with a bare throw, so the caller still sees the original exception and stack trace.
            _logger.LogException(exc, "An error occurred while exporting the report.", LogLevel.Error);
            throw;
        }
    }

    /// <summary>
    /// Maps a building type to its localized display name. Null yields an empty string, and an enum
    /// value with no case here falls back to its name as text.
    /// </summary>
    private static string ToLocalizedString(BuildingType? buildingType) => buildingType switch
    {
        null => string.Empty,
        BuildingType.SingleFamily => Localization.BuildingPerformance.Settings_BuildingType_SingleFamily,
        BuildingType.MultiFamily => Localization.BuildingPerformance.Settings_BuildingType_MultiFamily,
        BuildingType.Office => Localization.BuildingPerformance.Settings_BuildingType_Office,
        BuildingType.SchoolOrUniversity => Localization.BuildingPerformance.Settings_BuildingType_SchoolOrUniversity,
        BuildingType.Hospital => Localization.BuildingPerformance.Settings_BuildingType_Hospital,
        BuildingType.Dining => Localization.BuildingPerformance.Settings_BuildingType_Dining,
        BuildingType.HotelOrMotel => Localization.BuildingPerformance.Settings_BuildingType_HotelOrMotel,
        BuildingType.ManufacturingFacility => Localization.BuildingPerformance.Settings_BuildingType_ManufacturingFacility,
        BuildingType.Retail => Localization.BuildingPerformance.Settings_BuildingType_Retail,
        BuildingType.SportsArena => Localization.BuildingPerformance.Settings_BuildingType_SportsArena,
        BuildingType.Warehouse => Localization.BuildingPerformance.Settings_BuildingType_Warehouse,
        BuildingType.Transportation => Localization.BuildingPerformance.Settings_BuildingType_Transportation,

        _ => buildingType.Value.ToString()
    };

    /// <summary>
    /// Same pattern for climate zones: null gives an empty string and unmapped values fall back to
    /// the enum name.
    /// </summary>
    private static string ToLocalizedString(ClimateZone? climateZone) => climateZone switch
    {
        null => string.Empty,
        ClimateZone.ExtremelyHot => Localization.BuildingPerformance.ReportExport_ClimateZone_ExtremelyHot,
        ClimateZone.VeryHot => Localization.BuildingPerformance.ReportExport_ClimateZone_VeryHot,
        ClimateZone.Hot => Localization.BuildingPerformance.ReportExport_ClimateZone_Hot,
        ClimateZone.Warm => Localization.BuildingPerformance.ReportExport_ClimateZone_Warm,
        ClimateZone.Mixed => Localization.BuildingPerformance.ReportExport_ClimateZone_Mixed,
        ClimateZone.Cool => Localization.BuildingPerformance.ReportExport_ClimateZone_Cool,
        ClimateZone.Cold => Localization.BuildingPerformance.ReportExport_ClimateZone_Cold,
        ClimateZone.VeryCold => Localization.BuildingPerformance.ReportExport_ClimateZone_VeryCold,
        ClimateZone.Arctic => Localization.BuildingPerformance.ReportExport_ClimateZone_Arctic,

        _ => climateZone.Value.ToString()
    };

    /// <summary>
    /// Builds the detailed Excel report. The stored data is checked first, so a missing entry fails
    /// before the report generation starts, and generation progress goes to the caller's progress
    /// display as whole percents.
    /// </summary>
    private async Task ExportDetailedReportAsync(
        ReportExportSettings reportExportSettings,
        RoomDetectionHandler roomDetectionhandler,
        IProgressInfo progressInfo,
        CancellationToken cancellationToken)
    {
        if (!_buildingPerformanceStorage.BuildingPerformanceData.TryGetStoredData(_rendererActiveDocumentObserver.Source, out var buildingPerformanceData))
        {
            throw new InvalidOperationException("Cannot export report: No building performance data found for the active document.");
        }

        var detailedReport = await _buildingPerformanceReportGenerator.ReportDetailedAsync(new ProgressForwarder(progressInfo), cancellationToken);

        // WaitAsync stops waiting and throws OperationCanceledException when the token is
        // cancelled, although the screenshot task itself keeps running.
        var viewportScreenshot = await _thumbnailCreator.CreateViewportScreenshotAsync().WaitAsync(cancellationToken);

        // Only the address is taken from the stored data. The space sheet gets thermal comfort
        // percentages only when room detection reports a valid thermal comfort result.
        var workbook = CreateDetailedReport(
            detailedReport,
            buildingPerformanceData.Location.Address,
            reportExportSettings.UnitSystem,
            viewportScreenshot,
            roomDetectionhandler.HasValidThermalComfort);

        // Reached only after all three sheets are built, so an exception while building them means
        // the exporter is never called.
        await _xlsxExporter.ExportAsync(workbook, reportExportSettings.FilePath, cancellationToken);
    }

    /// <summary>
    /// Assembles the workbook metadata and adds the worksheets in tab order: overview, building
    /// data, space data.
    /// </summary>
    private XlsxWorkbook CreateDetailedReport(
        DetailedReport detailedReport,
        GeocodingAddress geocodingAddress,
        UnitSystem unitSystem,
        byte[] viewportScreenshot,
        bool hasValidThermalComfort)
    {
        // With no active document the null name concatenates as an empty string, so the title
        // starts with a space instead of failing.
        var title = _cadDocuments.ActiveDocument?.Name + " " + Localization.BuildingPerformance.ReportExport_Xlsx_Title;
        var subject = "Eltador Impact " + Localization.BuildingPerformance.ReportExport_Xlsx_Title;
        var author = $"Eltador {_versionReader.ProductVersion}";

        var overviewWorksheet = CreateOverviewWorksheet(detailedReport, geocodingAddress, unitSystem, viewportScreenshot);
        var buildingDataWorksheet = CreateBuildingDataWorksheet(detailedReport, unitSystem);
        var spaceDataWorksheet = CreateSpaceDataWorksheet(detailedReport, unitSystem, hasValidThermalComfort);

        return new XlsxWorkbook().WithTitle(title)
                                 .WithSubject(subject)
                                 .WithAuthor(author)
                                 .WithWorksheet(overviewWorksheet)
                                 .WithWorksheet(buildingDataWorksheet)
                                 .WithWorksheet(spaceDataWorksheet);
    }

    /// <summary>
    /// Builds the overview sheet. Row 1 is a header band that holds the document name and the
    /// screenshot, and each entry of the rows array becomes one label and value row from row 2
    /// onward.
    /// </summary>
    private XlsxWorksheet CreateOverviewWorksheet(
        DetailedReport detailedReport,
        GeocodingAddress geocodingAddress,
        UnitSystem unitSystem,
        byte[] viewportScreenshot)
    {
        var title = _cadDocuments.ActiveDocument?.Name;

        // Calculate the display size for the viewport screenshot picture while maintaining the picture aspect ratio.
        var imageInfo = SKBitmap.DecodeBounds(viewportScreenshot);
        // DecodeBounds reads only the image dimensions. Taking the smaller ratio keeps the whole
        // image inside the area: a 1600×900 image in a 400×300 area gives min(0.25, 0.333) = 0.25,
        // so it becomes 400×225.
        var scaleFactor = Math.Min(DetailedReportPictureMaxWidth / (float)imageInfo.Width, DetailedReportPictureMaxHeight / (float)imageInfo.Height);
        // The casts truncate, so the scaled size never rounds up past the area.
        var pictureWidth = (int)(imageInfo.Width * scaleFactor);
        var pictureHeight = (int)(imageInfo.Height * scaleFactor);

        // Calculate the position to center the picture in the picture area
        var pictureX = (DetailedReportPictureMaxWidth - pictureWidth) / 2;
        // Integer division: in the example, (300 − 225) / 2 = 37 from the top and (400 − 400) / 2
        // = 0 from the left.
        var pictureY = (DetailedReportPictureMaxHeight - pictureHeight) / 2;

        // Anchored at the second header cell and shifted by the centring offsets inside the
        // picture area.
        var viewportScreenshotPicture = new XlsxPicture(ScreenshotPictureName)
                                        .WithData(viewportScreenshot)
                                        .WithCell(1, 2)
                                        .WithOffset(pictureX, pictureY)
                                        .WithSize(pictureWidth, pictureHeight);

        // The header is bold, centred, wrapped and outlined in the primary border colour on the
        // header background.
        var headerStyle = new XlsxStyle()
                          .WithFontSize(DetailedReportHeaderFontSize)
                          .WithFontWeight(XlsxFontWeight.Bold)
                          .WithFontColor(DetailedReportTextColor)
                          .WithHorizontalAlignment(XlsxHorizontalAlignment.Center)
                          .WithVerticalAlignment(XlsxVerticalAlignment.Center)
                          .WithWrapText()
                          .WithOutlineColor(DetailedReportPrimaryBorderColor)
                          .WithOutlineStyle(XlsxBorderStyle.Thin)
                          .WithBackgroundColor(DetailedReportHeaderBackgroundColor);

        var labelStyle = new XlsxStyle()
                         .WithFontSize(DetailedReportValueFontSize)
                         .WithFontColor(DetailedReportTextColor)
                         .WithHorizontalAlignment(XlsxHorizontalAlignment.Left)
                         .WithWrapText();

        // Default value style. The "0" number format displays whole numbers, so 123.6 shows as 124
        // while the cell keeps the full value.
        var valueStyle = new XlsxStyle()
                         .WithFontSize(DetailedReportValueFontSize)
                         .WithFontColor(DetailedReportTextColor)
                         .WithFontWeight(XlsxFontWeight.Bold)
                         .WithHorizontalAlignment(XlsxHorizontalAlignment.Right)
                         .WithNumberFormat("0")
                         .WithWrapText();

        // Used only by the three U-value rows, which show two decimals.
        var decimalValueStyle = new XlsxStyle()
                                .WithFontSize(DetailedReportValueFontSize)
                                .WithFontColor(DetailedReportTextColor)
                                .WithFontWeight(XlsxFontWeight.Bold)
                                .WithHorizontalAlignment(XlsxHorizontalAlignment.Right)
                                .WithNumberFormat("0.00")
                                .WithWrapText();

        // Unit labels are chosen once here and formatted into the row labels, so each label names
        // the unit its converted value is in.
        var isMetric = unitSystem == UnitSystem.Metric;
        var areaUnit = isMetric ? AreaUnitMetric : AreaUnitImperial;
        var volumeUnit = isMetric ? VolumeUnitMetric : VolumeUnitImperial;
        var uValueUnit = isMetric ? UValueUnitMetric : UValueUnitImperial;

        var overview = detailedReport.Overview;
        var modelAssumptions = detailedReport.Model.Assumptions;
        // Uses the most specific place name available, falling back from city to town to village
        // to country. If all four are null, the value written is null.
        var location = geocodingAddress.City ?? geocodingAddress.Town ?? geocodingAddress.Village ?? geocodingAddress.Country;

        // Each entry becomes one sheet row, in this order. Imperial values are converted with
        // fixed factors: a 100 m² floor area becomes 100 × 10.7639 = 1076.39 ft². The date is
        // shown in local time, formatted for the active language. The standards are joined with
        // commas. Entries without explicit styles use the label and value defaults.
        var rows = new CellObject[]
        {
            new(Localization.BuildingPerformance.ReportExport_Xlsx_Date, overview.TimestampUtc.ToLocalTime().ToString(_languagesProvider.ActiveLanguage)),
            new(Localization.BuildingPerformance.ReportExport_Xlsx_Location, location),
            new(Localization.BuildingPerformance.ReportExport_Xlsx_BuildingType, ToLocalizedString(overview.BuildingType)),
            new(Localization.BuildingPerformance.ReportExport_Xlsx_BuildYear, overview.YearOfConstruction),
            new(Localization.BuildingPerformance.ReportExport_Xlsx_LastRennovationYear, overview.YearOfLastRenovation),
            new(string.Format(Localization.BuildingPerformance.ReportExport_Xlsx_BuildingFloorArea, areaUnit), isMetric ? overview.FloorArea : overview.FloorArea * 10.7639),
            new(string.Format(Localization.BuildingPerformance.ReportExport_Xlsx_BuildingVolume, volumeUnit), isMetric ? overview.Volume : overview.Volume * 35.3147),
            new(Localization.BuildingPerformance.ReportExport_Xlsx_BuildingNumber, overview.BuildingCount),
            new(Localization.BuildingPerformance.ReportExport_Xlsx_TotalSpaceNumber, overview.RoomCount),
            new(string.Format(Localization.BuildingPerformance.ReportExport_Xlsx_ExternalGlazingArea, areaUnit), isMetric ? overview.ExternalGlazingArea : overview.ExternalGlazingArea * 10.7639),
            new(string.Format(Localization.BuildingPerformance.ReportExport_Xlsx_ExternalWallArea, areaUnit), isMetric ? overview.ExternalWallArea : overview.ExternalWallArea * 10.7639),
            new(Localization.BuildingPerformance.ReportExport_Xlsx_ClimateZone, ToLocalizedString(modelAssumptions.ClimateZone)),
            new(Localization.BuildingPerformance.ReportExport_Xlsx_BasedOn, string.Join(", ", modelAssumptions.BuildingPerformanceStandards)),
            new(string.Format(Localization.BuildingPerformance.ReportExport_Xlsx_GlazingUValue, uValueUnit), isMetric ? modelAssumptions.GlazingUValue : modelAssumptions.GlazingUValue * 0.1762, valueStyle: decimalValueStyle),
            new(string.Format(Localization.BuildingPerformance.ReportExport_Xlsx_ExternalWallsUValue, uValueUnit), isMetric ? modelAssumptions.ExternalWallsUValue : modelAssumptions.ExternalWallsUValue * 0.1762, valueStyle: decimalValueStyle),
            new(string.Format(Localization.BuildingPerformance.ReportExport_Xlsx_RoofingUValue, uValueUnit), isMetric ? modelAssumptions.RoofingUValue : modelAssumptions.RoofingUValue * 0.1762, valueStyle: decimalValueStyle)
        };

        // The second header cell carries no value, only the header style, and is the anchor of the
        // screenshot picture. Row 1's height comes from the header-height constant.
        var worksheet = new XlsxWorksheet(Localization.BuildingPerformance.ReportExport_Xlsx_Overview)
                       .WithColumn(1, width: DetailedReportOverviewColumnWidth)
                       .WithColumn(2, width: DetailedReportOverviewColumnWidth)
                       .WithRow(1, height: DetailedReportOverviewHeaderHeight)
                       .WithCell(1, 1, title, headerStyle)
                       .WithCell(1, 2, null, headerStyle)
                       .WithPicture(viewportScreenshotPicture);

        // Array entry i goes to sheet row i + 2 because row 1 is the header. A per-row style
        // replaces the default only when it is set.
        for (var rowIndex = 0; rowIndex < rows.Length; rowIndex++)
        {
            var row = rows[rowIndex];
            var relativeRowIndex = rowIndex + 2;

            worksheet.WithCell(relativeRowIndex, 1, row.Label, row.LabelStyle ?? labelStyle)
                     .WithCell(relativeRowIndex, 2, row.Value, row.ValueStyle ?? valueStyle);
        }

        return worksheet;
    }

    /// <summary>
    /// Builds the building data sheet as a grid. Metric labels run down column 1 and months run
    /// across columns 2 to 13, with cell (1,1) left as an empty, styled corner.
    /// </summary>
    private XlsxWorksheet CreateBuildingDataWorksheet(DetailedReport detailedReport, UnitSystem unitSystem)
    {
        var headerStyle = new XlsxStyle()
                          .WithFontSize(DetailedReportValueFontSize)
                          .WithFontWeight(XlsxFontWeight.Bold)
                          .WithFontColor(DetailedReportTextColor)
                          .WithHorizontalAlignment(XlsxHorizontalAlignment.Center)
                          .WithVerticalAlignment(XlsxVerticalAlignment.Center)
                          .WithWrapText()
                          .WithOutlineColor(DetailedReportSecondaryBorderColor)
                          .WithOutlineStyle(XlsxBorderStyle.Thin)
                          .WithBackgroundColor(DetailedReportHeaderBackgroundColor);

        // Labels take the header look, bold on the header background with the secondary border, so
        // column 1 reads as a second header.
        var labelStyle = new XlsxStyle()
                         .WithFontSize(DetailedReportValueFontSize)
                         .WithFontColor(DetailedReportTextColor)
                         .WithFontWeight(XlsxFontWeight.Bold)
                         .WithHorizontalAlignment(XlsxHorizontalAlignment.Left)
                         .WithWrapText()
                         .WithOutlineColor(DetailedReportSecondaryBorderColor)
                         .WithOutlineStyle(XlsxBorderStyle.Thin)
                         .WithBackgroundColor(DetailedReportHeaderBackgroundColor);

        var valueStyle = new XlsxStyle()
                         .WithFontSize(DetailedReportValueFontSize)
                         .WithFontColor(DetailedReportTextColor)
                         .WithNumberFormat("0.00")
                         .WithWrapText();

        var isMetric = unitSystem == UnitSystem.Metric;
        var energyUnit = isMetric ? EnergyUnitMetric : EnergyUnitImperial;
        var peakEnergyUnit = isMetric ? PeakEnergyUnitMetric : PeakEnergyUnitImperial;
        var energyIntensityUnit = isMetric ? EnergyIntensityUnitMetric : EnergyIntensityUnitImperial;
        var carbonUnit = isMetric ? CarbonEmissionUnitMetric : CarbonEmissionUnitImperial;

        // The label order must match the order of the per-month values array below, because both
        // are written by index to rows 2 to 11.
        var cellLabels = new[]
        {
            string.Format(Localization.BuildingPerformance.ReportExport_Xlsx_MonthlyEnergyUseIntensity, energyIntensityUnit),
            string.Format(Localization.BuildingPerformance.ReportExport_Xlsx_TotalMonthlyEnergy, energyUnit),
            string.Format(Localization.BuildingPerformance.ReportExport_Xlsx_PeakHeatingEnergy, peakEnergyUnit),
            string.Format(Localization.BuildingPerformance.ReportExport_Xlsx_PeakCoolingEnergy, peakEnergyUnit),
            string.Format(Localization.BuildingPerformance.ReportExport_Xlsx_HeatingEnergy, energyUnit),
            string.Format(Localization.BuildingPerformance.ReportExport_Xlsx_CoolingEnergy, energyUnit),
            string.Format(Localization.BuildingPerformance.ReportExport_Xlsx_DomesticHotWaterEnergy, energyUnit),
            string.Format(Localization.BuildingPerformance.ReportExport_Xlsx_LightingEnergy, energyUnit),
            string.Format(Localization.BuildingPerformance.ReportExport_Xlsx_EquipmentEnergy, energyUnit),
            string.Format(Localization.BuildingPerformance.ReportExport_Xlsx_OperationalCarbonEmissions, carbonUnit),
        };

        // Month names come from the active language's culture, so the column headers follow the UI
        // language.
        var dateTimeFormat = _languagesProvider.ActiveLanguage.DateTimeFormat;

        var worksheet = new XlsxWorksheet(Localization.BuildingPerformance.ReportExport_Xlsx_BuildingData)
                       .WithColumn(1, width: DetailedReportBuildingDataLabelColumnWidth)
                       .WithCell(1, 1, null, headerStyle);

        for (var rowIndex = 0; rowIndex < cellLabels.Length; rowIndex++)
        {
            var cellLabel = cellLabels[rowIndex];
            var relativeRowIndex = rowIndex + 2;

            worksheet.WithCell(relativeRowIndex, 1, cellLabel, labelStyle);
        }

        // Always 12 months. The monthly data must hold at least 12 entries, indexed 0 to 11, and
        // index 0 maps to the name of month 1 and to column 2.
        for (var monthIndex = 0; monthIndex < 12; monthIndex++)
        {
            var month = dateTimeFormat.GetMonthName(monthIndex + 1);
            var monthlyAnalysis = detailedReport.Model.Monthly[monthIndex];
            var relativeMonthIndex = monthIndex + 2;

            worksheet.WithColumn(relativeMonthIndex, width: DetailedReportBuildingDataMonthColumnWidth)
                     .WithCell(1, relativeMonthIndex, month, headerStyle);

            // Ten values matching the ten labels. For imperial output, energy values are
            // multiplied by 3412.1416, so 2.5 becomes 8530.354. Intensity is multiplied by 317.107
            // and carbon by 0.2048. All ten values use the two-decimal style.
            object[] cellValues =
            [
                isMetric ? monthlyAnalysis.EnergyUseIntensity.Value : monthlyAnalysis.EnergyUseIntensity.Value * 317.107,
                isMetric ? monthlyAnalysis.TotalEnergy : monthlyAnalysis.TotalEnergy * 3412.1416,
                isMetric ? monthlyAnalysis.HeatingEnergyPeak : monthlyAnalysis.HeatingEnergyPeak * 3412.1416,
                isMetric ? monthlyAnalysis.CoolingEnergyPeak : monthlyAnalysis.CoolingEnergyPeak * 3412.1416,
                isMetric ? monthlyAnalysis.HeatingEnergy : monthlyAnalysis.HeatingEnergy * 3412.1416,
                isMetric ? monthlyAnalysis.CoolingEnergy : monthlyAnalysis.CoolingEnergy * 3412.1416,
                isMetric ? monthlyAnalysis.DomesticHotWaterEnergy : monthlyAnalysis.DomesticHotWaterEnergy * 3412.1416,
                isMetric ? monthlyAnalysis.LightingEnergy : monthlyAnalysis.LightingEnergy * 3412.1416,
                isMetric ? monthlyAnalysis.EquipmentEnergy : monthlyAnalysis.EquipmentEnergy * 3412.1416,
                isMetric ? monthlyAnalysis.CarbonEmission : monthlyAnalysis.CarbonEmission * 0.2048
            ];

            // Value i goes to row i + 2 in this month's column, beside label i.
            for (var rowIndex = 0; rowIndex < cellValues.Length; rowIndex++)
            {
                var cellValue = cellValues[rowIndex];
                var relativeRowIndex = rowIndex + 2;

                worksheet.WithCell(relativeRowIndex, relativeMonthIndex, cellValue, valueStyle);
            }
        }

        return worksheet;
    }

    /// <summary>
    /// Builds the space data sheet: one header row of 34 column labels, then one row per room and
    /// month. Each row repeats the room's identity and assumptions beside that month's results.
    /// </summary>
    private XlsxWorksheet CreateSpaceDataWorksheet(DetailedReport detailedReport, UnitSystem unitSystem, bool hasValidThermalComfort)
    {
        var headerStyle = new XlsxStyle()
                          .WithFontSize(DetailedReportValueFontSize)
                          .WithFontWeight(XlsxFontWeight.Bold)
                          .WithFontColor(DetailedReportTextColor)
                          .WithHorizontalAlignment(XlsxHorizontalAlignment.Center)
                          .WithVerticalAlignment(XlsxVerticalAlignment.Center)
                          .WithWrapText()
                          .WithOutlineColor(DetailedReportSecondaryBorderColor)
                          .WithOutlineStyle(XlsxBorderStyle.Thin)
                          .WithBackgroundColor(DetailedReportHeaderBackgroundColor);

        // Default style for every data cell, with two decimals; only the floor level overrides it.
        var labelStyle = new XlsxStyle()
                         .WithFontSize(DetailedReportValueFontSize)
                         .WithFontColor(DetailedReportTextColor)
                         .WithNumberFormat("0.00")
                         .WithWrapText();

        // Applied only to the floor level, which is shown without decimals.
        var wholeValueStyle = new XlsxStyle()
                              .WithFontSize(DetailedReportValueFontSize)
                              .WithFontColor(DetailedReportTextColor)
                              .WithNumberFormat("0")
                              .WithWrapText();

        var isMetric = unitSystem == UnitSystem.Metric;
        var areaUnit = isMetric ? AreaUnitMetric : AreaUnitImperial;
        var energyUnit = isMetric ? EnergyUnitMetric : EnergyUnitImperial;
        var peakEnergyUnit = isMetric ? PeakEnergyUnitMetric : PeakEnergyUnitImperial;
        var energyIntensityUnit = isMetric ? EnergyIntensityUnitMetric : EnergyIntensityUnitImperial;
        var energyGainUnit = isMetric ? EnergyGainUnitMetric : EnergyGainUnitImperial;
        var temperatureUnit = isMetric ? TemperatureUnitMetric : TemperatureUnitImperial;
        var debitUnit = isMetric ? DebitUnitMetric : DebitUnitImperial;
        var peopleDensityUnit = isMetric ? PeopleDensityUnitMetric : PeopleDensityUnitImperial;
        var peopleEnergyGainUnit = isMetric ? PeopleEnergyGainUnitMetric : PeopleEnergyGainUnitImperial;

        // 34 column headers. The values array built for each row below has the same count and
        // order, so column i holds the value for label i.
        var cellLabels = new object[]
        {
            Localization.BuildingPerformance.ReportExport_Xlsx_RoomId,
            Localization.BuildingPerformance.ReportExport_Xlsx_Building,
            Localization.BuildingPerformance.ReportExport_Xlsx_Level,
            Localization.BuildingPerformance.ReportExport_Xlsx_RoomType,
            string.Format(Localization.BuildingPerformance.ReportExport_Xlsx_RoomArea, areaUnit),
            Localization.BuildingPerformance.ReportExport_Xlsx_Month,
            string.Format(Localization.BuildingPerformance.ReportExport_Xlsx_PeakHeatingEnergy, peakEnergyUnit),
            string.Format(Localization.BuildingPerformance.ReportExport_Xlsx_PeakCoolingEnergy, peakEnergyUnit),
            string.Format(Localization.BuildingPerformance.ReportExport_Xlsx_MonthlyHeatingEnergy, energyUnit),
            string.Format(Localization.BuildingPerformance.ReportExport_Xlsx_MonthlyCoolingEnergy, energyUnit),
            string.Format(Localization.BuildingPerformance.ReportExport_Xlsx_SolarGains, energyIntensityUnit),
            string.Format(Localization.BuildingPerformance.ReportExport_Xlsx_InternalGains, energyIntensityUnit),
            Localization.BuildingPerformance.ReportExport_Xlsx_ComfortablePercentage,
            Localization.BuildingPerformance.ReportExport_Xlsx_TooHotPercentage,
            Localization.BuildingPerformance.ReportExport_Xlsx_TooColdPercentage,
            Localization.BuildingPerformance.ReportExport_Xlsx_HeatingOperationProfile,
            string.Format(Localization.BuildingPerformance.ReportExport_Xlsx_HeatingSetpoint, temperatureUnit),
            Localization.BuildingPerformance.ReportExport_Xlsx_HeatingPlantRadiantFraction,
            Localization.BuildingPerformance.ReportExport_Xlsx_CoolingOperationProfile,
            string.Format(Localization.BuildingPerformance.ReportExport_Xlsx_CoolingSetpoint, temperatureUnit),
            Localization.BuildingPerformance.ReportExport_Xlsx_CoolingPlantRadiantFraction,
            string.Format(Localization.BuildingPerformance.ReportExport_Xlsx_HotWaterConsumption, debitUnit),
            Localization.BuildingPerformance.ReportExport_Xlsx_HotWaterConsumptionPattern,
            string.Format(Localization.BuildingPerformance.ReportExport_Xlsx_LightingSensibleGain, energyGainUnit),
            Localization.BuildingPerformance.ReportExport_Xlsx_LightingVariationProfile,
            string.Format(Localization.BuildingPerformance.ReportExport_Xlsx_OccupancyDensity, peopleDensityUnit),
            string.Format(Localization.BuildingPerformance.ReportExport_Xlsx_OccupancySensibleGain, peopleEnergyGainUnit),
            string.Format(Localization.BuildingPerformance.ReportExport_Xlsx_OccupancyLatentGain, peopleEnergyGainUnit),
            Localization.BuildingPerformance.ReportExport_Xlsx_OccupancyPattern,
            string.Format(Localization.BuildingPerformance.ReportExport_Xlsx_EquipmentSensibleGain, energyGainUnit),
            string.Format(Localization.BuildingPerformance.ReportExport_Xlsx_EquipmentLatentGain, energyGainUnit),
            Localization.BuildingPerformance.ReportExport_Xlsx_EquipmentVariationProfile,
            Localization.BuildingPerformance.ReportExport_Xlsx_InfiltrationMaxFlow,
            Localization.BuildingPerformance.ReportExport_Xlsx_InfiltrationVariationProfile
        };

        var dateTimeFormat = _languagesProvider.ActiveLanguage.DateTimeFormat;

        var worksheet = new XlsxWorksheet(Localization.BuildingPerformance.ReportExport_Xlsx_RoomData)
                       .WithRow(1, height: DetailedReportSpaceDataHeaderHeight);

        // Writes header row 1, columns 1 to 34, sizing each column to its label: a 30-character
        // label gets width 31 unless the minimum width constant is larger.
        for (var columnIndex = 0; columnIndex < cellLabels.Length; columnIndex++)
        {
            // Every entry is a string, so ToString returns the label itself.
            var cellLabel = cellLabels[columnIndex].ToString()
                         // ReSharper disable once NullableWarningSuppressionIsUsed
                         !;

            // Setting the width of the column to the string length of the cell label plus one to improve column size
            var width = Math.Max(cellLabel.Length + 1, DetailedReportSpaceDataColumnWidth);
            var relativeColumnIndex = columnIndex + 1;

            worksheet.WithColumn(relativeColumnIndex, width: width)
                     .WithCell(1, relativeColumnIndex, cellLabel, headerStyle);
        }

        // Rows are grouped by room in report order, and within each room by month.
        for (var roomIndex = 0; roomIndex < detailedReport.Rooms.Length; roomIndex++)
        {
            var room = detailedReport.Rooms[roomIndex];
            var roomAssumptions = room.Assumptions;

            for (var monthIndex = 0; monthIndex < room.Monthly.Length; monthIndex++)
            {
                var roomMonthly = room.Monthly[monthIndex];
                // When thermal comfort is not valid, the three comfort columns receive null
                // instead of percentages.
                var roomComfort = hasValidThermalComfort ? roomMonthly.Comfort : null;

                // Comfort fractions are scaled by 100, so 0.75 becomes 75. Setpoints convert from
                // Celsius with × 1.8 + 32, so 20 becomes 68. The other imperial columns use the
                // fixed factors shown. The floor level is wrapped in a CellObject only to carry
                // the whole-number style, and its label is unused.
                var cellValues = new object[]
                {
                    room.RoomId,
                    room.BuildingId,
                    new CellObject(label: null, value: room.FloorLevel, valueStyle: wholeValueStyle),
                    ToLocalizedString(room.RoomType),
                    isMetric ? room.FloorArea : room.FloorArea * 10.7639,
                    dateTimeFormat.GetMonthName(monthIndex + 1),
                    isMetric ? roomMonthly.HeatingEnergyPeak : roomMonthly.HeatingEnergyPeak * 3412.1416,
                    isMetric ? roomMonthly.CoolingEnergyPeak : roomMonthly.CoolingEnergyPeak * 3412.1416,
                    isMetric ? roomMonthly.HeatingEnergy : roomMonthly.HeatingEnergy * 3412.1416,
                    isMetric ? roomMonthly.CoolingEnergy : roomMonthly.CoolingEnergy * 3412.1416,
                    isMetric ? roomMonthly.SolarGains : roomMonthly.SolarGains * 317.107,
                    isMetric ? roomMonthly.InternalGains : roomMonthly.InternalGains * 317.107,
                    roomComfort != null ? roomComfort.Value.Comfortable * 100 : null,
                    roomComfort != null ? roomComfort.Value.TooHot * 100 : null,
                    roomComfort != null ? roomComfort.Value.TooCold * 100 : null,
                    roomAssumptions.HeatingOperationProfile,
                    isMetric ? roomAssumptions.HeatingSetpoint : roomAssumptions.HeatingSetpoint * 1.8 + 32,
                    roomAssumptions.HeatingPlantRadiantFraction,
                    roomAssumptions.CoolingOperationProfile,
                    isMetric ? roomAssumptions.CoolingSetpoint : roomAssumptions.CoolingSetpoint * 1.8 + 32,
                    roomAssumptions.CoolingPlantRadiantFraction,
                    isMetric ? roomAssumptions.DomesticHotWaterConsumption : roomAssumptions.DomesticHotWaterConsumption * 0.264172,
                    roomAssumptions.DomesticHotWaterConsumptionPattern,
                    isMetric ? roomAssumptions.LightingSensibleGain : roomAssumptions.LightingSensibleGain * 0.3171,
                    roomAssumptions.LightingVariationProfile,
                    isMetric ? roomAssumptions.OccupancyDensity : roomAssumptions.OccupancyDensity * 10.7639,
                    isMetric ? roomAssumptions.OccupancySensibleGain : roomAssumptions.OccupancySensibleGain * 3.4121,
                    isMetric ? roomAssumptions.OccupancyLatentGain : roomAssumptions.OccupancyLatentGain * 3.4121,
                    roomAssumptions.OccupancyVariationProfile,
                    isMetric ? roomAssumptions.EquipmentSensibleGain : roomAssumptions.EquipmentSensibleGain * 0.3171,
                    isMetric ? roomAssumptions.EquipmentLatentGain : roomAssumptions.EquipmentLatentGain * 0.3171,
                    roomAssumptions.EquipmentVariationProfile,
                    isMetric ? roomAssumptions.InfiltrationMaxFlow : roomAssumptions.InfiltrationMaxFlow * 0.1969,
                    roomAssumptions.InfiltrationVariationProfile
                };

                // Row 1 is the header, so with 12 monthly entries, zero-based room 1 and month 3
                // land on row 1 × 12 + 3 + 2 = 17.
                var relativeRowIndex = roomIndex * room.Monthly.Length + monthIndex + 2;
                worksheet.WithRow(relativeRowIndex, height: DetailedReportSpaceDataRowHeight);

                for (var columnIndex = 0; columnIndex < cellValues.Length; columnIndex++)
                {
                    var cellValue = cellValues[columnIndex];
                    // Plain values use the default style. A CellObject is unwrapped so that its
                    // value is written with its own value style.
                    var valueStyle = labelStyle;

                    if (cellValue is CellObject cellObject)
                    {
                        cellValue = cellObject.Value;
                        valueStyle = cellObject.ValueStyle;
                    }

                    var relativeColumnIndex = columnIndex + 1;

                    worksheet.WithCell(relativeRowIndex, relativeColumnIndex, cellValue, valueStyle);
                }
            }
        }

        return worksheet;
    }

    /// <summary>
    /// Maps a room type to its localized name. Null and any type without a case here both get the
    /// unknown room type label, because the discard pattern also matches null.
    /// </summary>
    private static string? ToLocalizedString(RoomType? roomType) => roomType switch
    {
        RoomType.Atrium => Localization.BuildingPerformance.ThermalComfort_AtriumOrLobbyRoomType,
        RoomType.Auditorium => Localization.BuildingPerformance.ThermalComfort_AuditoriumRoomType,
        RoomType.ReligiousFacility => Localization.BuildingPerformance.ThermalComfort_ReligiousFacilityRoomType,
        RoomType.SportArena => Localization.BuildingPerformance.ThermalComfort_SportArenaRoomType,
        RoomType.Bank => Localization.BuildingPerformance.ThermalComfort_BankSaloonRoomType,
        RoomType.MeetingRoom => Localization.BuildingPerformance.ThermalComfort_MeetingRoomRoomType,
        RoomType.Corridor => Localization.BuildingPerformance.ThermalComfort_CorridorRoomType,
        RoomType.DiningArea => Localization.BuildingPerformance.ThermalComfort_DiningAreaRoomType,
        RoomType.Mechanical => Localization.BuildingPerformance.ThermalComfort_MechanicalRoomRoomType,
        RoomType.FoodPreparationArea => Localization.BuildingPerformance.ThermalComfort_FoodPreparationAreaRoomType,
        RoomType.GuestRoom => Localization.BuildingPerformance.ThermalComfort_GuestRoomRoomType,
        RoomType.Classroom => Localization.BuildingPerformance.ThermalComfort_ClassroomRoomType,
        RoomType.Laboratory => Localization.BuildingPerformance.ThermalComfort_LaboratoryRoomType,
        RoomType.Laundry => Localization.BuildingPerformance.ThermalComfort_LaundryRoomRoomType,
        RoomType.Lounge => Localization.BuildingPerformance.ThermalComfort_LoungeRoomType,
        RoomType.PrivateOffice => Localization.BuildingPerformance.ThermalComfort_PrivateOfficeRoomType,
        RoomType.OpenPlanOffice => Localization.BuildingPerformance.ThermalComfort_OpenPlanOfficeRoomType,
        RoomType.Parking => Localization.BuildingPerformance.ThermalComfort_InternalParkingRoomType,
        RoomType.Pharmacy => Localization.BuildingPerformance.ThermalComfort_PharmacyRoomType,
        RoomType.Restroom => Localization.BuildingPerformance.ThermalComfort_RestroomRoomType,
        RoomType.Stairwell => Localization.BuildingPerformance.ThermalComfort_StairwellRoomType,
        RoomType.Storage => Localization.BuildingPerformance.ThermalComfort_StorageRoomRoomType,
        RoomType.Workshop => Localization.BuildingPerformance.ThermalComfort_WorkshopRoomType,
        RoomType.ExhibitionSpace => Localization.BuildingPerformance.ThermalComfort_ExhibitionSpaceRoomType,
        RoomType.Dormitory => Localization.BuildingPerformance.ThermalComfort_DormitoryRoomType,
        RoomType.FitnessCenter => Localization.BuildingPerformance.ThermalComfort_FitnessCenterRoomType,
        RoomType.ExaminationRoom => Localization.BuildingPerformance.ThermalComfort_ExaminationRoomRoomType,
        RoomType.OperatingRoom => Localization.BuildingPerformance.ThermalComfort_OperatingRoomRoomType,
        RoomType.PatientRoom => Localization.BuildingPerformance.ThermalComfort_PatientRoomRoomType,
        RoomType.Library => Localization.BuildingPerformance.ThermalComfort_LibraryRoomType,
        RoomType.DressingRoom => Localization.BuildingPerformance.ThermalComfort_DressingRoomRoomType,
        RoomType.RetailSpace => Localization.BuildingPerformance.ThermalComfort_RetailSpaceRoomType,
        RoomType.Kitchen => Localization.BuildingPerformance.ThermalComfort_KitchenRoomType,
        RoomType.LivingRoom => Localization.BuildingPerformance.ThermalComfort_LivingRoomRoomType,
        RoomType.OpenPlanLivingKitchen => Localization.BuildingPerformance.ThermalComfort_OpenPlanLivingKitchenRoomType,
        RoomType.Bathroom => Localization.BuildingPerformance.ThermalComfort_BathroomRoomType,
        RoomType.Bedroom => Localization.BuildingPerformance.ThermalComfort_BedroomRoomType,

        _ => Localization.BuildingPerformance.ThermalComfort_UnknownRoomType
    };
}

public partial class ReportExportService : IReportExportService
{
    /// <summary>
    /// Loads the logo asset from the application resources on first access and caches the bytes in
    /// a static field. Later pages and later exports reuse the same array without reopening the
    /// asset.
    /// </summary>
    private static byte[] ReportExportLogo
    {
        get
        {
            if (_reportExportLogo == null)
            {
                using (var stream = AssetLoader.Open(new Uri("avares://Eltador.Views/Resources/BuildingPerformance/ReportExportLogo.png")))
                using (var memoryStream = new MemoryStream())
                {
                    // Copying into a MemoryStream turns an asset stream of unknown length into the
                    // byte array that the PDF image calls take.
                    stream.CopyTo(memoryStream);

                    _reportExportLogo = memoryStream.ToArray();
                }
            }

            return _reportExportLogo;
        }
    }

    /// <summary>
    /// Same lazy static caching as the logo, for the icon on the page used when thermal comfort is
    /// unavailable.
    /// </summary>
    private static byte[] ThermalComfortUnavailableIcon
    {
        get
        {
            if (_thermalComfortUnavailableIcon == null)
            {
                using (var stream = AssetLoader.Open(new Uri("avares://Eltador.Views/Resources/BuildingPerformance/ThermalComfortUnavailableIcon.png")))
                using (var memoryStream = new MemoryStream())
                {
                    stream.CopyTo(memoryStream);

                    _thermalComfortUnavailableIcon = memoryStream.ToArray();
                }
            }

            return _thermalComfortUnavailableIcon;
        }
    }

    /// <summary>
    /// Builds the summary PDF: the summary page, then the dashboard page, then either the annual
    /// and monthly thermal comfort pages or a single unavailable page. Cancellation is checked
    /// before any work and again just before saving, so a cancellation seen there stops the file
    /// from being written.
    /// </summary>
    private async Task ExportSummaryReportAsync(
        ReportExportSettings reportExportSettings,
        RoomDetectionHandler roomDetectionHandler,
        IProgressInfo progressInfo,
        CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();

        var document = _pdfDocumentFactory.CreateDocument();

        // The active document's name is needed for the metadata and the summary heading. The check
        // runs after the document object is created but before anything is drawn.
        if (_cadDocuments.ActiveDocument == null || string.IsNullOrEmpty(_cadDocuments.ActiveDocument.Name))
        {
            throw new InvalidOperationException("Cannot export report: Report Export requires an Active Document with a Name.");
        }

        document.Title = _cadDocuments.ActiveDocument.Name + " " + Localization.BuildingPerformance.ReportExport_Pdf_Title;
        document.Subject = "Eltador Impact " + Localization.BuildingPerformance.ReportExport_Pdf_Title;
        document.Creator = $"Eltador {_versionReader.ProductVersion}";

        await ExportSummaryPageAsync(
            document,
            _cadDocuments.ActiveDocument.Name,
            reportExportSettings.UnitSystem,
            progressInfo,
            cancellationToken);

        // Synchronous. The dashboard snapshots are rendered in the chosen unit system.
        ExportDashboardPage(document, reportExportSettings.UnitSystem);

        // The two comfort pages are added only when room detection reports valid thermal comfort;
        // otherwise one explanatory page takes their place.
        if (roomDetectionHandler.HasValidThermalComfort)
        {
            ExportAnnualThermalComfortPage(document);
            ExportMonthlyThermalComfortPage(document);
        }
        else
        {
            ExportNoThermalComfortPage(document);
        }

        cancellationToken.ThrowIfCancellationRequested();
        // Reached only when every page was added without an exception.
        document.SaveToFile(reportExportSettings.FilePath);
    }

    /// <summary>
    /// Lays out the first page top-down with the running cursor yPos, which each block advances by
    /// its drawn height plus spacing. The summary report is generated before drawing starts, and
    /// its progress is forwarded. The local DrawLabeledValue function shares page and yPos with
    /// this method.
    /// </summary>
    private async Task<IPdfPage> ExportSummaryPageAsync(
        IPdfDocument document,
        string documentName,
        UnitSystem unitSystem,
        IProgressInfo progressInfo,
        CancellationToken cancellationToken)
    {
        var page = document.AddPage(null, null, true);

        var yPos = 0;

        var summaryReport = await _buildingPerformanceReportGenerator.ReportSummaryAsync(new ProgressForwarder(progressInfo), cancellationToken);

        cancellationToken.ThrowIfCancellationRequested();

        // Report Title
        page.DrawImage(ReportExportLogo, 0, yPos, 71, 24);

        // The logo is 24 high, and the cursor moves 48 to leave space below it.
        yPos += 48;

        page.DrawText(Localization.BuildingPerformance.ReportExport_Pdf_Title, 0, yPos, Heading1TextStyle);

        yPos += 36;

        // The timestamp is stored in UTC and shown in local time, formatted for the active
        // language.
        page.DrawText(string.Format(Localization.BuildingPerformance.ReportExport_Pdf_ExportedAt_Text, summaryReport.Overview.TimestampUtc.ToLocalTime().ToString(_languagesProvider.ActiveLanguage)), 0, yPos);

        yPos += 38;

        // The document name wraps within the page content width.
        page.DrawText(documentName, 0, yPos, Heading2TextStyle, page.ContentWidth);

        yPos += 24;

        // Project Info
        var thumbnailData = await _thumbnailCreator.CreateViewportScreenshotAsync();

        // The screenshot call takes no token, so cancellation is noticed only after the screenshot
        // completes.
        cancellationToken.ThrowIfCancellationRequested();

        // Drawn at the column width and 180 high; the cursor then skips the image plus 16 of
        // spacing.
        page.DrawImage(thumbnailData, 0, yPos, ColumnWidth, 180);

        yPos += 180 + 16;

        // The stored data is looked up only after the report and screenshot are produced, so a
        // missing entry fails late, but still before the file is saved.
        if (!_buildingPerformanceStorage.BuildingPerformanceData.TryGetStoredData(_rendererActiveDocumentObserver.Source, out var buildingPerformanceData))
        {
            throw new InvalidOperationException("Cannot export report: No building performance data found for the active document.");
        }

        page.DrawText(Localization.BuildingPerformance.ReportExport_Pdf_ProjectDetails_Title, 0, yPos, Heading3TextStyle);

        yPos += 28;

        var geocodingAddress = buildingPerformanceData.Location.Address;
        var locationText = geocodingAddress.City ?? geocodingAddress.Town ?? geocodingAddress.Village ?? geocodingAddress.Country;

        // Each row is 32 high, with the title at x 4 and the value at x 150, and rows alternate a
        // grey background. Only the last row draws a bottom border, closing the table. Four rows
        // advance the cursor by 128.
        DrawLabeledValue(Localization.BuildingPerformance.Settings_LocationText, locationText, 4, 150, 10, ColumnWidth, 32, withBackground: true, withTopBorder: true);
        DrawLabeledValue(Localization.BuildingPerformance.Settings_BuildingTypeText, ToLocalizedString(summaryReport.Overview.BuildingType), 4, 150, 10, ColumnWidth, 32, withTopBorder: true);
        DrawLabeledValue(Localization.BuildingPerformance.Settings_BuildYearText, summaryReport.Overview.YearOfConstruction.ToString(), 4, 150, 10, ColumnWidth, 32, withBackground: true, withTopBorder: true);
        // A null renovation year gives a null string, which is drawn as empty text.
        DrawLabeledValue(Localization.BuildingPerformance.Settings_LastRenovationText, summaryReport.Overview.YearOfLastRenovation?.ToString(), 4, 150, 10, ColumnWidth, 32, withTopBorder: true, withBottomBorder: true);

        yPos += 24;

        // Geometry Related Values
        page.DrawText(Localization.BuildingPerformance.ReportExport_Pdf_GeometryDetection_Title, 0, yPos, Heading3TextStyle);

        yPos += 28;

        // F0 rounds to a whole number: in imperial, 100 m² becomes 1076.39 and is shown as "1076
        // ft²".
        var totalBuildingFloorAreaDetected = unitSystem == UnitSystem.Metric
                                                 ? $"{summaryReport.Overview.FloorArea:F0} m²"
                                                 : $"{summaryReport.Overview.FloorArea * 10.7639:F0} ft²";

        // Values in this table start at x 224, which gives each title 220 of wrap width.
        DrawLabeledValue(Localization.BuildingPerformance.ReportExport_Pdf_TotalBuildingFloorAreaDetected_Title, totalBuildingFloorAreaDetected, 4, 224, 10, ColumnWidth, 32, withBackground: true, withTopBorder: true);
        DrawLabeledValue(Localization.BuildingPerformance.ReportExport_Pdf_NumberOfBuildings_Title, summaryReport.Overview.BuildingCount.ToString(), 4, 224, 10, ColumnWidth, 32, withTopBorder: true);
        DrawLabeledValue(Localization.BuildingPerformance.ReportExport_Pdf_TotalAnalysedSpaces_Title, summaryReport.Overview.RoomCount.ToString(), 4, 224, 10, ColumnWidth, 32, withBackground: true, withTopBorder: true, withBottomBorder: true);

        yPos += 24;

        // Energy Analysis
        page.DrawText(Localization.BuildingPerformance.ReportExport_Pdf_EnergyAnalysis_Title, 0, yPos, Heading3TextStyle);

        yPos += 28;

        // Peak loads convert from kW to BTU/h by × 3412.1416: 10 kW is 34121.416, shown as "34121
        // BTU/h".
        var heatingPeakLoads = unitSystem == UnitSystem.Metric
                                   ? $"{summaryReport.Model.HeatingEnergyPeak:F0} kW"
                                   : $"{summaryReport.Model.HeatingEnergyPeak * 3412.1416:F0} BTU/h";

        var coolingPeakLoads = unitSystem == UnitSystem.Metric
                                   ? $"{summaryReport.Model.CoolingEnergyPeak:F0} kW"
                                   : $"{summaryReport.Model.CoolingEnergyPeak * 3412.1416:F0} BTU/h";

        // Carbon is multiplied by 0.2048 for the imperial label and rounded with F0 like the other
        // values.
        var totalOperationalCarbonEmissions = unitSystem == UnitSystem.Metric
                                                  ? $"{summaryReport.Model.CarbonEmission:F0} kgCO₂/yr"
                                                  : $"{summaryReport.Model.CarbonEmission * 0.2048:F0} lbCO₂/yr";

        DrawLabeledValue(Localization.BuildingPerformance.ReportExport_Pdf_HeatingPeakLoads_Title, heatingPeakLoads, 4, 224, 10, ColumnWidth, 32, withBackground: true, withTopBorder: true);
        DrawLabeledValue(Localization.BuildingPerformance.ReportExport_Pdf_CoolingPeakLoads_Title, coolingPeakLoads, 4, 224, 10, ColumnWidth, 32, withTopBorder: true);
        DrawLabeledValue(Localization.BuildingPerformance.ReportExport_Pdf_TotalOperationalCarbonEmissions_Title, totalOperationalCarbonEmissions, 4, 224, 10, ColumnWidth, 32, withBackground: true, withTopBorder: true, withBottomBorder: true);

        // An overflow past the content height is only logged; the page is still returned and
        // saved.
        ValidatePosition(page, yPos);

        return page;

        // Draws one table row at the shared cursor: an optional background, the top border, the
        // title and value text, and an optional bottom border. It then moves yPos down by the row
        // height. A null value is drawn as an empty string.
        void DrawLabeledValue(
            string title, string? value, int titleOffset, int valueOffset, int verticalOffset = 10, int width = ColumnWidth, int height = 32,
            bool withBackground = false, bool withTopBorder = true, bool withBottomBorder = false)
        {
            if (withBackground)
            {
                page.DrawRectangle(0, yPos, width, height, LightGrayBackground);
            }

            if (withTopBorder)
            {
                page.DrawLine(0, yPos, width, yPos, MediumGrayLine);
            }

            // Each text wraps within its own column. With offsets 4 and 150 the title gets 146 of
            // width, and the value gets the rest of the row width.
            page.DrawText(title, titleOffset, yPos + verticalOffset, wrapWidth: valueOffset - titleOffset);
            page.DrawText(value ?? string.Empty, valueOffset, yPos + verticalOffset, wrapWidth: width - valueOffset);

            if (withBottomBorder)
            {
                page.DrawLine(0, yPos + height, width, yPos + height, MediumGrayLine);
            }

            yPos += height;
        }
    }

    /// <summary>
    /// Renders the dashboard view to snapshots and places the energy end-use and energy intensity
    /// charts on their own page, each under a heading and a paragraph.
    /// </summary>
    private IPdfPage ExportDashboardPage(IPdfDocument document, UnitSystem unitSystem)
    {
        var page = document.AddPage(null, null, true);

        var yPos = 0;

        // Set the unit system and prepare the dashboard view for snapshot generation before calling the snapshot provider.
        UnitSystemProvider.SetUnitSystem(_dashboardView, unitSystem);
        ReportExportSnapshot.SetIsSnapshot(_dashboardView, true);

        // Snapshots come back keyed by name. The light theme, white background and column width
        // are passed in fixed, whatever the application's current theme.
        var snapshots = _snapshotProvider.CreateSnapshots(_dashboardView, EltadorTheme.Light, new Size(ColumnWidth, double.NaN), Brushes.White, 192);

        // Page Title
        page.DrawImage(ReportExportLogo, 0, yPos, 71, 24);

        yPos += 48;

        // Energy Consumption
        page.DrawText(Localization.BuildingPerformance.Dashboard_EnergyEndUse_Title, 0, yPos, Heading4TextStyle, ColumnWidth);

        yPos += 24;

        // DrawText returns the measured size of the wrapped paragraph, so the cursor advances by
        // its actual height, rounded up.
        var energyEndUseTextSize = page.DrawText(Localization.BuildingPerformance.ReportExport_Pdf_EnergyEndUse_Text, 0, yPos, LargeTextStyle, ColumnWidth, true, lineSpacing: 16);

        yPos += (int)Math.Ceiling(energyEndUseTextSize.Height);

        // The snapshot bytes are decoded only to read the pixel height. The decoded image is
        // disposed when the method ends.
        using var energyEndUseSnapshot = SKImage.FromEncodedData(snapshots["EnergyEndUseSnapshot"]);
        page.DrawImage(snapshots["EnergyEndUseSnapshot"], 0, yPos, ColumnWidth);

        // The cursor advances by half the snapshot's pixel height, so an 800-pixel-tall snapshot
        // moves it by 400.
        yPos += (int)Math.Ceiling(energyEndUseSnapshot.Height / 2f);

        // Energy Intensity
        page.DrawText(Localization.BuildingPerformance.Dashboard_EnergyUseIntensity_Title, 0, yPos, Heading4TextStyle, ColumnWidth);

        yPos += 24;

        var energyUseIntensityTextSize = page.DrawText(Localization.BuildingPerformance.ReportExport_Pdf_EnergyUseIntensity_Text, 0, yPos, LargeTextStyle, ColumnWidth, true, lineSpacing: 16);

        yPos += (int)Math.Ceiling(energyUseIntensityTextSize.Height);

        using var energyUseIntensitySnapshot = SKImage.FromEncodedData(snapshots["EnergyUseIntensitySnapshot"]);
        page.DrawImage(snapshots["EnergyUseIntensitySnapshot"], 0, yPos, ColumnWidth);

        yPos += (int)Math.Ceiling(energyUseIntensitySnapshot.Height / 2f);

        ValidatePosition(page, yPos);

        return page;
    }

    /// <summary>
    /// Builds the annual thermal comfort page: headings, an explanatory paragraph, the yearly panel
    /// snapshot, then a line giving the lowest comfort percentage.
    /// </summary>
    private IPdfPage ExportAnnualThermalComfortPage(IPdfDocument document)
    {
        var page = document.AddPage(null, null, true);

        var yPos = 0;

        page.DrawImage(ReportExportLogo, 0, yPos, 71, 24);

        yPos += 48;

        page.DrawText(Localization.BuildingPerformance.ReportExport_Pdf_ThermalComfortAnalysis_Title, 0, yPos, Heading3TextStyle, ColumnWidth);

        yPos += 36;

        page.DrawText(Localization.BuildingPerformance.ReportExport_Pdf_AnnualBuildingThermalComfort_Title, 0, yPos, Heading4TextStyle, ColumnWidth);

        yPos += 24;

        var annualBuildingThermalComfortTextSize = page.DrawText(Localization.BuildingPerformance.ReportExport_Pdf_AnnualBuildingThermalComfort_Text, 0, yPos, LargeTextStyle, ColumnWidth, true, lineSpacing: 16);

        yPos += (int)Math.Ceiling(annualBuildingThermalComfortTextSize.Height);

        ReportExportSnapshot.SetIsSnapshot(_yearlyRoomComfortReportPanel, true);

        // Uses the same theme, width and background as the dashboard snapshots.
        var snapshots = _snapshotProvider.CreateSnapshots(_yearlyRoomComfortReportPanel, EltadorTheme.Light, new Size(ColumnWidth, double.NaN), Brushes.White, 192);

        yPos += 12;

        using var yearlyOverviewSnapshot = SKImage.FromEncodedData(snapshots["YearlyOverviewSnapshot"]);
        page.DrawImage(snapshots["YearlyOverviewSnapshot"], 0, yPos, ColumnWidth);

        yPos += (int)Math.Ceiling(yearlyOverviewSnapshot.Height / 2f);

        yPos += 12;

        // The label is drawn with a trailing space, and its returned width places the bold value
        // right after it on the same line.
        var lowestComfortHoursRawSize = page.DrawText(Localization.BuildingPerformance.ReportExport_Pdf_LowestComfortHours_Text + " ", 0, yPos, LargeTextStyle);

        // A missing value becomes 0. The fraction is scaled and truncated, so 0.873 shows as 87%.
        var lowestComfortHoursValue = (int)(_yearlyRoomComfortReportPanel.LowestComfortHours.GetValueOrDefault() * 100);
        page.DrawText($"{lowestComfortHoursValue}%", lowestComfortHoursRawSize.Width, yPos, LargeTextStyle with { IsBold = true });

        // Only the label's height advances the cursor, because both parts sit on one line.
        yPos += (int)Math.Ceiling(lowestComfortHoursRawSize.Height);

        ValidatePosition(page, yPos);

        return page;
    }

    /// <summary>
    /// Builds the monthly trend page: a heading, a paragraph, a note drawn in heading style, then
    /// the monthly panel snapshot, each advancing the same cursor.
    /// </summary>
    private IPdfPage ExportMonthlyThermalComfortPage(IPdfDocument document)
    {
        var page = document.AddPage(null, null, true);
        var yPos = 0;

        page.DrawImage(ReportExportLogo, 0, yPos, 71, 24);

        yPos += 48;

        page.DrawText(Localization.BuildingPerformance.ReportExport_Pdf_MonthlyThermalComfortTrend_Title, 0, yPos, Heading4TextStyle, ColumnWidth);

        yPos += 24;

        var monthlyThermalComfortTrendTextSize = page.DrawText(Localization.BuildingPerformance.ReportExport_Pdf_MonthlyThermalComfortTrend_Text, 0, yPos, LargeTextStyle, ColumnWidth, true, lineSpacing: 16);

        yPos += (int)Math.Ceiling(monthlyThermalComfortTrendTextSize.Height);

        var monthlyThermalComfortTrendNoteTextSize = page.DrawText(Localization.BuildingPerformance.ReportExport_Pdf_MonthlyThermalComfortTrend_Note, 0, yPos, Heading4TextStyle, ColumnWidth, true, lineSpacing: 16);

        yPos += (int)Math.Ceiling(monthlyThermalComfortTrendNoteTextSize.Height);

        ReportExportSnapshot.SetIsSnapshot(_monthlyRoomComfortReportPanel, true);

        // Taken from the panel fixed to monthly granularity in the constructor, with the same
        // theme, width and background as the other snapshots.
        var snapshots = _snapshotProvider.CreateSnapshots(_monthlyRoomComfortReportPanel, EltadorTheme.Light, new Size(ColumnWidth, double.NaN), Brushes.White, 192);

        yPos += 12;

        using var monthlyOverviewSnapshot = SKImage.FromEncodedData(snapshots["MonthlyOverviewSnapshot"]);
        page.DrawImage(snapshots["MonthlyOverviewSnapshot"], 0, yPos, ColumnWidth);

        yPos += (int)Math.Ceiling(monthlyOverviewSnapshot.Height / 2f);

        ValidatePosition(page, yPos);

        return page;
    }

    /// <summary>
    /// Page used in place of both comfort pages: a grey box with a centred icon above a centred
    /// message.
    /// </summary>
    private IPdfPage ExportNoThermalComfortPage(IPdfDocument document)
    {
        var page = document.AddPage(null, null, true);

        var yPos = 0;

        page.DrawImage(ReportExportLogo, 0, yPos, 71, 24);

        yPos += 48;

        page.DrawText(Localization.BuildingPerformance.ReportExport_Pdf_ThermalComfortAnalysis_Title, 0, yPos, Heading3TextStyle, ColumnWidth);

        yPos += 36;

        // The same 24 serves as padding above the icon, below the text, and on the left and right
        // of the text.
        const int HorizontalOffset = 24;

        var horizontalOffsetXCoordinate = HorizontalOffset;
        var iconSize = 36;
        var iconMargin = 10;
        var ThermalUnavailabilityTextWidth = ColumnWidth - HorizontalOffset * 2;
        // The message is measured with the same width, style, alignment and spacing it is later
        // drawn with, so the box, which is drawn first, can be sized to the content.
        var ThermalUnavailabilityTextSize = page.MeasureText(Localization.BuildingPerformance.ReportExport_Pdf_ThermalComfortUnavailable_Text, LargeTextStyle, ThermalUnavailabilityTextWidth, true, TextAlignment.Center, lineSpacing: 16);
        // For example, a message 48 high gives a box 24 × 2 + 36 + 10 + 48 = 142 high.
        var noThermalComfortBoxHeight = HorizontalOffset * 2 + iconSize + iconMargin + ThermalUnavailabilityTextSize.Height;

        // Drawn before the icon and text so they appear on top of the grey fill.
        page.DrawRectangle(0, yPos, ColumnWidth, noThermalComfortBoxHeight, LightGrayBackground, strokeWidth: 4);

        yPos += HorizontalOffset;

        // Centred horizontally at (ColumnWidth − 36) / 2.
        page.DrawImage(ThermalComfortUnavailableIcon, (ColumnWidth - iconSize) / 2f, yPos, iconSize, iconSize);

        yPos += iconSize;
        yPos += iconMargin;

        // Replaced by the drawn size. The cursor advances by its height rounded up and then by the
        // bottom padding, which brings it to the bottom edge of the box.
        ThermalUnavailabilityTextSize = page.DrawText(Localization.BuildingPerformance.ReportExport_Pdf_ThermalComfortUnavailable_Text, horizontalOffsetXCoordinate, yPos, LargeTextStyle, ThermalUnavailabilityTextWidth, true, TextAlignment.Center, lineSpacing: 16);
        yPos += (int)Math.Ceiling(ThermalUnavailabilityTextSize.Height);

        yPos += HorizontalOffset;

        ValidatePosition(page, yPos);

        return page;
    }

    /// <summary>
    /// Logs a warning only when the cursor has passed the page's content height. The export
    /// continues, and nothing is moved or laid out again by this check.
    /// </summary>
    private void ValidatePosition(IPdfPage page, int yPos)
    {
        if (yPos > page.ContentHeight)
        {
            _logger.LogWarning($"Content exceeds available page height. Current Y: {yPos}, Max Height: {page.ContentHeight}. Inspect the exported PDF to identify any layout issues.");
        }
    }
}
