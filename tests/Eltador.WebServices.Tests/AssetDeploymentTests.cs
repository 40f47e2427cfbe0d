/*
 * Exercises the asset-deployment clients for assets, variants, render assets, categories,
 * languages and access codes against the shared server, all through the same endpoint. Most
 * clients are built from fixture.Providers with the token user-a, while AccessCodeApiClient takes
 * the bare HTTP provider. The expected counts follow the server's data: three assets, seven
 * variants and a furniture category with a German name.
 */
using System.Globalization;
using Eltador.AssetDeployment2;
using Eltador.AssetDeployment2.Client;
using Eltador.AssetDeployment2.Dto.Assets;
using Eltador.AssetDeployment2.Dto.Categories;
using Eltador.AssetDeployment2.Dto.Variants;
using Eltador.WebServices.Errors;

namespace Eltador.WebServices.Tests;

public class AssetDeploymentTests(StandInFixture fixture) : IClassFixture<StandInFixture>
{
    /// <summary>
    /// Ids of a category and a tag in the server's data, used as keys into the hit dictionaries and
    /// the translations.
    /// </summary>
    private static readonly Guid Furniture = Guid.Parse("20000000-0000-0000-0000-000000000001");
    private static readonly Guid Wood = Guid.Parse("30000000-0000-0000-0000-000000000001");

    private IWebServiceEndpoint Endpoint => fixture.Endpoints.UseAssetDeploymentEndpoint();

    [Fact]
    public async Task AssetQueryCountsHitsOfTheMatchingAssets()
    {
        var client = new AssetApiClient(fixture.Providers("user-a"), Endpoint);
        // The term is lower case while the German name checked later is capitalized, so the match
        // here does not depend on case; CHAIR below is the same case in reverse.
        var filter = new FilterAssetRequest { Category = new FilterCategoryRequest { Name = new SearchTerm { Text = "möbel" } } };
        var result = await client.QueryAsync(filter, new PageOptions { PageSize = 10 });

        // TagHits and CategoryHits count hits rather than assets: the wood tag has 3 hits although
        // only 2 assets match.
        Assert.Equal(2, result.TotalCount);
        Assert.Equal(3, result.TagHits[Wood]);
        Assert.Equal(2, result.CategoryHits[Furniture]);
        // With no filter, PageOptions.LoadAll returns all three assets.
        Assert.Equal(3, (await client.QueryAsync(PageOptions.LoadAll)).Values.Count);
    }

    [Fact]
    public async Task FilterPageAndKeysFollowTheFilter()
    {
        var variants = new VariantApiClient(fixture.Providers("user-a"), Endpoint);
        Assert.Equal(3, (await variants.FilterAsync(new FilterVariantRequest { Name = new SearchTerm { Text = "CHAIR" } })).Count);
        Assert.Equal(2, (await variants.FilterAsync(new FilterVariantRequest { Attributes = VariantAttributes.CustomizableLight })).Count);

        // PageIndex counts from 0. Page 1 of size 2 holds items 2 and 3 of the 7, so its first
        // value equals element 2 of GetAllAsync.
        var page = await variants.PageAsync(new PageOptions { PageIndex = 1, PageSize = 2 });
        Assert.Equal((2, 7), (page.Values.Count, page.TotalCount));
        Assert.Equal(page.Values.First().Guid, (await variants.GetAllAsync()).ElementAt(2).Guid);

        var assets = new AssetApiClient(fixture.Providers("user-a"), Endpoint);
        // Exactly one asset is in the Deprecated state.
        var keys = await assets.GetKeysAsync(new FilterAssetRequest { State = DeploymentState.Deprecated });
        Assert.Equal([Guid.Parse("60000000-0000-0000-0000-000000000003")], keys);
        // Filtering by client version 26.0 drops the asset ending in 2 and leaves 2 of the 3
        // assets.
        var forOldClient = await assets.GetKeysAsync(new FilterAssetRequest { EltadorClientVersion = new EltadorClientVersion(new Version(26, 0)) });
        Assert.DoesNotContain(Guid.Parse("60000000-0000-0000-0000-000000000002"), forOldClient);
        Assert.Equal(2, forOldClient.Count);
        // The render asset carries its variants, 3 here.
        var render = await new RenderAssetApiClient(fixture.Providers("user-a"), Endpoint).GetAsync(Guid.Parse("60000000-0000-0000-0000-000000000001"));
        Assert.Equal(3, render.Variants.Count);
    }

    [Fact]
    public async Task LocalizationsHoldTheTermsAndTranslations()
    {
        var localizations = await new CategoryApiClient(fixture.Providers("user-a"), Endpoint).GetLocalizationsAsync();
        Assert.Contains(new CultureInfo("de-DE"), localizations.Languages);
        // Category localizations hold a single term, the category-name term. Translations are
        // looked up by term Guid, then item Guid, then culture name.
        Assert.Equal(TranslationTerms.CategoryName.Guid, Assert.Single(localizations.Terms).Guid);
        Assert.Equal("Möbel", localizations.Translations[TranslationTerms.CategoryName.Guid][Furniture]["de-DE"]);

        var assetTerms = await new AssetApiClient(fixture.Providers("user-a"), Endpoint).GetLocalizationsAsync();
        // The variant-description term has 7 entries, matching the 7 variants paged above.
        Assert.Equal(7, assetTerms.Translations[TranslationTerms.VariantDescription.Guid].Count);
    }

    [Fact]
    public async Task LanguagesAreFoundByCultureAndGuid()
    {
        var client = new LanguageApiClient(fixture.Providers("user-a"), Endpoint);
        var german = await client.GetAsync(new CultureInfo("de-DE"));
        Assert.Equal("German", german.Name);
        Assert.Equal(german.Guid, (await client.GetAsync(german.Guid)).Guid);
        // Both requested cultures are found.
        Assert.Equal(2, (await client.GetRangeAsync([new CultureInfo("en-US"), new CultureInfo("fr-FR")])).Count);

        // An unknown Guid fails with FilterNotFound, while an unknown culture fails with NotFound.
        var missing = await Assert.ThrowsAsync<ApiClientException>(() => client.GetAsync(Guid.NewGuid()));
        Assert.Equal(ApiErrorKind.FilterNotFound, missing.Error.Kind);
        var unknownCulture = await Assert.ThrowsAsync<ApiClientException>(() => client.GetAsync(new CultureInfo("ja-JP")));
        Assert.Equal(ApiErrorKind.NotFound, unknownCulture.Error.Kind);
    }

    [Fact]
    public async Task AccessCodeStateTellsValidCodes()
    {
        // Access-code checks go out through the plain HTTP provider, without a token provider.
        var client = new AccessCodeApiClient(fixture.Http, Endpoint);
        Assert.True((await client.GetStateAsync("BETA-2026")).IsValid);
        Assert.False((await client.GetStateAsync("guess")).IsValid);
    }
}
