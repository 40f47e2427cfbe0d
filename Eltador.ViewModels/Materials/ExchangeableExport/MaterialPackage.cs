using System.IO.Compression;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;
using Eltador.Cad.Materials;
using Eltador.Materials.Textures;

namespace Eltador.ViewModels.Materials.ExchangeableExport;

/// <summary>
/// A material package (.matpkg): a zip holding the material's settings as JSON (material.json) and
/// the image files its textures read (textures/), which the JSON names by their entry.
/// </summary>
public static class MaterialPackage
{
    private const string MaterialEntry = "material.json";
    private const string TextureFolder = "textures/";

    private static readonly JsonSerializerOptions Options = new()
    {
        IncludeFields = true,
        TypeInfoResolver = new DefaultJsonTypeInfoResolver { Modifiers = { AddMaterialKinds } },
    };

    /// <summary>Writes the material; each texture image, read from a file or given as the file's content, goes into the package as a file.</summary>
    public static async Task WriteAsync(Material material, string packagePath)
    {
        var files = new Dictionary<string, byte[]>();
        var packed = Rewrite(material, source =>
        {
            var (name, content) = source switch
            {
                FilepathTextureSource { Filepath: var path } when File.Exists(path) => (Path.GetFileName(path), File.ReadAllBytes(path)),
                FileContentTextureSource file => (Path.GetFileNameWithoutExtension(file.FilenameHint) + file.ImageType.ToFileExtension(), file.Content),
                _ => (null, null),
            };
            if (content is null)
            {
                return source;
            }
            var entry = TextureFolder + files.Count + "_" + name;
            files[entry] = content;
            return new FilepathTextureSource { Filepath = entry, FilenameHint = source.FilenameHint };
        });

        await using var stream = File.Create(packagePath);
        using var zip = new ZipArchive(stream, ZipArchiveMode.Create);
        await using (var json = zip.CreateEntry(MaterialEntry).Open())
        {
            await JsonSerializer.SerializeAsync(json, packed, Options);
        }
        foreach (var (entry, content) in files)
        {
            await using var file = zip.CreateEntry(entry).Open();
            await file.WriteAsync(content);
        }
    }

    /// <summary>
    /// Reads the material and writes its texture files into the folder; a file that is already there
    /// is overwritten only when <paramref name="confirmOverwrite"/> agrees, otherwise the one there is used.
    /// </summary>
    public static async Task<Material> ReadAsync(string packagePath, string textureDirectory, Func<string, Task<bool>> confirmOverwrite)
    {
        using var zip = ZipFile.OpenRead(packagePath);
        var materialEntry = zip.GetEntry(MaterialEntry) ?? throw new InvalidDataException($"{packagePath} holds no {MaterialEntry}.");
        Material material;
        await using (var json = materialEntry.Open())
        {
            material = await JsonSerializer.DeserializeAsync<Material>(json, Options)
                ?? throw new InvalidDataException($"{packagePath} holds no material.");
        }

        var targets = new Dictionary<string, string>();
        foreach (var entry in zip.Entries.Where(e => e.FullName.StartsWith(TextureFolder, StringComparison.Ordinal) && e.Name.Length > 0))
        {
            Directory.CreateDirectory(textureDirectory);
            var target = Path.Combine(textureDirectory, entry.Name[(entry.Name.IndexOf('_') + 1)..]);
            if (!File.Exists(target) || await confirmOverwrite(target))
            {
                entry.ExtractToFile(target, overwrite: true);
            }
            targets[entry.FullName] = target;
        }
        return Rewrite(material, source => source is FilepathTextureSource { Filepath: var entryName } file && targets.TryGetValue(entryName, out var target)
            ? file with { Filepath = target }
            : source);
    }

    /// <summary>The material with each texture's image source replaced.</summary>
    private static Material Rewrite(Material material, Func<TextureSource, TextureSource> replace)
    {
        var copy = JsonSerializer.Deserialize<Material>(JsonSerializer.Serialize(material, Options), Options)!;
        Visit(copy);
        return copy;

        void Visit(object? node)
        {
            if (node is null || node is string || node.GetType().IsPrimitive || node.GetType().IsEnum || node.GetType().IsValueType)
            {
                return;
            }
            foreach (var property in node.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (property.GetIndexParameters().Length > 0 || !property.CanWrite)
                {
                    continue;
                }
                var value = property.GetValue(node);
                if (value is TextureSource source)
                {
                    property.SetValue(node, replace(source));
                }
                else if (value is not null && property.PropertyType.Namespace == typeof(Material).Namespace)
                {
                    Visit(value);
                }
            }
        }
    }

    /// <summary>Names the kind of each abstract material part ($type), so the JSON reads back into the same classes.</summary>
    private static void AddMaterialKinds(JsonTypeInfo typeInfo)
    {
        if (typeInfo.Type.Namespace == "GlmSharp")
        {
            // Vectors and matrices keep only their components.
            foreach (var property in typeInfo.Properties.Where(p => p.AttributeProvider is PropertyInfo).ToList())
            {
                typeInfo.Properties.Remove(property);
            }
            return;
        }
        if (!typeInfo.Type.IsAbstract || typeInfo.Type.Namespace != typeof(Material).Namespace)
        {
            return;
        }
        var kinds = typeof(Material).Assembly.GetTypes().Where(t => !t.IsAbstract && typeInfo.Type.IsAssignableFrom(t)).ToList();
        if (kinds.Count == 0)
        {
            return;
        }
        typeInfo.PolymorphismOptions = new JsonPolymorphismOptions();
        foreach (var type in kinds)
        {
            typeInfo.PolymorphismOptions.DerivedTypes.Add(new JsonDerivedType(type, type.Name));
        }
    }
}
