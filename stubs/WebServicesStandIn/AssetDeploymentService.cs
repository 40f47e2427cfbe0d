// Stand-in for the asset deployment service: the read-only asset catalogue of seed.json
// (assets with their variants, categories, tags, content providers, access groups, languages),
// filtered, paged (at most maxPageSize per page) and localized as the clients ask, and a plain page of it
// standing in for the online catalogue's web page.
using System.Globalization;
using Eltador.AssetDeployment2;
using Eltador.AssetDeployment2.Dto.AccessGroups;
using Eltador.AssetDeployment2.Dto.Assets;
using Eltador.AssetDeployment2.Dto.Categories;
using Eltador.AssetDeployment2.Dto.ContentProviders;
using Eltador.AssetDeployment2.Dto.Tags;
using Eltador.AssetDeployment2.Dto.Variants;
using Eltador.Authoring.Common.Dtos.Localizations;
using Eltador.Localization.Dto;
using Eltador.Localization.Dto.Groups;
using Eltador.Localization.Dto.Languages;
using Eltador.WebServices;
using Eltador.WebServices.Errors;
using Eltador.WebServices.Filters;
using Eltador.WebServices.Options;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using static WebServicesStandIn.Api;

namespace WebServicesStandIn;

/// <summary>
/// AssetCatalogue reads the seed's lists once with the shared serializer settings, sets each
/// variant's AssetGuid to its asset and keeps the optional minimum client versions. Its Match
/// overloads treat a null filter or null field as matching everything and check nested filters
/// against the related lists. AssetDeploymentService maps paged and keys endpoints for each list
/// through MapReadOnly, plus an asset query adding tag and category hit counts, localizations,
/// language lookups and an access code check. Page reads pageIndex and pageSize from the query,
/// where a pageSize of 0 or less returns every match and a larger one is capped at MaxPageSize.
/// </summary>
public sealed class AssetCatalogue
{
    public AssetCatalogue(JObject seed)
    {
        var serializer = JsonSerializer.Create(Settings);
        List<T> Read<T>(string name) => seed[name]!.ToObject<List<T>>(serializer)!;
        Languages = Read<LanguageResponse>("languages");
        Categories = Read<CategoryResponse>("categories");
        Tags = Read<TagResponse>("tags");
        ContentProviders = Read<ContentProviderResponse>("contentProviders");
        AccessGroups = Read<AccessGroupResponse>("accessGroups");
        Assets = Read<AssetResponse>("assets");
        MaxPageSize = (int)seed["maxPageSize"]!;
        MinimumClientVersions = seed["assets"]!.Where(a => a["MinimumClientVersion"] != null)
            .ToDictionary(a => (Guid)a["Guid"]!, a => Version.Parse((string)a["MinimumClientVersion"]!));
        foreach (var asset in Assets)
        foreach (var variant in asset.Variants)
            variant.AssetGuid = asset.Guid;
    }

    public List<LanguageResponse> Languages { get; }
    public List<CategoryResponse> Categories { get; }
    public List<TagResponse> Tags { get; }
    public List<ContentProviderResponse> ContentProviders { get; }
    public List<AccessGroupResponse> AccessGroups { get; }
    public List<AssetResponse> Assets { get; }
    public int MaxPageSize { get; }

    /// <summary>
    /// Assets that only clients of this version or newer may see.
    /// </summary>
    public Dictionary<Guid, Version> MinimumClientVersions { get; }

    public IEnumerable<VariantResponse> Variants => Assets.SelectMany(asset => asset.Variants);

    public IEnumerable<RenderAssetResponse> RenderAssets => Assets.Select(asset => new RenderAssetResponse
    {
        Guid = asset.Guid, PackageUrl = asset.PackageUrl, EditingRevision = asset.EditingRevision,
        AuthoringRevision = asset.AuthoringRevision,
        Variants = asset.Variants.Select(v => new RenderVariantResponse { Guid = v.Guid, Attributes = v.Attributes, Order = v.Order }).ToList()
    });

    public bool Match(FilterLanguageRequest? f, LanguageResponse l) => f == null || Ids(f, l.Guid) && In(f.Culture, l.Culture.Name);

    public bool Match(FilterCategoryRequest? f, CategoryResponse c) =>
        f == null || Ids(f, c.Guid) && Text(f.Name, c.Name) && InLanguage(f.Language, c.Name);

    public bool Match(FilterTagRequest? f, TagResponse t) =>
        f == null || Ids(f, t.Guid) && Text(f.Name, t.Name) && InLanguage(f.Language, t.Name);

    public bool Match(FilterContentProviderRequest? f, ContentProviderResponse c) => f == null || Ids(f, c.Guid) && Text(f.Name, c.Name);

    public bool Match(FilterAccessGroupRequest? f, AccessGroupResponse g) =>
        f == null || Ids(f, g.Guid) && Text(f.Name, g.Name) && In(f.AccessCode, g.AccessCode);

    public bool Match(FilterVariantRequest? f, VariantResponse v) =>
        f == null || Ids(f, v.Guid) && Text(f.Name, v.Name) && Text(f.Description, v.Description) && InLanguage(f.Language, v.Name)
        && (f.Attributes == null || (v.Attributes & f.Attributes) == f.Attributes)
        && (f.Tag == null || Tags.Any(t => v.TagGuids.Contains(t.Guid) && Match(f.Tag, t)))
        && (f.Asset == null || Assets.Any(a => a.Guid == v.AssetGuid && Match(f.Asset, a)));

    public bool Match(FilterAssetRequest? f, AssetResponse a) =>
        f == null || Ids(f, a.Guid) && In(f.State, a.State) && (!f.WithAccessGroupOnly || a.AccessGroupGuids.Count > 0)
        && (f.EltadorClientVersion == null || !MinimumClientVersions.TryGetValue(a.Guid, out var minimum) || f.EltadorClientVersion.Version >= minimum)
        && (f.Category == null || Categories.Any(c => c.Guid == a.CategoryGuid && Match(f.Category, c)))
        && (f.ContentProvider == null || ContentProviders.Any(c => c.Guid == a.ContentProviderGuid && Match(f.ContentProvider, c)))
        && (f.AccessGroup == null || AccessGroups.Any(g => a.AccessGroupGuids.Contains(g.Guid) && Match(f.AccessGroup, g)))
        && (f.Variant == null || a.Variants.Any(v => Match(f.Variant, v)));

    private static bool Ids(FilterRequest f, Guid guid) => In(f.Guids, guid);

    private static bool In<T>(OneOrMany<T>? set, T value) => set == null || set.Contains(value);

    private static bool Text(SearchTerm? term, string? value) =>
        term == null || value != null && (term.Mode == SearchTermMode.Exact
            ? string.Equals(value, term.Text, StringComparison.OrdinalIgnoreCase)
            : value.Contains(term.Text, StringComparison.OrdinalIgnoreCase));

    private static bool Text(SearchTerm? term, LocalizedString? value) =>
        term == null || value != null && value.Values.Any(text => Text(term, text));

    /// <summary>
    /// The text has a translation in one of the languages the filter matches.
    /// </summary>
    private bool InLanguage(FilterLanguageRequest? f, LocalizedString? value) =>
        f == null || value != null && Languages.Any(l => Match(f, l) && value.ContainsKey(l.Culture.Name));
}

internal static class AssetDeploymentService
{
    private const string Root = "/api2.assetservice.example/assetdeployment2/v2/";

    public static void Map(WebApplication app, StandInStore store)
    {
        var catalogue = store.Catalogue;
        // The online catalogue's page that the asset libraries show (ELTADOR_COSMOS_URL points at it): its variants by name.
        app.MapGet("/cosmos.vendor.example/", () => Results.Content("<html><head><title>Asset catalogue</title></head><body>"
            + string.Concat(catalogue.Variants.Select(v => $"<p>{System.Net.WebUtility.HtmlEncode(v.Name.GetValueOrDefault("en-US"))}</p>")) + "</body></html>", "text/html"));
        MapReadOnly<AssetResponse, FilterAssetRequest>(app, "assets", catalogue.MaxPageSize, () => catalogue.Assets, catalogue.Match);
        MapReadOnly<RenderAssetResponse, FilterAssetRequest>(app, "render-assets", catalogue.MaxPageSize, () => catalogue.RenderAssets,
            (f, r) => catalogue.Match(f, catalogue.Assets.First(a => a.Guid == r.Guid)));
        MapReadOnly<VariantResponse, FilterVariantRequest>(app, "variants", catalogue.MaxPageSize, () => catalogue.Variants, catalogue.Match);
        MapReadOnly<CategoryResponse, FilterCategoryRequest>(app, "categories", catalogue.MaxPageSize, () => catalogue.Categories, catalogue.Match);
        MapReadOnly<TagResponse, FilterTagRequest>(app, "tags", catalogue.MaxPageSize, () => catalogue.Tags, catalogue.Match);
        MapReadOnly<ContentProviderResponse, FilterContentProviderRequest>(app, "content-providers", catalogue.MaxPageSize, () => catalogue.ContentProviders, catalogue.Match);
        MapReadOnly<AccessGroupResponse, FilterAccessGroupRequest>(app, "access-groups", catalogue.MaxPageSize, () => catalogue.AccessGroups, catalogue.Match);
        MapReadOnly<LanguageResponse, FilterLanguageRequest>(app, "languages", catalogue.MaxPageSize, () => catalogue.Languages, catalogue.Match);

        app.MapPost(Root + "assets/filtered/query", async Task<IResult> (HttpContext context) =>
        {
            var filter = await context.BodyAsync<FilterAssetRequest?>();
            var assets = catalogue.Assets.Where(a => catalogue.Match(filter, a)).ToList();
            var page = Page(context, assets, new QueryAssetResponse(), catalogue.MaxPageSize);
            page.TagHits = catalogue.Tags.ToDictionary(t => t.Guid, t => assets.SelectMany(a => a.Variants).Count(v => v.TagGuids.Contains(t.Guid)));
            page.CategoryHits = catalogue.Categories.ToDictionary(c => c.Guid, c => assets.Count(a => a.CategoryGuid == c.Guid));
            return Json(page);
        });
        app.MapGet(Root + "assets/localizations", () => Json(Localizations(catalogue, catalogue.Variants.SelectMany(v => new[]
        {
            (TranslationTerms.VariantName, v.Guid, v.Name), (TranslationTerms.VariantDescription, v.Guid, v.Description)
        }), TranslationTerms.VariantGroup)));
        app.MapGet(Root + "categories/localizations", () => Json(Localizations(catalogue,
            catalogue.Categories.Select(c => (TranslationTerms.CategoryName, c.Guid, c.Name)), TranslationTerms.CategoryGroup)));
        app.MapGet(Root + "tags/localizations", () => Json(Localizations(catalogue,
            catalogue.Tags.Select(t => (TranslationTerms.TagName, t.Guid, t.Name)), TranslationTerms.TagGroup)));

        app.MapGet(Root + "languages/{culture}", (string culture) =>
            catalogue.Languages.FirstOrDefault(l => l.Culture.Name.Equals(culture, StringComparison.OrdinalIgnoreCase)) is { } language
                ? Json(language)
                : Error(404, ApiErrorKind.NotFound, $"No language {culture}."));
        app.MapPost(Root + "languages/filtered/range", async Task<IResult> (HttpContext context) =>
        {
            var cultures = await context.BodyAsync<CultureInfo[]>();
            return Json(catalogue.Languages.Where(l => cultures.Contains(l.Culture)).ToList());
        });
        app.MapGet(Root + "access-groups/state", (string? accessCode) =>
            Json(new AccessCodeStateResponse { IsValid = accessCode != null && catalogue.AccessGroups.Any(g => g.AccessCode == accessCode) }));
    }

    private static void MapReadOnly<T, TFilter>(WebApplication app, string name, int maxPageSize, Func<IEnumerable<T>> items,
        Func<TFilter?, T, bool> match) where T : IGuid where TFilter : class
    {
        async Task<List<T>> Matching(HttpContext context)
        {
            var filter = await context.BodyAsync<TFilter?>();
            return items().Where(item => match(filter, item)).ToList();
        }

        app.MapPost(Root + name + "/paged", async Task<IResult> (HttpContext context) =>
            Json(Page(context, await Matching(context), new PaginationResult<T>(), maxPageSize)));
        app.MapPost(Root + name + "/filtered/keys", async Task<IResult> (HttpContext context) =>
            Json((await Matching(context)).Select(item => item.Guid).ToList()));
    }

    /// <summary>
    /// The page that pageIndex and pageSize ask for; pageSize 0 or less means all, and a page
    /// holds at most maxPageSize values.
    /// </summary>
    private static TPage Page<T, TPage>(HttpContext context, List<T> matching, TPage page, int maxPageSize) where TPage : PaginationResult<T>
    {
        int.TryParse(context.Request.Query["pageIndex"], out var pageIndex);
        int.TryParse(context.Request.Query["pageSize"], out var pageSize);
        pageSize = pageSize <= 0 ? matching.Count : Math.Min(pageSize, maxPageSize);
        page.Values = matching.Skip(pageIndex * pageSize).Take(pageSize).ToList();
        (page.PageIndex, page.PageSize, page.TotalCount) = (pageIndex, pageSize, matching.Count);
        return page;
    }

    private static LocalizationResponse Localizations(AssetCatalogue catalogue,
        IEnumerable<(Eltador.Localization.Dto.Terms.TermResponse Term, Guid Item, LocalizedString Text)> texts, TermGroupResponse group)
    {
        var translations = new LocalizedCollection();
        foreach (var (term, item, text) in texts.Where(t => t.Text != null))
        {
            if (!translations.TryGetValue(term.Guid, out var items))
                translations[term.Guid] = items = new Dictionary<Guid, LocalizedString>();
            items[item] = text;
        }
        return new LocalizationResponse
        {
            Languages = catalogue.Languages.Select(l => l.Culture).ToList(), Terms = group.Terms, Translations = translations
        };
    }
}
