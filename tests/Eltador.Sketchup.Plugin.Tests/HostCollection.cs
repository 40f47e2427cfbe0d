namespace Eltador.Sketchup.Plugin.Tests;

/// <summary>The tests share the one host and plug-in, so they run one after another.</summary>
[CollectionDefinition("Host", DisableParallelization = true)]
public class HostCollection;
