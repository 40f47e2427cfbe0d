/*
 * The original name is tried first. After that, the separator and 1, 2, 3 and so on are appended
 * until the caller's asynchronous check accepts a name.
 */
namespace Eltador.Helper;

/// <summary>Finds a free name by numbering: "Brick", "Brick_1", "Brick_2", …</summary>
public static class NameHelper
{
    public static async Task<string> GenerateUniqueNameAsync(string originalName, Func<string, Task<bool>> isAvailableAsync, string separator)
    {
        if (await isAvailableAsync(originalName))
        {
            return originalName;
        }
        // The loop has no upper bound; it ends only when the check returns true for some suggested
        // name.
        for (var number = 1; ; number++)
        {
            var suggestedName = originalName + separator + number;
            if (await isAvailableAsync(suggestedName))
            {
                return suggestedName;
            }
        }
    }
}
