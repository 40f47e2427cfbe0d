/*
 * Builds a per-user folder path under local application data, then reads a JSON settings file and
 * a plain-text port file from it once, during construction. Both results are exposed as read-only
 * properties. Each loader catches and logs its own exceptions, yielding null settings or the
 * fallback port instead of propagating the error.
 */
using System.Diagnostics.CodeAnalysis;
using System.Text.Json;
using System.Text.Json.Serialization;
using Chaos.Diagnostics;
using Chaos.FileSystem;

namespace Chaos.Accounts.Utils;

public partial class UlaInfoProvider:IUlaInfoProvider
{
    private readonly string _ulaDirectory;

    /// <summary>
    /// Each access builds a fresh options object; the source-generated context below limits
    /// serialization to UlaSettings.
    /// </summary>
    public static JsonSerializerOptions JsonSerializerOptions => new()
    {
    	PropertyNamingPolicy = JsonNamingPolicy.SnakeCaseLower,
    	WriteIndented = true,
    	PropertyNameCaseInsensitive = true,
    	TypeInfoResolver = UlaSettingsJsonSerializerContext.Default
    };
    
    public UlaSettings? Settings { get;  }
    
    public int Port { get; }

    public UlaInfoProvider(IFileSystemProvider fileSystemProvider,ILogSource logger)
    {
        var ulaDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),"Chaos" ,"UnifiedLogin");
        _ulaDirectory = ulaDir;
        Settings = LoadSettings(fileSystemProvider, logger, Path.Combine(ulaDir,"config.json"));
        // The port file sits in a "run" subfolder of the same directory and is read independently
        // of the settings outcome.
        Port = LoadUlaPort(fileSystemProvider, logger, Path.Combine(ulaDir,"run","port"));
    }

    private static UlaSettings? LoadSettings(IFileSystemProvider fileSystemProvider, ILogSource logger, string path)
    {
        logger.Info("Loading ula settings from " + path);
        try
        {
            if (!fileSystemProvider.Exists(path) || !Path.HasExtension(".json"))
            {
                logger.Error("Could not load ula settings because the file does not exist or is not accessible");
                return null;
            }

            var contents = fileSystemProvider.ReadAllText(path);

            // Deserialize returns null when the file holds the JSON literal null, so callers must
            // handle null Settings even without an error.
            return JsonSerializer.Deserialize<UlaSettings>(contents, JsonSerializerOptions);
        }
        catch (Exception ex)
        {
            logger.Error(ex,"An error occured while parsing the ula settings");
            return null;
        }
    }
    
    private static int LoadUlaPort(IFileSystemProvider fileSystemProvider, ILogSource logger, string path)
    {
        try
        {
            // TryParse tolerates surrounding whitespace such as a trailing newline, but applies no
            // range check, so a stored 0 or -5 is returned unchanged.
            if (fileSystemProvider.Exists(path)
                && int.TryParse(fileSystemProvider.ReadAllText(path),out var p))
                return p;
        }
        catch (Exception ex)
        {
            logger.Error(ex);
        }
        
        logger.Error("Could not obtain port for ULA falling back to default port.");
        // Reached both when the file is missing or unparsable and after any caught read exception.
        return 30301;
    }

    [JsonSerializable(typeof(UlaSettings))]
    private partial class UlaSettingsJsonSerializerContext : JsonSerializerContext
    {
    }
}
