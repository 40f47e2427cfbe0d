/*
 * Materials, their textures and the pixels of a texture image.
 */
using GlmSharp;

namespace Eltador.Sketchup.SketchupApi.Sketchup;

public interface IMaterial : IEntity
{
    double Alpha { get; set; }
    gvec4<byte> Color { get; set; }
    MaterialType MaterialType { get; }
    ColorizeType ColorizeType { get; set; }
    double[] ColorizeDeltas { get; }
    string Name { get; }
    string DisplayName { get; }
    ITexture Texture { get; }
    bool UsesAlpha { get; }
    void SetTexture(string filename);
    WorkflowType Workflow { get; }
    bool AmbientOcclusionEnabled { get; }
    double AmbientOcclusionStrength { get; set; }
    ITexture AmbientOcclusionTexture { get; }
    void SetAmbientOcclusionTexture(string filename);
    bool MetalnessEnabled { get; set; }
    double MetallicFactor { get; set; }
    ITexture MetallicTexture { get; }
    void SetMetallicTexture(string filename);
    bool NormalEnabled { get; }
    double NormalScale { get; set; }
    NormalStyle NormalStyle { get; set; }
    ITexture NormalTexture { get; }
    void SetNormalTexture(string filename);
    bool RoughnessEnabled { get; set; }
    double RoughnessFactor { get; set; }
    ITexture RoughnessTexture { get; }
    void SetRoughnessTexture(string filename);
}

/// <summary>
/// The image-rep forms of the texture setters. They stay out of IMaterial because callers pass
/// null to the file-name forms, which two interface overloads would make ambiguous; each
/// implementation has a public method of the same name taking an IImageRep.
/// </summary>
public static class MaterialImageRepExtensions
{
    public static void SetNormalTexture(this IMaterial material, IImageRep? imageRep) =>
        SetImageRep(material, nameof(SetNormalTexture), imageRep);

    public static void SetRoughnessTexture(this IMaterial material, IImageRep? imageRep) =>
        SetImageRep(material, nameof(SetRoughnessTexture), imageRep);

    private static void SetImageRep(IMaterial material, string setter, IImageRep? imageRep) =>
        material.GetType().GetMethod(setter, [typeof(IImageRep)])!.Invoke(material, [imageRep]);
}

public interface IMaterials
{
    IMaterial[] GetAllMaterials();
    IMaterial Add(string name);
    void AddObserver(IMaterialsObserver observer);
    void RemoveObserver(IMaterialsObserver observer);
    IMaterial Current { get; set; }
}

public interface ITexture : IEntity
{
    void Write(string filename, bool colorize = false);
    IImageRep? ImageRep(bool colorize = false);
    double Height { get; }
    double Width { get; }
    int ImageHeight { get; }
    int ImageWidth { get; }
    void SetSize(double width, double height);
    string FileName { get; }
    gvec4<byte> AverageColor { get; }
}

public interface IImageRep
{
    int BitsPerPixel { get; }
    int Height { get; }
    int Width { get; }
    int RowPadding { get; }
    byte[] GetData();
}

public static class TextureExtensions
{
    /// <summary>Writes the texture's image to the file, replacing a file already there when overwrite is set.</summary>
    public static void Write(this ITexture texture, string filename, bool overwrite)
    {
        if (overwrite) File.Delete(filename);
        texture.Write(filename);
    }
}
