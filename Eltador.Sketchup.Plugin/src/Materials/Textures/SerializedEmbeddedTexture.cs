/*
 * Serializable shapes for an image stored inside the material data: a file name hint plus content
 * held as both raw bytes and base64. ToTextureSource turns the stored image into a
 * FileContentTextureSource for the renderer.
 */
using System.Xml.Serialization;

using Eltador.Cad.Materials;

namespace Eltador.Sketchup.Plugin.Materials.Textures;

[Serializable]
public class SerializedEmbeddedTexture
{
    public string? FilenameHint { get; set; }

    public SerializedEmbeddedContent? Content { get; set; }
}

[Serializable]
public class SerializedEmbeddedContent
{
    private Lazy<byte[]> _lazyByteContent;

    private Lazy<string> _lazyBase64Content;

    /// <summary>
    /// XML serialization skips the bytes and round-trips through Base64Content instead. Setting
    /// either property replaces both lazies, so the other form is converted only on its first read.
    /// </summary>
    [XmlIgnore]
    public required byte[] Content
    {
        get => _lazyByteContent.Value;
        set
        {
            _lazyByteContent = new Lazy<byte[]>(value);
            _lazyBase64Content = new Lazy<string>(() => Convert.ToBase64String(Content));
        }
    }

    public string Base64Content
    {
        get => _lazyBase64Content.Value;
        set
        {
            _lazyBase64Content = new Lazy<string>(value);
            _lazyByteContent = new Lazy<byte[]>(() => Convert.FromBase64String(Base64Content));
        }
    }

    public required BitmapEncoding ImageType { get; set; }
}

public static class SerializedEmbeddedTextureExtensions
{
    public static FileContentTextureSource ToTextureSource(this SerializedEmbeddedTexture serializedEmbeddedTexture)
    {
        // Reading Content here decodes the base64 form on first access when the content was set as
        // base64.
        return new FileContentTextureSource
        {
            FilenameHint = serializedEmbeddedTexture.FilenameHint,
            Content = serializedEmbeddedTexture.Content!.Content,
            ImageType = serializedEmbeddedTexture.Content!.ImageType
        };
    }
}
