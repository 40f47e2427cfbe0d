using Avalonia.Controls;
using Avalonia.Input;
using SkiaSharp;

namespace Eltador.Views;

/// <summary>Puts text or an image on the clipboard of a window; false instead of an exception when the clipboard refuses.</summary>
public interface ISafeClipboard
{
    Task<bool> TrySetTextAsync(TopLevel? window, string? text);

    Task<bool> TrySetImageAsync(TopLevel? window, SKBitmap? image);
}

public class SafeClipboard : ISafeClipboard
{
    public async Task<bool> TrySetTextAsync(TopLevel? window, string? text)
    {
        if (window?.Clipboard is not { } clipboard || text is null)
        {
            return false;
        }

        try
        {
            await clipboard.SetTextAsync(text);
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }

    /// <summary>The image goes on the clipboard as PNG.</summary>
    public async Task<bool> TrySetImageAsync(TopLevel? window, SKBitmap? image)
    {
        if (window?.Clipboard is not { } clipboard || image is null)
        {
            return false;
        }

        try
        {
            using var png = image.Encode(SKEncodedImageFormat.Png, 100);
            var data = new DataObject();
            data.Set("image/png", png.ToArray());
            await clipboard.SetDataObjectAsync(data);
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }
}
