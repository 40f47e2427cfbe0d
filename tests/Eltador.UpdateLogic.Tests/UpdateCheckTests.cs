/*
 * The update check over the native stand-in (stubs/UpdateLogicNative), which answers 'R' for a
 * version not older than ELTADOR_LATEST_VERSION and '\'' for an older one.
 */
using System.Runtime.InteropServices;
using System.Runtime.Loader;
using Eltador.UpdateLogic;

namespace Eltador.UpdateLogic.Tests;

public class UpdateCheckTests
{
    /// <summary>
    /// Calls libc setenv so the variable is set in the process's native environment; overwrite 1
    /// replaces any earlier value.
    /// </summary>
    [DllImport("libc", EntryPoint = "setenv")]
    private static extern int SetEnv(string name, string value, int overwrite);

    private static ComponentUpdateCheckRequest Request(string version) =>
        new([1, 2, 3], "machine", "user", "SketchUp", "2024", version, "/tmp/house.skp");

    [Fact]
    public void CurrentVersionGivesSuccessAndOlderOneFailure()
    {
        SetEnv("ELTADOR_LATEST_VERSION", "6.2.10", 1);
        var check = new UpdateCheck();

        // The same version as the latest counts as up to date.
        Assert.Equal(UpdateCheckResult.Success, check.CheckUpToDate(Request("6.2.10")));
        Assert.Equal(UpdateCheckResult.Success, check.CheckUpToDate(Request("7.0")));
        // 6.2.9 must count as older than 6.2.10, which needs a comparison by numeric parts,
        // because compared as text it would sort after 6.2.10.
        Assert.Equal(UpdateCheckResult.Failure, check.CheckUpToDate(Request("6.2.9")));
    }

    [Fact]
    public void MissingLibraryGivesFailure()
    {
        // A copy of the assembly in a directory without the native library, in its own load context.
        var dir = Directory.CreateTempSubdirectory().FullName;
        var source = typeof(UpdateCheck).Assembly.Location;
        File.Copy(source, Path.Combine(dir, Path.GetFileName(source)));
        // The context is collectible, so it can be unloaded once the test ends.
        var context = new AssemblyLoadContext("missing-native", isCollectible: true);
        try
        {
            var assembly = context.LoadFromAssemblyPath(Path.Combine(dir, Path.GetFileName(source)));
            // Types are looked up by name in the loaded copy, because they are distinct from the
            // test's own types of the same name.
            var requestType = assembly.GetType(typeof(ComponentUpdateCheckRequest).FullName!)!;
            // The arguments are passed in constructor order, matching Request above.
            var request = Activator.CreateInstance(requestType, new byte[] { 1 }, "m", "u", "c", "1", "6.2.10", "f");
            var check = Activator.CreateInstance(assembly.GetType(typeof(UpdateCheck).FullName!)!)!;

            // The method is invoked by reflection for the same reason.
            var result = check.GetType().GetMethod(nameof(UpdateCheck.CheckUpToDate))!.Invoke(check, [request]);

            // The result is compared by enum name, because its enum type comes from the other load
            // context.
            Assert.Equal(nameof(UpdateCheckResult.Failure), result!.ToString());
        }
        finally
        {
            // Unloading happens in finally, so it runs even when an assertion fails.
            context.Unload();
        }
    }
}
