// Stand-in for the online material library service: its categories and materials (from seed.json)
// kept in memory, the listing filtered by category, search words, new and the kind flags, each
// material's data by revision, and its material package (material.json in a zip, as the views read it).
using System.IO.Compression;
using System.Text;
using Eltador.WebServices.Errors;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using static WebServicesStandIn.Api;

namespace WebServicesStandIn;

internal static class MaterialLibraryService
{
    private const string Root = "/api.material-library.example/v1/";

    public static void Map(WebApplication app, StandInStore store)
    {
        var library = store.Seed["materialLibrary"]!;
        var categories = library["categories"]!.ToObject<List<Category>>()!;
        var materials = library["materials"]!.ToObject<List<LibraryMaterial>>()!.ToDictionary(m => m.Id);

        app.MapGet(Root + "categories", () => Json(categories));
        app.MapGet(Root + "materials", (Guid? category, string? search, bool? @new, bool? natural, bool? smart, bool? own) =>
        {
            var words = (search ?? "").Split(' ', StringSplitOptions.RemoveEmptyEntries);
            return Json(materials.Values
                .Where(m => (category == null || m.CategoryId == category) && (@new != true || m.IsNew)
                    && (natural == null || m.IsNatural == natural) && (smart == null || m.IsSmart == smart) && (own == null || m.IsOwn == own)
                    && words.All(w => m.Name.Contains(w, StringComparison.OrdinalIgnoreCase)))
                .OrderBy(m => m.Name)
                .Select(m => new { m.Id, m.Revision }));
        });
        app.MapGet(Root + "materials/{id:guid}", (Guid id, int? revision) =>
            !materials.TryGetValue(id, out var material)
                ? Error(404, ApiErrorKind.NotFound, $"No material {id}.")
                : revision != null && revision != material.Revision
                    ? Error(404, ApiErrorKind.NotFound, $"Material {id} has no revision {revision}.")
                    : Json(new { material.Id, material.Revision, material.Name, material.CategoryId, material.IsNew, TextureCount = 0 }));
        app.MapGet(Root + "materials/{id:guid}/package", (Guid id) =>
            materials.TryGetValue(id, out var material)
                ? Results.Bytes(Package(material), "application/zip")
                : Error(404, ApiErrorKind.NotFound, $"No material {id}."));
    }

    /// <summary>
    /// A material package holding the material as a plain material of the entry's values: its colour
    /// as the albedo, its roughness and specular as the reflection, its opacity (untinted, a refractive
    /// index of 1.5) as the transparency.
    /// </summary>
    private static byte[] Package(LibraryMaterial material)
    {
        var json = new JObject
        {
            ["$type"] = "DefaultMaterial",
            ["Name"] = material.Name,
            ["Albedo"] = new JObject
            {
                ["$type"] = "ColorAlbedoSettings",
                ["Color"] = Color(material.Color),
            },
            ["Reflection"] = new JObject
            {
                ["Roughness"] = new JObject { ["$type"] = "PlainRoughnessSettings", ["Roughness"] = material.Roughness },
                ["Specular"] = material.Specular,
            },
            ["Transparency"] = new JObject
            {
                ["$type"] = "AlphaTransparencySettings",
                ["Opacity"] = material.Opacity,
                ["TintColor"] = Color([1, 1, 1]),
                ["RefractiveIndex"] = 1.5,
            },
        };
        using var bytes = new MemoryStream();
        using (var zip = new ZipArchive(bytes, ZipArchiveMode.Create))
        using (var writer = new StreamWriter(zip.CreateEntry("material.json").Open(), new UTF8Encoding(false)))
        {
            writer.Write(json.ToString(Formatting.None));
        }
        return bytes.ToArray();

        static JObject Color(double[] rgb) => new()
        {
            ["$type"] = "ExplicitColor",
            ["Color"] = new JObject { ["x"] = rgb[0], ["y"] = rgb[1], ["z"] = rgb[2] },
        };
    }

    private sealed record Category(Guid Id, string Name);

    private sealed record LibraryMaterial(Guid Id, int Revision, string Name, Guid CategoryId, bool IsNew, bool IsNatural, bool IsSmart, bool IsOwn, double[] Color,
        double Roughness, double Specular, double Opacity);
}
