/*
 * Reads SketchUp's material-enhancement preferences straight from its private preferences JSON
 * file and caches them. The first call to GetSketchupAutomaticEnhanceMaterialValues reads the file
 * and starts a watcher on it. Later calls return the cached object, and each change event rereads
 * the file and replaces the cache. One lock guards both the lazy read and the change handler, so a
 * reader never sees a value that is being replaced. Dispose stops and releases the watcher only if
 * one was started.
 */
using System;
using System.IO;
using System.Threading;
using Eltador.FileSystem;
using Eltador.Sketchup.SketchupApi.Sketchup;
using Newtonsoft.Json.Linq;

namespace Eltador.Sketchup.Plugin;

// we cannot use the private preferences of SketchUp but need to read it from the file directly, as there is a bug in the Ruby version of the User.set_attribute method,
// so the setting for enhancement disappears after the app is restarted
public class SketchupPreferencesReader : Disposable, ISketchupPreferencesReader
{
    private const string PreferencesFileName = "PrivatePreferences.json";
    private const string SketchupName = "SketchUp";
    
    private readonly Lock _automaticPreferenceValuesLock = new();
    private readonly IFileSystemProvider _fileSystemProvider;
    private readonly ILogger _logger;
    /// <summary>
    /// Holds "SketchUp " followed by CalenderVersionNumber; it is the per-version folder name in
    /// both platform paths.
    /// </summary>
    private readonly string _sketchupNameAndVersion;
    
    private SketchupAutomaticEnhanceMaterialValues _sketchupAutomaticEnhanceMaterialValues;
    private IFileSystemWatcher _fileWatcher;
    
    public SketchupPreferencesReader(ISketchup sketchup, IFileSystemProvider fileSystemProvider, ILogger logger)
    {
        _fileSystemProvider = fileSystemProvider;
        _logger = logger;

        _sketchupNameAndVersion = $"{SketchupName} {sketchup.CalenderVersionNumber}";
    }

    /// <summary>
    /// On macOS the file is under ~/Library/Application Support/&lt;name and version&gt;/SketchUp.
    /// Elsewhere it is under local application data, in SketchUp/&lt;name and version&gt;/SketchUp.
    /// </summary>
    internal string GetPreferencesFileLocation()
    {
        if (EnvironmentSettings.IsMacOs)
        {
            return Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.UserProfile),
                "Library",
                "Application Support",
                _sketchupNameAndVersion,
                // same directory for all SketchUp versions
                SketchupName,
                PreferencesFileName);
        }

        return Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
            SketchupName,
            _sketchupNameAndVersion,
            // same directory for all SketchUp versions
            SketchupName,
            PreferencesFileName);
    }

    public SketchupAutomaticEnhanceMaterialValues GetSketchupAutomaticEnhanceMaterialValues()
    {
        using Lock.Scope lockScope = _automaticPreferenceValuesLock.EnterScope();
        
        // The reader never returns null, so after the first call this cache is always set and
        // WatchPreferencesFile runs at most once.
        if (_sketchupAutomaticEnhanceMaterialValues != null)
        {
            return _sketchupAutomaticEnhanceMaterialValues;
        }
        
        _sketchupAutomaticEnhanceMaterialValues = ReadSketchupAutomaticEnhanceMaterialValues();

        WatchPreferencesFile();

        return _sketchupAutomaticEnhanceMaterialValues;
    }

    private SketchupAutomaticEnhanceMaterialValues ReadSketchupAutomaticEnhanceMaterialValues()
    {
        try
        {
            // Settings live under "This Computer Only", then "Preferences"; if either is absent
            // the method falls through to the all-off default without logging.
            JToken preferences = JObject.Parse(_fileSystemProvider.ReadAllText(GetPreferencesFileLocation()))["This Computer Only"]?
                ["Preferences"];
            if (preferences != null)
            {
                // A missing enable flag counts as false, and a missing factor stays null.
                bool materialPromoEnableMetalness =
                    preferences["MatPromoEnableMetalness"]?.ToObject<bool>() ?? false;
                bool materialPromoEnableRoughness = preferences["MatPromoEnableRoughness"]?.ToObject<bool>() ?? false;
                double? materialPromoMetallicFactor = preferences["MatPromoMetallicFactor"]?.ToObject<double?>();
                double? materialPromoRoughnessFactor = preferences["MatPromoRoughnessFactor"]?.ToObject<double?>();

                // The record takes roughness before metalness, the reverse of the order in which
                // the values are read above.
                return new SketchupAutomaticEnhanceMaterialValues(materialPromoEnableRoughness, materialPromoEnableMetalness,
                    materialPromoRoughnessFactor, materialPromoMetallicFactor);
            }
        }
        catch (Exception ex)
        {
            // A missing file, invalid JSON or a value of the wrong type all end here and yield the
            // same default as an absent section.
            _logger.LogException(ex, "Error reading SketchUp preferences file.");
        }
        
        return new SketchupAutomaticEnhanceMaterialValues(false, false, null, null);
    }
    
    private void WatchPreferencesFile()
    {
        string preferencesFileLocation = GetPreferencesFileLocation();
        _fileWatcher = _fileSystemProvider.CreateFileSystemWatcher(Path.GetDirectoryName(preferencesFileLocation),
            Path.GetFileName(preferencesFileLocation),
            WatcherSpecs.None);
        _fileWatcher.Changed += PreferenceFileChanged;
        _fileWatcher.Activate();
    }

    private void PreferenceFileChanged(object sender, FileSystemEventArgs e)
    {
        using Lock.Scope lockScope = _automaticPreferenceValuesLock.EnterScope();
        
        // If a reread after an edit fails, the cache is replaced with the default values, not kept
        // at the last good ones.
        _sketchupAutomaticEnhanceMaterialValues = ReadSketchupAutomaticEnhanceMaterialValues();
    }

    protected override void Dispose(bool disposing)
    {
        // No watcher exists until values have been requested once, so there is nothing to release
        // before then.
        if (_fileWatcher == null)
        {
            return;
        }
        
        _fileWatcher.Deactivate();
        _fileWatcher.Changed -= PreferenceFileChanged;
        _fileWatcher.Dispose();
    }
}
