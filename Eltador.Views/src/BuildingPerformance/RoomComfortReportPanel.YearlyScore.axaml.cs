/*
 * Builds the yearly comfort score: a bold percentage taken from the data context, with a localized
 * caption shrunk to fit below it.
 */
using Avalonia.Automation;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Media;
using LocalizedText = Eltador.Localization.BuildingPerformance;

namespace Eltador.Views.BuildingPerformance
{
    public class RoomComfortReportPanel
        : UserControl
    {
        /// <summary>
        /// Used three ways: as the element name, as the name-scope key and as the automation id.
        /// </summary>
        private const string ComfortableRoomsValueName = "YearlyOverviewComfortableRoomsValue";

        private static Control BuildYearlyOverviewScore()
        {
            var panel = new StackPanel
            {
                VerticalAlignment = VerticalAlignment.Center
            };

            var valueText = new TextBlock
            {
                HorizontalAlignment = HorizontalAlignment.Center,
                FontSize = 26d,
                FontWeight = FontWeight.Bold
            };
            panel.Children.Add(valueText);
            // The "." path binds the whole data context, so a value of 72 shows as "72%" and null
            // shows "--".
            valueText.Bind(TextBlock.TextProperty, new Binding(".")
            {
                StringFormat = "{0}%",
                TargetNullValue = "--"
            });
            valueText.Name = ComfortableRoomsValueName;
            // The panel gets its own name scope, so the value block can be found by this name from
            // the panel.
            var nameScope = new NameScope();
            nameScope.Register(ComfortableRoomsValueName, valueText);
            NameScope.SetNameScope(panel, nameScope);
            AutomationProperties.SetAutomationId(valueText, ComfortableRoomsValueName);

            var scoreLabel = new TextBlock
            {
                FontSize = 14d,
                TextAlignment = TextAlignment.Center,
                Text = LocalizedText.ThermalComfort_YearlyOverviewScore
            };
            // DownOnly shrinks a caption larger than 95×44 but never enlarges a shorter one, so
            // longer translations still fit.
            panel.Children.Add(new Viewbox
            {
                HorizontalAlignment = HorizontalAlignment.Center,
                Stretch = Stretch.Uniform,
                StretchDirection = StretchDirection.DownOnly,
                Width = 95d,
                Height = 44d,
                Child = scoreLabel
            });

            return panel;
        }
    }
}
