/*
 * Stores and reads an asset's id and source kind in a named attribute dictionary on a component
 * definition. Other code uses this to tell asset components apart from ordinary ones. Source kinds
 * are written as fixed strings and mapped back to AssetSourceType when read.
 */
using Eltador.Cad.Assets;
using Eltador.Sketchup.SketchupApi.Sketchup;
using System;

namespace Eltador.Sketchup.Plugin.Assets;
public class AssetAttributeSerializer
{
    public const string DictionaryName = "Eltador.Asset";
    public const string IdKey = "Id";
    public const string SourceKey = "Source";

    private const string RemoteSource = "REMOTE";
    private const string LocalSource = "LOCAL";

    public (Guid AssetId, AssetSourceType AssetSource )? ReadFrom(IComponentDefinition definition)
    {
        // Unlike WriteTo, this passes false. A missing dictionary comes back as null and means the
        // definition is not an asset.
        var metadataDictionary = definition.AttributeDictionary(DictionaryName, false);

        if (metadataDictionary is null)
        {
            return null;
        }

        var assetIdString = metadataDictionary[IdKey];

        // A missing or empty id also means not an asset. A malformed id makes new Guid below throw
        // FormatException.
        if (string.IsNullOrEmpty(assetIdString))
        {
            return null;
        }

        var sourceString = metadataDictionary[SourceKey];
        // A missing source reads as Remote. Any string other than the two constants throws.
        var source = string.IsNullOrEmpty(sourceString) ? AssetSourceType.Remote : ToAssetSourceType(sourceString);

        return (new Guid(assetIdString), source);
    }

    public void WriteTo(IComponentDefinition definition, PlaceableAsset asset)
    {
        var metadataDictionary = definition.AttributeDictionary(DictionaryName, true);

        metadataDictionary[IdKey] = asset.Id.ToString();
        metadataDictionary[SourceKey] = ToSerializedString(asset.AssetSource);
    }

    private string ToSerializedString(AssetSourceType assetSource)
    {
        return assetSource switch
        {
            AssetSourceType.Remote => RemoteSource,
            AssetSourceType.Local => LocalSource,
            _ => throw new ArgumentOutOfRangeException(nameof(assetSource))
        };
    }

    private AssetSourceType ToAssetSourceType(string serializedString)
    {
        return serializedString switch
        {
            RemoteSource => AssetSourceType.Remote,
            LocalSource => AssetSourceType.Local,
            _ => throw new ArgumentOutOfRangeException(nameof(serializedString)),
        };
    }
}
