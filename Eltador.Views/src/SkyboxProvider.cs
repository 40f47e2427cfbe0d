/*
 * Supplies the visual settings for a bundled skybox. On first request it decompresses the embedded
 * gzip image into a Skyboxes folder under the temporary directory, then reads the matching JSON
 * settings asset and caches the resulting list. The cache is static and locked, so all instances
 * share one extraction per skybox.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.IO;
using System.IO.Compression;
using System.Threading;

using Avalonia.Platform;

using Eltador.EltadorSettings;
using static Eltador.EltadorSettings.Setting;
using Eltador.FileSystem;

using System.Text.Json;
using System.Text.Json.Nodes;

namespace Eltador.Views;

public class SkyboxProvider
{
  /// <summary>
  /// Maps each visual setting type's name to the type, so the JSON keys under Settings can choose
  /// the type to deserialise into.
  /// </summary>
  private static readonly ImmutableDictionary<string, Type> VisualSettingLookup = SettingsGroups.Visual.ToImmutableDictionary(k => k.Name);

  private static readonly Uri BaseResourcesUri = new("avares://Eltador.Views/Resources/Skyboxes/");

  private readonly string _extractDir;
  private readonly IFileSystemProvider _fileSystemProvider;
  private static readonly Dictionary<Skybox, ImmutableArray<ISingleValueObject>>  AllSettings = new();

  public enum Skybox
  {
    None,
    WoodenLoungeBW
  }

  public SkyboxProvider(IApplicationDirectories applicationDirectories, IFileSystemProvider fileSystemProvider)
  {
    _extractDir = Path.Combine(applicationDirectories.Temporary, "Skyboxes");
    _fileSystemProvider = fileSystemProvider;
  }

  public ImmutableArray<ISingleValueObject> GetSkyboxSettings(Skybox skybox)
  {
    // None needs no files and is never cached.
    if (skybox == Skybox.None)
    {
      return ImmutableArray<ISingleValueObject>.Empty;
    }
    lock (AllSettings)
    {
      if (!AllSettings.TryGetValue(skybox, out var settings))
      {
        // Each skybox needs an entry here; any other value throws before anything is written.
        var (compressedPath, extension, settingsName) = skybox switch
        {
          Skybox.WoodenLoungeBW  => (new Uri(BaseResourcesUri, "wooden_lounge_bw_512.hdr.gz"), "hdr", "WoodenLoungeSettings.json"),
          _ => throw new NotImplementedException()
        };

        var skyboxPath = Path.Combine(_extractDir, $"{skybox}.{extension}");

        var retryCount = 0;
        const int delayBetweenAttempts = 100;

        while (true)
        {
          try
          {
            _fileSystemProvider.CreateDirectory(_extractDir);

            using (var skyboxReadStream = new GZipStream(AssetLoader.Open(compressedPath), CompressionMode.Decompress))
            {
              using (var skyboxWriteStream = _fileSystemProvider.Create(skyboxPath))
              {
                skyboxReadStream.CopyTo(skyboxWriteStream);

                break;
              }
            }
          }
          catch
          {
            // At most three attempts are made: after the first and second failures it sleeps 100
            // ms and retries, and the third failure rethrows. Nothing is cached then, so a later
            // call starts over.
            if (++retryCount < 3)
            {
              Thread.Sleep(delayBetweenAttempts);

              continue;
            }

            throw;
          }
        }
        // The list is cached only after a successful extraction, and the lock means concurrent
        // first calls extract only once.
        AllSettings[skybox] = settings = ParseSettings(settingsName, skyboxPath);
      }

      return settings;
    }
  }

  private static ImmutableArray<ISingleValueObject> ParseSettings(string name, string skyboxPath)
  {
    ImmutableArray<ISingleValueObject>.Builder builder = ImmutableArray.CreateBuilder<ISingleValueObject>();

    JsonNode root;
    using (var stream = AssetLoader.Open(new Uri(BaseResourcesUri, name)))
    {
      root = JsonNode.Parse(stream);
    }

    foreach (var setting in root["Settings"].AsObject())
    {
      // A key with no matching visual setting makes the dictionary indexer throw, which fails the
      // whole load.
      var type = VisualSettingLookup[setting.Key];

      builder.Add((ISingleValueObject)setting.Value.Deserialize(type));
    }

    if (skyboxPath != null)
    {
      //NOTE: Should be at the end of the list for the WorldProperties to be applied in the correct order
      builder.Add(new SkyboxFile { Value = skyboxPath });
    }

    return builder.ToImmutable();
  }
}
