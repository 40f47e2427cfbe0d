/*
 * Builds eight separate embedded-data stores, one for each kind of add-on data. Each is a
 * SketchupEmbeddedDataObjects resolved from the container with a configuration that carries its
 * own attribute dictionary name. Each store then reads and writes only the model dictionaries
 * under that name, so the kinds never see each other's entries. Callers reach the stores through
 * read-only properties set once in the constructor.
 */
using Eltador.Cad.EmbeddedData;
using Eltador.Bootstrapping;

namespace Eltador.Sketchup.Plugin.EmbeddedData;

public class SketchupEmbeddedData : ICadEmbeddedData
{
    /// <summary>
    /// Every resolve passes one configuration as a dependency override, and that is how the store's
    /// constructor receives its dictionary name. Two properties given the same configuration would
    /// share dictionaries and see each other's data.
    /// </summary>
    public SketchupEmbeddedData(IServiceProvider container)
    {
        EltadorViews = container.Resolve<SketchupEmbeddedDataObjects>(DependencyOverride.Create(EltadorViewsConfiguration));
        VisualSettingPresets = container.Resolve<SketchupEmbeddedDataObjects>(DependencyOverride.Create(VisualSettingPresetsConfiguration));
        CollaborationIssues = container.Resolve<SketchupEmbeddedDataObjects>(DependencyOverride.Create(CollaborationIssuesConfiguration));
        SiteContextConfiguration = container.Resolve<SketchupEmbeddedDataObjects>(DependencyOverride.Create(SiteContextConfigurationConfiguration));
        SiteContextData = container.Resolve<SketchupEmbeddedDataObjects>(DependencyOverride.Create(SiteContextDataConfiguration));
        BuildingPerformance = container.Resolve<SketchupEmbeddedDataObjects>(DependencyOverride.Create(BuildingPerformanceConfiguration));
        RoomDetection = container.Resolve<SketchupEmbeddedDataObjects>(DependencyOverride.Create(RoomDetectionConfiguration));
        LightPresets = container.Resolve<SketchupEmbeddedDataObjects>(DependencyOverride.Create(LightPresetsConfiguration));
    }

    /// <summary>
    /// Assigned only in the constructor, so each property keeps the same store for the life of this
    /// object.
    /// </summary>
    public ICadEmbeddedDataObjects EltadorViews { get; }

    public ICadEmbeddedDataObjects VisualSettingPresets { get; }
    
    public ICadEmbeddedDataObjects CollaborationIssues { get; }

    public ICadEmbeddedDataObjects SiteContextConfiguration { get; }
    
    public ICadEmbeddedDataObjects SiteContextData { get; }
    
    public ICadEmbeddedDataObjects BuildingPerformance { get; }
    
    public ICadEmbeddedDataObjects RoomDetection { get; }
    
    public ICadEmbeddedDataObjects LightPresets { get; }

    /// <summary>
    /// Each access builds a fresh configuration. The name is the base dictionary name, and scoped
    /// entries live in dictionaries named base name, then '*', then the scope. Changing a name here
    /// hides data already saved in models under the old name, because the stores filter
    /// dictionaries by it.
    /// </summary>
    private static EmbeddedDataObjectConfiguration EltadorViewsConfiguration => new()
    {
        DictionaryName = "Eltador.EmbeddedEltadorViews",
    };

    private static EmbeddedDataObjectConfiguration VisualSettingPresetsConfiguration => new()
    {
        DictionaryName = "Eltador.EmbeddedSettings",
    };

    private static EmbeddedDataObjectConfiguration CollaborationIssuesConfiguration => new()
    {
        DictionaryName = "Eltador.EmbeddedCollaborationIssues",
    };

    /// <summary>
    /// The stored name differs from the property name, and only the stored name matters for finding
    /// existing data.
    /// </summary>
    private static EmbeddedDataObjectConfiguration SiteContextConfigurationConfiguration => new()
    {
        DictionaryName = "Eltador.SiteModelConfiguration",
    };

    private static EmbeddedDataObjectConfiguration SiteContextDataConfiguration => new()
    {
        DictionaryName = "Eltador.SiteModelData",
    };
    
    private static EmbeddedDataObjectConfiguration BuildingPerformanceConfiguration => new()
    {
        DictionaryName = "Eltador.BuildingPerformance",
    };
    
    private static EmbeddedDataObjectConfiguration RoomDetectionConfiguration => new()
    {
        DictionaryName = "Eltador.RoomDetection",
    };
    
    private static EmbeddedDataObjectConfiguration LightPresetsConfiguration => new()
    {
        DictionaryName = "Eltador.LightPresets",
    };
}
