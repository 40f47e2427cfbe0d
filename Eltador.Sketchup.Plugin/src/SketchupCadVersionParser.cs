/*
 * Builds a SketchupCadVersion from the last space-separated word of the host string, so "Build
 * 1.2.3" yields "1.2.3". A null or empty string is passed through unchanged.
 */
using System;
using System.Linq;

namespace Eltador.Sketchup.Plugin;

public static class SketchupCadVersionParser
{
    public static SketchupCadVersion ParseSketchupVersion(string sketchupVersioningString)
    {
        string sketchupPatchVersionNumber = sketchupVersioningString;
        if (!string.IsNullOrEmpty(sketchupVersioningString))
        {
            sketchupPatchVersionNumber = sketchupVersioningString.Split(' ').Last();
        }

        return new SketchupCadVersion(sketchupPatchVersionNumber, sketchupVersioningString);
    }
}
