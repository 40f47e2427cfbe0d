/*
 * Holds the fixed unit labels, layout sizes, colours and text styles that the PDF and spreadsheet
 * report builders share. Each measure has a metric and an imperial label. The builders pick one
 * with a single isMetric test and format it into localized labels, while the numbers beside them
 * are converted by factors in the builders. The spreadsheet sizes feed worksheet columns, rows and
 * the screenshot box. The two image caches start null and are filled on first read of their
 * properties.
 */
using Eltador.Export.Pdf;
using Eltador.Export.Xlsx;

namespace Eltador.Views.BuildingPerformance;

public partial class ReportExportService
{
    /// <summary>
    /// Each label is inserted into a localized template with string.Format, so the floor-area row
    /// reads with m² or ft² depending on the unit system.
    /// </summary>
    private const string AreaUnitMetric = "m²";
    private const string AreaUnitImperial = "ft²";
    private const string VolumeUnitMetric = "m³";
    private const string VolumeUnitImperial = "ft³";
    private const string UValueUnitMetric = "W/m²·K";
    private const string UValueUnitImperial = "Btu/h·ft²·°F";
    private const string EnergyUnitMetric = "kWh";
    private const string EnergyUnitImperial = "Btu";
    private const string PeakEnergyUnitMetric = "kW";
    private const string PeakEnergyUnitImperial = "Btu/h";
    private const string EnergyIntensityUnitMetric = "kWh/m²";
    /// <summary>
    /// This label is used for the monthly intensity and for solar and internal gains in imperial
    /// output.
    /// </summary>
    private const string EnergyIntensityUnitImperial = "Btu/ft²";
    private const string TemperatureUnitMetric = "°C";
    private const string TemperatureUnitImperial = "°F";
    /// <summary>
    /// Labels the hot water consumption column, whose imperial values are the litre figures
    /// multiplied by 0.264172.
    /// </summary>
    private const string DebitUnitMetric = "L/h";
    private const string DebitUnitImperial = "Gal/h";
    private const string EnergyGainUnitMetric = "W/m²";
    private const string EnergyGainUnitImperial = "Btu/h·ft²";
    private const string PeopleDensityUnitMetric = "m²/person";
    private const string PeopleDensityUnitImperial = "ft²/person";
    private const string PeopleEnergyGainUnitMetric = "W/person";
    private const string PeopleEnergyGainUnitImperial = "Btu/h·person";
    private const string CarbonEmissionUnitMetric = "kgCO₂";
    private const string CarbonEmissionUnitImperial = "lbCO₂";
    /// <summary>
    /// Picture name given to the viewport screenshot anchored in the overview worksheet's header
    /// row.
    /// </summary>
    private const string ScreenshotPictureName = "ViewportScreenshot";
    /// <summary>
    /// Bounding box for the overview screenshot; the picture is scaled to fit inside while keeping
    /// its aspect ratio.
    /// </summary>
    private const int DetailedReportPictureMaxWidth = 203;
    private const int DetailedReportPictureMaxHeight = 112;
    /// <summary>
    /// The 18 size is used only for the overview title cell, and 12 is used for every other
    /// spreadsheet cell.
    /// </summary>
    private const double DetailedReportHeaderFontSize = 18;
    private const double DetailedReportValueFontSize = 12;
    private const double DetailedReportOverviewHeaderHeight = 84;
    /// <summary>
    /// Widths and heights are passed straight to WithColumn and WithRow. The room-data width is
    /// only a minimum: a 30-character label widens its column to 31.
    /// </summary>
    private const double DetailedReportOverviewColumnWidth = 27;
    private const double DetailedReportBuildingDataLabelColumnWidth = 46;
    private const double DetailedReportBuildingDataMonthColumnWidth = 16;
    private const double DetailedReportSpaceDataHeaderHeight = 36;
    private const double DetailedReportSpaceDataColumnWidth = 20;
    private const double DetailedReportSpaceDataRowHeight = 32;

    /// <summary>
    /// The primary border outlines the overview header, and the secondary border outlines headers
    /// and labels on the other two sheets.
    /// </summary>
    private static readonly XlsxColor DetailedReportHeaderBackgroundColor = new(243);
    private static readonly XlsxColor DetailedReportPrimaryBorderColor = new(0);
    private static readonly XlsxColor DetailedReportSecondaryBorderColor = new(215);
    private static readonly XlsxColor DetailedReportTextColor = new(0);

    private const int DeviceIndependentDpi = 96;
    /// <summary>
    /// Matches the 192 DPI snapshot rendering, which is why drawn heights are halved.
    /// </summary>
    private const float SnapshotScaleFactor = 2f;
    /// <summary>
    /// Shared width for PDF columns, tables and snapshots.
    /// </summary>
    private const int ColumnWidth = 320;
    /// <summary>
    /// In the PDF label-value tables, rows alternate the LightGray background and are separated by
    /// MediumGray lines.
    /// </summary>
    private const string White = "#FFFFFF";
    private const string LightGray = "#F6F6F6";
    private const string MediumGray = "#EDEDED";
    private static readonly ShapeStyle LightGrayBackground = new() { StrokeColor = White, StrokeWidth = 0, FillColor = LightGray };
    private static readonly LineStyle MediumGrayLine = new() { Color = MediumGray };
    private static readonly TextStyle BoldStyle = new() { IsBold = true };
    /// <summary>
    /// Each heading is a copy of BoldStyle made with 'with' that changes only the font size, so all
    /// four headings stay bold.
    /// </summary>
    private static readonly TextStyle Heading1TextStyle = BoldStyle with { FontSize = 24 };
    private static readonly TextStyle Heading2TextStyle = BoldStyle with { FontSize = 16 };
    private static readonly TextStyle Heading3TextStyle = BoldStyle with { FontSize = 14 };
    private static readonly TextStyle Heading4TextStyle = BoldStyle with { FontSize = 12 };
    private static readonly TextStyle LargeTextStyle = new() { FontSize = 12 };
    /// <summary>
    /// Lazily filled caches for the embedded images, shared by all instances.
    /// </summary>
    private static byte[]? _reportExportLogo;
    private static byte[]? _thermalComfortUnavailableIcon;
}
