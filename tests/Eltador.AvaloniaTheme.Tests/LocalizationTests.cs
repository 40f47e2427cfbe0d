using System.Globalization;
using Eltador.Localization;

namespace Eltador.AvaloniaTheme.Tests;

public class LocalizationTests
{
    [Fact]
    public void StringWithPlaceholderFormatsItsArgument()
    {
        // As the collaboration panel does: string.Format(Miscellaneous.Generic_OperationError_Body, operationName)
        var text = string.Format(CultureInfo.InvariantCulture, Miscellaneous.Generic_OperationError_Body, "Export");
        Assert.Contains("Export", text);
        Assert.DoesNotContain("{0}", text);
    }

    [Fact]
    public void DottedKeysAreFoundByNameAtRunTime()
    {
        // RenderingSettings looks the mode texts up as "Rendering.{Mode}.Name".
        Assert.Equal(VisualSettings.Rendering_Sketch_Name, VisualSettings.ResourceManager.GetString("Rendering.Sketch.Name", CultureInfo.CurrentCulture));
        Assert.False(string.IsNullOrEmpty(VisualSettings.Rendering_Sketch_Name));
    }
}
