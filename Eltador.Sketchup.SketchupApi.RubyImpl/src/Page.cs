/*
 * Wraps one saved scene view. Its flags and settings are read and written through Ruby method
 * calls on each property access, with no caching. Apply first fetches the page's model. It then
 * applies, in this order and each only when its use flag is set, the axes, camera, hidden
 * entities, layer and folder visibility, shadow settings, style and rendering options. The list
 * getters wrap each element through Create and drop those that come back null. Method ids used
 * often are cached in static fields at the end of the class.
 */
using Eltador.Ruby;
using Eltador.Sketchup.SketchupApi.Sketchup;
using System.Linq;

namespace Eltador.Sketchup.SketchupApi.RubyImpl.Sketchup;

internal class Page : Entity, IPage
{
  internal Page(RubyValue value) : base(value)
  {
  }

  public string Name
  {
    get => (string)Ruby.RubyApi.rb_funcallv(Value, RubyId.GetIdByString("name"));
    set => Ruby.RubyApi.rb_funcallv(Value, RubyId.GetIdByString("name="), value);
  }
  public bool UseAxes
  {
    get => (bool)Ruby.RubyApi.rb_funcallv(Value, RubyId.GetIdByString("use_axes?"));
    set => Ruby.RubyApi.rb_funcallv(Value, RubyId.GetIdByString("use_axes="), value);
  }
  public bool UseCamera
  {
    get => (bool)Ruby.RubyApi.rb_funcallv(Value, RubyId.GetIdByString("use_camera?"));
    set => Ruby.RubyApi.rb_funcallv(Value, RubyId.GetIdByString("use_camera="), value);
  }
  public ICamera Camera => new Camera(Ruby.RubyApi.rb_funcallv(Value, RubyId.GetIdByString("camera")));
  public bool UseHiddenGeometry
  {
    get => (bool)Ruby.RubyApi.rb_funcallv(Value, RubyId.GetIdByString("use_hidden_geometry?"));
    set => Ruby.RubyApi.rb_funcallv(Value, RubyId.GetIdByString("use_hidden_geometry="), value);
  }
  public bool UseHiddenObjects
  {
    get => (bool)Ruby.RubyApi.rb_funcallv(Value, RubyId.GetIdByString("use_hidden_objects?"));
    set => Ruby.RubyApi.rb_funcallv(Value, RubyId.GetIdByString("use_hidden_objects="), value);
  }
  public IEntity[] GetHiddenEntities()
  {
    var array = Ruby.RubyApi.rb_funcallv(Value, RubyId.GetIdByString("hidden_entities"));
    // A nil result gives an empty array. Elements for which Create returns null are dropped, so
    // the result can be shorter than the Ruby array.
    return array != RubyValue.Nil ? ((RubyValue[])array).Select(Create<IEntity>).Where(v => v != null).ToArray() : [];
  }

  public bool UseHiddenLayers
  {
    get => (bool)Ruby.RubyApi.rb_funcallv(Value, RubyId.GetIdByString("use_hidden_layers?"));
    set => Ruby.RubyApi.rb_funcallv(Value, RubyId.GetIdByString("use_hidden_layers="), value);
  }

  public ILayer[] GetHiddenLayers()
  {
    // Reads the page's layers list, the same list Apply treats as the set of layers to hide; nil
    // gives an empty array.
    var ids = Ruby.RubyApi.rb_funcallv(Value, IdLayers);
    return ids != RubyValue.Nil ? ((RubyValue[])ids).Select(Create<ILayer>).Where(v => v != null).ToArray() : [];
  }

  public ILayerFolder[] GetHiddenLayerFolders()
  {
    var ids = Ruby.RubyApi.rb_funcallv(Value, RubyId.GetIdByString("layer_folders"));
    return ids != RubyValue.Nil ? ((RubyValue[])ids).Select(Create<ILayerFolder>).Where(v => v != null).ToArray() : [];
  }

  public bool UseRenderingOptions
  {
    get => (bool)Ruby.RubyApi.rb_funcallv(Value, RubyId.GetIdByString("use_rendering_options?"));
    set => Ruby.RubyApi.rb_funcallv(Value, RubyId.GetIdByString("use_rendering_options="), value);
  }
  public IRenderingOptions RenderingOptions => Create<IRenderingOptions>(Ruby.RubyApi.rb_funcallv(Value, RubyId.GetIdByString("rendering_options")));
  public bool UseShadowInfo
  {
    get => (bool)Ruby.RubyApi.rb_funcallv(Value, RubyId.GetIdByString("use_shadow_info?"));
    set => Ruby.RubyApi.rb_funcallv(Value, RubyId.GetIdByString("use_shadow_info="), value);
  }
  public IShadowInfo ShadowInfo => Create<IShadowInfo>(Ruby.RubyApi.rb_funcallv(Value, RubyId.GetIdByString("shadow_info")));
  
  public bool UseEnvironment
  {
    get => (bool)Ruby.RubyApi.rb_funcallv(Value, RubyId.GetIdByString("use_environment?"));
    set => Ruby.RubyApi.rb_funcallv(Value, RubyId.GetIdByString("use_environment="), value);
  }

  public IEnvironment Environment
  {
    get => Create<IEnvironment>(Ruby.RubyApi.rb_funcallv(Value, RubyId.GetIdByString("environment")));
    // Any value that is not this layer's Environment, including null, passes nil to environment=.
    set => Ruby.RubyApi.rb_funcallv(Value, RubyId.GetIdByString("environment="), value is Environment environment ? environment.Value : RubyValue.Nil);
  }

  public bool UseSectionPlanes
  {
    get => (bool)Ruby.RubyApi.rb_funcallv(Value, RubyId.GetIdByString("use_section_planes?"));
    set => Ruby.RubyApi.rb_funcallv(Value, RubyId.GetIdByString("use_section_planes="), value);
  }

  public bool UseStyle
  {
    get => (bool)Ruby.RubyApi.rb_funcallv(Value, RubyId.GetIdByString("use_style?"));
    set => Ruby.RubyApi.rb_funcallv(Value, RubyId.GetIdByString("use_style="), value);
  }

  public double TransitionTime
  {
    get => (double)Ruby.RubyApi.rb_funcallv(Value, RubyId.GetIdByString("transition_time"));
    set => Ruby.RubyApi.rb_funcallv(Value, RubyId.GetIdByString("transition_time="), value);
  }

  public void Apply()
  {
    // Copies every key of an options object to another through [] and []=, skipping names in
    // excludedKeys. Keys are cast to string before the exact, case-sensitive Contains check, so
    // the source keys must be strings.
    static void CopyAllKeys(RubyValue source, RubyValue target, string[] excludedKeys)
    {
      foreach (var key in ((RubyValue[])Ruby.RubyApi.rb_funcallv(source, RubyId.GetIdByString("keys")))
        .Select(k => (string)k))
      {
        if (excludedKeys.Contains(key))
          continue;

        var value = Ruby.RubyApi.rb_funcallv(source, IdGetItem, key);
        Ruby.RubyApi.rb_funcallv(target, IdSetItem, key, value);
      }
    }

    // Every change below goes to the page's own model, never to any other.
    var model = Ruby.RubyApi.rb_funcallv(
      Value,
      RubyId.GetIdByString("model"));

    if (UseAxes)
    {
      var sourceAxes = Ruby.RubyApi.rb_funcallv(
        Value,
        RubyId.GetIdByString("axes"));
      var origin = Ruby.RubyApi.rb_funcallv(
        sourceAxes,
        RubyId.GetIdByString("origin"));
      var xAxis = Ruby.RubyApi.rb_funcallv(
        sourceAxes,
        RubyId.GetIdByString("xaxis"));
      var yAxis = Ruby.RubyApi.rb_funcallv(
        sourceAxes,
        RubyId.GetIdByString("yaxis"));
      var zAxis = Ruby.RubyApi.rb_funcallv(
        sourceAxes,
        RubyId.GetIdByString("zaxis"));

      var modelAxes = Ruby.RubyApi.rb_funcallv(
        model,
        RubyId.GetIdByString("axes"));
      // The origin and the three axis vectors are read from the page first, then set on the
      // model's axes in a single set call.
      Ruby.RubyApi.rb_funcallv(
        modelAxes,
        RubyId.GetIdByString("set"),
        origin,
        xAxis,
        yAxis,
        zAxis);
    }

    if (UseCamera)
    {
      var view = Ruby.RubyApi.rb_funcallv(
        model,
        RubyId.GetIdByString("active_view"));
      var camera = Ruby.RubyApi.rb_funcallv(
        Value,
        RubyId.GetIdByString("camera"));
      // The page's camera object is assigned to the model's active view.
      Ruby.RubyApi.rb_funcallv(
        view,
        RubyId.GetIdByString("camera="),
        camera);
    }

    if (UseHiddenGeometry || UseHiddenObjects)
    {
      // One set of the page's hidden entities serves both branches below. Membership uses
      // RubyValue equality, so an entity counts as hidden only if its RubyValue equals one
      // returned by hidden_entities.
      var pageHidden =
        new HashSet<RubyValue>(
          (RubyValue[])Ruby.RubyApi.rb_funcallv(
          Value,
          RubyId.GetIdByString("hidden_entities")));
      if (UseHiddenGeometry)
      {
        // Sets hidden on every top-level entity of the model: listed entities become hidden and
        // all others are shown. For example, with top-level A, B and C and a page list of {B}, A
        // and C get hidden=false and B gets hidden=true.
        var entities = (RubyValue[])Ruby.RubyApi.rb_funcallv(
          Ruby.RubyApi.rb_funcallv(model, IdEntities),
          IdToArray);
        foreach (var entity in entities)
        {
          var hidden = pageHidden.Contains(entity);
          Ruby.RubyApi.rb_funcallv(
            entity,
            IdSetHidden,
            hidden);
        }
      }

      if (UseHiddenObjects)
      {
        // Applies the same rule to the entities of every definition, so nested entities are shown
        // unless the page lists them. Top-level entities are handled only by the branch above.
        var defs = (RubyValue[])Ruby.RubyApi.rb_funcallv(
          Ruby.RubyApi.rb_funcallv(model, RubyId.GetIdByString("definitions")),
          IdToArray);
        foreach (var def in defs)
        {
          var entities = (RubyValue[])Ruby.RubyApi.rb_funcallv(
            Ruby.RubyApi.rb_funcallv(def, IdEntities),
            IdToArray);
          foreach (var entity in entities)
          {
            var hidden = pageHidden.Contains(entity);
            Ruby.RubyApi.rb_funcallv(
              entity,
              IdSetHidden,
              hidden);
          }
        }
      }
    }

    if (UseHiddenLayers)
    {
      // Both sets come from the page. The model's layers and folders are checked against them by
      // RubyValue equality.
      var hiddenLayers = new HashSet<RubyValue>(
        (RubyValue[])Ruby.RubyApi.rb_funcallv(
          Value,
          IdLayers));
      var hiddenFolders = new HashSet<RubyValue>(
        (RubyValue[])Ruby.RubyApi.rb_funcallv(
          Value,
          RubyId.GetIdByString("layer_folders")));
      // Walks the folder tree depth-first. Every layer directly in the container gets visible set
      // to "not in the page set", then each folder gets the same rule before its own contents are
      // visited. An empty page list therefore makes every layer and folder visible.
      void SetLayerVisibility(RubyValue container)
      {
        foreach (var layer in (RubyValue[])Ruby.RubyApi.rb_funcallv(container, IdLayers))
        {
          Ruby.RubyApi.rb_funcallv(layer, IdSetVisible, !hiddenLayers.Contains(layer));
        }
        foreach (var folder in (RubyValue[])Ruby.RubyApi.rb_funcallv(container, IdFolders))
        {
          Ruby.RubyApi.rb_funcallv(folder, IdSetVisible, !hiddenFolders.Contains(folder));
          SetLayerVisibility(folder);
        }
      }
      // The walk starts at the model's layers collection, which must answer both layers and
      // folders just as the folders inside it do.
      SetLayerVisibility(Ruby.RubyApi.rb_funcallv(model, IdLayers));
    }

    if (UseSectionPlanes)
    {
    }

    if (UseShadowInfo)
    {
      var source = Ruby.RubyApi.rb_funcallv(
        Value,
        RubyId.GetIdByString("shadow_info"));
      var target = Ruby.RubyApi.rb_funcallv(
        model,
        RubyId.GetIdByString("shadow_info"));
      // Keys listed in IShadowInfo.ReadOnlyProperties are left out of the copy; every other shadow
      // key is written to the model's shadow info.
      CopyAllKeys(source, target, IShadowInfo.ReadOnlyProperties);
    }

    if (UseStyle)
    {
      var styles = Ruby.RubyApi.rb_funcallv(
        model,
        RubyId.GetIdByString("styles"));
      var style = Ruby.RubyApi.rb_funcallv(
        Value,
        RubyId.GetIdByString("style"));
      // The page's style is applied by making it the selected style of the model's styles
      // collection.
      Ruby.RubyApi.rb_funcallv(
        styles,
        RubyId.GetIdByString("selected_style="),
        style);
    }

    if (UseRenderingOptions)
    {
      var sourceRenderingOptions = Ruby.RubyApi.rb_funcallv(
        Value,
        RubyId.GetIdByString("rendering_options"));
      var renderingOptions = Ruby.RubyApi.rb_funcallv(
        model,
        RubyId.GetIdByString("rendering_options"));
      // Rendering options are copied with no exclusions, so every key from the page's options is
      // written to the model.
      CopyAllKeys(sourceRenderingOptions, renderingOptions, []);
    }
  }

  /// <summary>
  /// These ids are looked up once, when the type is initialized, and shared by Apply and the
  /// getters; other method names are looked up on each call.
  /// </summary>
  private static readonly RubyId IdEntities = RubyId.GetIdByString("entities");
  private static readonly RubyId IdLayers = RubyId.GetIdByString("layers");
  private static readonly RubyId IdFolders = RubyId.GetIdByString("folders");
  private static readonly RubyId IdToArray = RubyId.GetIdByString("to_a");
  private static readonly RubyId IdSetHidden = RubyId.GetIdByString("hidden=");
  private static readonly RubyId IdSetVisible = RubyId.GetIdByString("visible=");
  private static readonly RubyId IdGetItem = RubyId.GetIdByString("[]");
  private static readonly RubyId IdSetItem = RubyId.GetIdByString("[]=");
}
