/*
 * Orders strings in natural order by walking both strings one run at a time. A run is a longest
 * stretch of digits or of non-digits, found by RunEnd. Two digit runs compare as numbers. Any
 * other pair of runs compares through the culture's CompareInfo, ignoring case. The first unequal
 * pair of runs decides, and when one string runs out, the one with text left sorts after.
 */
using System.Globalization;

namespace Eltador.Comparers;

/// <summary>
/// Compares names in natural order: runs of digits by their number ("Plan 2" before "Plan 10"),
/// the text between them with the culture's case-insensitive order.
/// </summary>
public class AlphaNumericalComparer : IComparer<string?>
{
    private readonly CompareInfo _compareInfo;

    public AlphaNumericalComparer(CultureInfo culture)
    {
        _compareInfo = culture.CompareInfo;
    }

    public int Compare(string? x, string? y)
    {
        if (x is null || y is null)
        {
            // Null sorts before any string, and two nulls are equal.
            return x is null ? (y is null ? 0 : -1) : 1;
        }

        int i = 0, j = 0;
        while (i < x.Length && j < y.Length)
        {
            var xDigits = char.IsDigit(x[i]);
            var yDigits = char.IsDigit(y[j]);
            var xEnd    = RunEnd(x, i, xDigits);
            var yEnd    = RunEnd(y, j, yDigits);
            var xRun    = x.AsSpan(i, xEnd - i);
            var yRun    = y.AsSpan(j, yEnd - j);

            int result;
            if (xDigits && yDigits)
            {
                var xNumber = xRun.TrimStart('0');
                var yNumber = yRun.TrimStart('0');
                // Leading zeros are trimmed, then the shorter run is the smaller number, so "007"
                // against "10" becomes "7" against "10" and 7 sorts first without parsing,
                // whatever the run's length; "a01" and "a1" therefore compare equal.
                result = xNumber.Length != yNumber.Length ? xNumber.Length.CompareTo(yNumber.Length) : xNumber.SequenceCompareTo(yNumber);
            }
            else
            {
                // A digit run met by a text run also lands here and compares as text.
                result = _compareInfo.Compare(xRun, yRun, CompareOptions.IgnoreCase);
            }

            if (result != 0)
            {
                return result;
            }

            i = xEnd;
            j = yEnd;
        }

        return (x.Length - i).CompareTo(y.Length - j);
    }

    private static int RunEnd(string text, int start, bool digits)
    {
        var end = start;
        // The run ends at the first character whose digit-ness differs from the run's own.
        while (end < text.Length && char.IsDigit(text[end]) == digits)
        {
            end++;
        }
        return end;
    }
}
