/*
 * Writes materials and textures through the C# API and reads them back through the model's
 * material collection. WriteImage produces a tiny BMP in a temp file to serve as the texture
 * source. The tests delete that file right after setting it, so later reads of size, average
 * colour and pixel data must come from the material's own copy of the image. Further tests cover
 * the physically based workflow, setting and clearing the current material, and the Ruby exception
 * raised for a missing texture file.
 */
using Eltador.Sketchup.SketchupApi.Sketchup;
using GlmSharp;

namespace Eltador.Sketchup.SketchupApi.RubyImpl.Tests;

public class MaterialTests
{
    /// <summary>A 2×1 pixel 24-bit BMP: a red and a blue pixel (rows padded to 4 bytes).</summary>
    private static string WriteImage()
    {
        var path = Path.Combine(Path.GetTempPath(), $"texture-{Guid.NewGuid():N}.bmp");
        // BMP stores each pixel as blue, green, red, so 0,0,255 is the red pixel and 255,0,0 the
        // blue one. The last two zeros pad the 6-byte row to 8 bytes.
        byte[] pixels = [0, 0, 255, 255, 0, 0, 0, 0];
        using var writer = new BinaryWriter(File.Create(path));
        writer.Write("BM"u8);
        // These fields are the file size (the 54 header bytes plus the pixel bytes), a reserved
        // zero, and the offset of the pixel data. The pixels start right after the 14-byte file
        // header and the 40-byte info header.
        writer.Write(54 + pixels.Length); writer.Write(0); writer.Write(54);
        // These are the info header's own size (40), the width 2, the height 1, one colour plane
        // and 24 bits per pixel.
        writer.Write(40); writer.Write(2); writer.Write(1); writer.Write((short)1); writer.Write((short)24);
        // These fields give no compression, the pixel data size, the two resolution fields and
        // zero palette counts.
        writer.Write(0); writer.Write(pixels.Length); writer.Write(2835); writer.Write(2835); writer.Write(0); writer.Write(0);
        writer.Write(pixels);
        return path;
    }

    [Fact]
    public void MaterialsAndTexturesAreWrittenAndReadBack() => Host.Run((_, model) =>
    {
        var material = model.Materials.Add("Brick");
        material.Color = new gvec4<byte>(10, 20, 30, 255);
        material.Alpha = 0.5;
        var path = WriteImage();
        material.SetTexture(path);
        File.Delete(path);
        // Sets the texture's size in model units, which is independent of its 2×1 pixel image
        // size.
        material.Texture.SetSize(1, 0.5);

        var read = model.Materials.GetAllMaterials().Single();
        Assert.Equal("Brick", read.Name);
        Assert.Equal(new gvec4<byte>(10, 20, 30, 255), read.Color);
        // The Alpha of 0.5 set above is reported back as UsesAlpha.
        Assert.True(read.UsesAlpha);
        Assert.Equal(MaterialType.TextureWriter, read.MaterialType);
        Assert.Equal(2, read.Texture.ImageWidth);
        Assert.Equal(1, read.Texture.ImageHeight);
        Assert.Equal(1, read.Texture.Width, 9);
        Assert.Equal(0.5, read.Texture.Height, 9);
        // Worked example: averaging red (255,0,0) and blue (0,0,255) gives 127.5 on the red and
        // blue channels, which reads back as 127.
        Assert.Equal(new gvec4<byte>(127, 0, 127, 255), read.Texture.AverageColor);
        var image = read.Texture.ImageRep()!;
        // Two pixels at 3 bytes each make a 6-byte row, and padding it to 8 bytes gives RowPadding
        // 2.
        Assert.Equal((24, 2, 1, 2), (image.BitsPerPixel, image.Width, image.Height, image.RowPadding));
        Assert.Equal([0, 0, 255, 255, 0, 0, 0, 0], image.GetData());
    });

    [Fact]
    public void PhysicallyBasedValuesSwitchTheWorkflowAndTakeImageReps() => Host.Run((_, model) =>
    {
        var material = model.Materials.Add("Metal");
        // A newly added material starts in the classic workflow.
        Assert.Equal(WorkflowType.Classic, material.Workflow);
        var path = WriteImage();
        material.SetTexture(path);
        File.Delete(path);

        material.MetalnessEnabled = true;
        material.MetallicFactor = 0.8;
        // Reuses the colour texture's image rep as the normal map.
        material.SetNormalTexture(material.Texture.ImageRep());
        material.NormalStyle = NormalStyle.DirectX;

        Assert.Equal(WorkflowType.PhysicallyBased, material.Workflow);
        Assert.True(material.MetalnessEnabled);
        Assert.Equal(0.8, material.MetallicFactor);
        Assert.True(material.NormalEnabled);
        Assert.Equal(NormalStyle.DirectX, material.NormalStyle);
        Assert.Equal(2, material.NormalTexture.ImageWidth);
        // Passing a null path removes the normal map, and NormalEnabled then reads false.
        material.SetNormalTexture((string)null!);
        Assert.False(material.NormalEnabled);
    });

    [Fact]
    public void TheCurrentMaterialIsSetAndCleared() => Host.Run((_, model) =>
    {
        var material = model.Materials.Add("Glass");
        model.Materials.Current = material;
        Assert.Equal(material, model.Materials.Current);
        model.Materials.Current = null!;
        Assert.Null(model.Materials.Current);
    });

    /// <summary>
    /// The failure surfaces as a RubyException from the Ruby side, not as a .NET file exception.
    /// </summary>
    [Fact]
    public void AMissingTextureFileRaisesARubyException() => Host.Run((_, model) =>
        Assert.Throws<Ruby.RubyException>(() => model.Materials.Add("Lost").SetTexture("/nonexistent/texture.bmp")));
}
