using System.Reflection;

namespace Eltador;

public static class AssemblyExtensions
{
    /// <summary>The directory the assembly's file is in.</summary>
    public static string GetFileDir(this Assembly assembly) => Path.GetDirectoryName(assembly.Location)!;
}
