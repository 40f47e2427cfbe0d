using System.IO;
using Avalonia.Headless.XUnit;
using Eltador.AvaloniaTheme;
using Eltador.Cad.Assets;
using Eltador.Core;
using Eltador.EltadorSettings;
using Eltador.FileSystem;
using Eltador.ViewModels.Assets;
using Eltador.ViewModels.Assets.Cosmos;
using Eltador.Views.Assets;
using Eltador.Views.CustomAssetEditor.Settings;

namespace Eltador.Views.Tests;

/// <summary>The asset library's custom assets, its settings file and its dialogs.</summary>
public class AssetsTests : IDisposable
{
    private readonly string _folder = Directory.CreateTempSubdirectory("assets-tests").FullName;

    public void Dispose() => Directory.Delete(_folder, true);

    [Fact]
    public async Task Custom_assets_of_the_local_folder_are_listed_and_filtered_by_search_and_category()
    {
        CustomAssetFolder.WriteAsset(_folder, new CustomAssetRecord { Id = Guid.NewGuid(), Name = "Oak tree", Category = "Vegetation", Created = DateTimeOffset.UtcNow }, null);
        CustomAssetFolder.WriteAsset(_folder, new CustomAssetRecord { Id = Guid.NewGuid(), Name = "Office chair", Category = "Furniture", Created = DateTimeOffset.UtcNow.AddYears(-1) }, null);
        var viewModel = new CustomAssetLibraryViewModel(FakeCad.Create<ISettingsDataProvider>(new() { ["CurrentSettingsData"] = new EltadorSettingsData() })) { LocalAssetsDirectory = _folder };

        await viewModel.UpdateAssetsAsync(CancellationToken.None);
        Assert.Equal(["Oak tree", "Office chair"], viewModel.AssetSource.Select(a => a.Value!.Name));
        Assert.Equal((2, 1), (viewModel.Snapshot!.AllVariantsCount, viewModel.NewVariantsCount));

        viewModel.FilterState.SearchText = "chair";
        Assert.Equal(["Office chair"], viewModel.AssetSource.Select(a => a.Value!.Name));

        viewModel.FilterState.SearchText = null;
        viewModel.FilterState.SelectedCategory = viewModel.Snapshot.Categories.Single(c => c.Name == "Vegetation").Id;
        Assert.Equal(["Oak tree"], viewModel.AssetSource.Select(a => a.Value!.Name));

        viewModel.FilterState.SelectedCategory = null;
        viewModel.ViewMode = AssetSnapshotView.New;
        Assert.Equal(["Oak tree"], viewModel.AssetSource.Select(a => a.Value!.Name));
    }

    [Fact]
    public void The_editor_settings_file_keeps_the_folders_and_is_valid_only_while_both_exist()
    {
        var manager = new CustomAssetSettingsManager(new NativeFileSystemProvider(new EmptyLogger()), FakeCad.Create<IApplicationDirectories>(new() { ["LocalUserData"] = _folder }));
        Assert.False(manager.Validate());
        CustomAssetSettings? saved = null;
        manager.SettingsSaved += (_, e) => saved = e.Settings;

        var project = Directory.CreateDirectory(Path.Combine(_folder, "project")).FullName;
        manager.Save(new CustomAssetSettings { ProjectDirectory = project, OutputDirectory = Path.Combine(_folder, "output") });
        Assert.Equal((project, Path.Combine(_folder, "output")), (manager.Load().ProjectDirectory, manager.Load().OutputDirectory));
        Assert.NotNull(saved);
        Assert.False(manager.Validate());

        Directory.CreateDirectory(Path.Combine(_folder, "output"));
        Assert.True(manager.Validate());

        File.WriteAllText(Path.Combine(_folder, "CustomAssetEditorSettings.json"), "{ not json");
        Assert.Null(manager.Load().OutputDirectory);
    }

    [AvaloniaFact]
    public void Every_custom_category_icon_has_its_icon_theme()
    {
        foreach (var icon in Enum.GetValues<CustomAssetCategoryIcon>().Where(i => i != CustomAssetCategoryIcon.None))
        {
            var converted = CategoryIconConverter.Instance.Convert(icon, typeof(object), null, System.Globalization.CultureInfo.InvariantCulture);
            Assert.NotNull(Assert.IsType<EltadorIcon>(converted).Theme);
        }
    }

    [AvaloniaFact]
    public async Task An_unreadable_asset_folder_shows_the_invalid_directory_dialog()
    {
        var owner = new EltadorWindow();
        owner.Show();

        var showing = AssetLibraryDialogs.HandleLoadingErrorsAsync(owner, new IOException("bad"), "/assets/*", AssetSourceType.Custom);
        await Task.Delay(50);
        Avalonia.Threading.Dispatcher.UIThread.RunJobs();

        var dialog = Assert.IsType<InvalidDirectoryDialog>(Assert.Single(owner.OwnedWindows));
        Assert.Equal("/assets/*", dialog.Directory);
        dialog.Close();
        await showing;
        owner.Close();
    }
}
