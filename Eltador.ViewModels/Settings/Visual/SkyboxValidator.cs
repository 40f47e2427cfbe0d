using System.Text;

namespace Eltador.ViewModels.Settings.Visual;

/// <summary>Checks that a file can serve as skybox: an existing HDR cross (Radiance file) or a long-lat image of a format the renderer reads.</summary>
public class SkyboxValidator
{
    private static readonly string[] ImageExtensions = [".bmp", ".jpg", ".jpeg", ".png", ".tif", ".tiff", ".tga"];

    public bool ValidateSkyboxFile(string path)
    {
        if (string.IsNullOrEmpty(path) || !File.Exists(path) || new FileInfo(path).Length == 0)
        {
            return false;
        }
        var extension = Path.GetExtension(path).ToLowerInvariant();
        if (extension == ".hdr")
        {
            var header = new byte[10];
            using var stream = File.OpenRead(path);
            var read = stream.Read(header, 0, header.Length);
            var text = Encoding.ASCII.GetString(header, 0, read);
            return text.StartsWith("#?RADIANCE", StringComparison.Ordinal) || text.StartsWith("#?RGBE", StringComparison.Ordinal);
        }
        return ImageExtensions.Contains(extension);
    }
}
