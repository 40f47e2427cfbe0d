/*
 * Checks the release-to-year-label map: point releases share their year's label, and UNKNOWN has
 * no entry, so the lookup throws KeyNotFoundException instead of returning a label.
 */
using Eltador.Revit.Plugin;

namespace Eltador.Revit.Plugin.Tests;

public class RevitVersionTests
{
    [Fact]
    public void ReleasesMapToTheirYearLabelAndUnknownHasNone()
    {
        Assert.Equal("2017", RevitVersionMap.GetRevitVersionAsString(RevitVersion.REVIT2017));
        Assert.Equal("2017", RevitVersionMap.GetRevitVersionAsString(RevitVersion.REVIT2017_1));
        Assert.Equal("2026", RevitVersionMap.GetRevitVersionAsString(RevitVersion.REVIT2026));
        Assert.Throws<KeyNotFoundException>(() => RevitVersionMap.GetRevitVersionAsString(RevitVersion.UNKNOWN));
    }
}
