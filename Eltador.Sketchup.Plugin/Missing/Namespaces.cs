// Namespaces the plug-in's files import whose members they do not use (nothing of them is called);
// they are declared so the imports resolve.
namespace Eltador.Sketchup.Plugin.Extensions { }
namespace Eltador.Sketchup.Plugin.Exceptions { }
namespace Eltador.Sketchup.Plugin.Logging { }
namespace Eltador.Sketchup.Plugin.Persistence { }
namespace Eltador.Daily.Feature { }
namespace Eltador.Daily.Feature.Util { }
namespace Eltador.WorldGraphConcretes { }
namespace Eltador.Tasking { }
namespace Eltador.Extensions { }
namespace Eltador.Cad.Read { }
namespace Eltador.Cad.Semantics { }
namespace Eltador.Cad.PathResolving { }
namespace Eltador.Cad.MapMessages { }
namespace Eltador.Cad.Attributes { }
namespace Eltador.Cad.Base.Extensions { }
namespace CadExtensions.Geometry { }
namespace Eltador.Materials.Colors { }
