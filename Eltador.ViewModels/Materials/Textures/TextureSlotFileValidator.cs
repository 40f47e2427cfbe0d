namespace Eltador.ViewModels.Materials.Textures;

public enum FileNameErrorStatus
{
    None,
    UnsupportedFileType,
}

public interface IFilenameValidationResult
{
    bool IsValid { get; }
    FileNameErrorStatus FileNameErrorStatus { get; }
}

/// <summary>Checks a file picked for a texture slot before it is loaded.</summary>
public interface ITextureSlotFileValidator
{
    IFilenameValidationResult Validate(string? path);
}

/// <summary>Accepts existing files whose extension is one of the slots' image types.</summary>
public class TextureSlotFileValidator : ITextureSlotFileValidator
{
    private static readonly string[] Extensions = TextureSlotBase.ImageFileFilter.Split('|')[1]
        .Split(';').Select(p => p.TrimStart('*')).ToArray();

    public IFilenameValidationResult Validate(string? path)
    {
        if (string.IsNullOrEmpty(path) || !File.Exists(path))
        {
            return new Result(false, FileNameErrorStatus.None);
        }
        var supported = Extensions.Contains(Path.GetExtension(path), StringComparer.OrdinalIgnoreCase);
        return new Result(supported, supported ? FileNameErrorStatus.None : FileNameErrorStatus.UnsupportedFileType);
    }

    private sealed record Result(bool IsValid, FileNameErrorStatus FileNameErrorStatus) : IFilenameValidationResult;
}
