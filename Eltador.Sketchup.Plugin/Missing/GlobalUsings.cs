// The plug-in's files use the GlmSharp types, the logger and the async-event helpers without
// importing their namespaces.
global using GlmSharp;
global using Eltador.Core.Logging;
global using Eltador.Async;
global using Eltador.Events;
global using Eltador.Threading;
global using Eltador.Cad;
global using Eltador.Cad.RenderingSync;
global using Eltador.UnitConversion;
