/*
 * Tests of collaboration issues stored in the document or on BIM-Track, together with BCF export
 * and import, the collaboration settings dialog and the V-Ray scene dialog. Panel builds a panel
 * view model over a fresh in-memory store for a named document, so the model-level tests run
 * without the app. Those tests begin and await loading before using IssuesProvider. The UI tests
 * start the app with TestViews.StartAsync and register the embedded data so they can read what was
 * stored. MemoryDataObjects keeps every data object in one dictionary and raises its change event
 * after each batch. StartSignedInAsync adds an authenticated account, which makes BIM-Track
 * available as a source.
 */
using Autofac;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Markup.Xaml.Styling;
using Avalonia.VisualTree;
using Eltador.Cad.Documents;
using Eltador.Cad.EmbeddedData;
using Eltador.Execution;
using Eltador.ViewModels;
using Eltador.ViewModels.Collaboration;
using Eltador.ViewModels.BimTrack.DTOs;
using Eltador.ViewModels.Collaboration.Bcf;
using Eltador.ViewModels.Collaboration.BimTrack;
using Eltador.Views.Collaboration;
using GlmSharp;
using SkiaSharp;

namespace Eltador.Views.Tests;

/// <summary>Collaboration issues kept in the document or on BIM-Track, their BCF files, the collaboration mode and its settings, and the V-Ray scene export.</summary>
public class CollaborationTests
{
    /// <summary>
    /// A new issue with a title and a stored image is saved into the document as two data objects.
    /// Reloading lists it with id 1, and its thumbnail is scaled down from the image.
    /// </summary>
    [Fact]
    public async Task ANewIssueWithAScreenshotIsSavedInTheDocumentAndListed()
    {
        var (viewModel, store, document) = Panel("House");
        viewModel.BeginLoadIssues(CollaborationPanelViewModel.DefaultSortDescription);
        Assert.Empty(await viewModel.Issues);

        var provider = (IEmbeddedCollaborationIssuesProvider)viewModel.IssuesProvider!;
        viewModel.ActiveIssue = await viewModel.CreateNewIssueAsync(null);
        var editing = viewModel.OpenIssue(viewModel.ActiveIssue);
        editing.Issue.Title = "Crack in the wall";
        editing.Issue.DefaultViewport.Image = await provider.StoreImageAsync(Bitmap(64, 32));
        // Setting a title makes the issue valid, and any edit counts as unsaved.
        Assert.True(editing.IsValid && editing.UnsavedChanges);
        editing.Save();
        // Save was called before finalizing, so the edits are kept rather than rolled back.
        viewModel.FinalizeOrCancelIssueEditing();
        await provider.SaveIssueAsync(editing.Issue, default);

        // One object holds the issue and one holds its image.
        Assert.Equal(2, store.GetAllStoredData(document).Length);
        viewModel.BeginLoadIssues(CollaborationPanelViewModel.DefaultSortDescription);
        var listed = Assert.Single(await viewModel.Issues);
        Assert.Equal((1UL, "Crack in the wall"), (listed.Id, listed.Title));
        using var thumbnail = await provider.GetThumbnailAsync(listed.DefaultViewport.Image, default);
        // The 64 × 32 image gives a 96 × 48 thumbnail: width 96 with the 2:1 aspect ratio kept.
        Assert.Equal((96, 48), (thumbnail!.Width, thumbnail.Height));
    }

    /// <summary>
    /// Closing an edit without Save restores the issue's earlier values. An archived issue drops
    /// out of the default list but is still listed under the All scope.
    /// </summary>
    [Fact]
    public async Task EditsNotSavedAreDroppedAndArchivedIssuesLeaveTheDefaultList()
    {
        var (viewModel, _, _) = Panel("House");
        viewModel.BeginLoadIssues(CollaborationPanelViewModel.DefaultSortDescription);
        await viewModel.Issues;
        var provider = viewModel.IssuesProvider!;
        var issue = provider.CreateIssue();
        issue.Title = "Door";
        await provider.SaveIssueAsync(issue, default);

        var editing = viewModel.OpenIssue(issue);
        issue.Title = "Window";
        Assert.True(editing.UnsavedChanges);
        // No Save came before this call, so the title goes back from "Window" to "Door".
        viewModel.FinalizeOrCancelIssueEditing();
        Assert.Equal("Door", issue.Title);

        await provider.ArchiveIssue((IArchivableCollaborationIssue)issue);
        viewModel.BeginLoadIssues(CollaborationPanelViewModel.DefaultSortDescription);
        Assert.Empty(await viewModel.Issues);
        viewModel.IssuesScope = CollaborationIssuesScope.All;
        viewModel.BeginLoadIssues(CollaborationPanelViewModel.DefaultSortDescription);
        Assert.True(Assert.IsAssignableFrom<IArchivableCollaborationIssue>(Assert.Single(await viewModel.Issues)).IsArchived);
    }

    /// <summary>
    /// Two issues are exported to a .bcfzip and imported into a second panel with the same document
    /// name. Title, description, state, creation date, camera and image survive the trip, and an
    /// issue with no image still has none afterwards. A document with a different name refuses the
    /// file and imports nothing.
    /// </summary>
    [Fact]
    public async Task ABcfFileExportedAndImportedBackGivesTheSameIssues()
    {
        var (source, _, _) = Panel("House");
        source.BeginLoadIssues(CollaborationPanelViewModel.DefaultSortDescription);
        await source.Issues;
        var provider = (IEmbeddedCollaborationIssuesProvider)source.IssuesProvider!;
        var first = provider.CreateIssue();
        first.Title = "Roof";
        first.Description = "Leaks";
        first.State = CollaborationIssueState.Done;
        first.DefaultViewport.CameraPosition = new IssueCamera(new dvec3(1, 2, 3), new dvec3(0, 1, 0), new dvec3(0, 0, 1));
        first.DefaultViewport.Image = await provider.StoreImageAsync(Bitmap(40, 20));
        var second = provider.CreateIssue();
        second.Title = "Stairs";
        await provider.SaveIssueAsync(first, default);
        await provider.SaveIssueAsync(second, default);
        source.BeginLoadIssues(CollaborationPanelViewModel.DefaultSortDescription);
        await source.Issues;
        var file = Path.Combine(Path.GetTempPath(), $"{Guid.NewGuid()}.bcfzip");
        try
        {
            await source.ExportAllIssuesToBcfAsync(file);

            // This panel has its own empty store, so everything it lists after import comes from
            // the file.
            var (target, _, _) = Panel("House");
            target.BeginLoadIssues(CollaborationPanelViewModel.DefaultSortDescription);
            await target.Issues;
            var result = Assert.Single(await target.ImportViaBcf([file], target.IssuesProvider!));
            Assert.Equal(BcfImportStates.Success, result.State);
            var imported = (await target.Issues).OrderBy(i => i.Title).ToArray();
            Assert.Equal(["Roof", "Stairs"], imported.Select(i => i.Title));
            Assert.Equal(("Leaks", CollaborationIssueState.Done, first.CreationDate), (imported[0].Description, imported[0].State, imported[0].CreationDate));
            Assert.Equal(first.DefaultViewport.CameraPosition, imported[0].DefaultViewport.CameraPosition);
            using var snapshot = await target.CollaborationImageProvider!.GetImageAsync(imported[0].DefaultViewport.Image, default);
            Assert.Equal((40, 20), (snapshot!.Width, snapshot.Height));
            // The second issue never had an image, so its image id is still Guid.Empty after
            // import.
            Assert.Equal(Guid.Empty, imported[1].DefaultViewport.Image);

            var (other, _, _) = Panel("Barn");
            other.BeginLoadIssues(CollaborationPanelViewModel.DefaultSortDescription);
            await other.Issues;
            // Only the document name differs from the source, and that alone makes the archive
            // incompatible.
            Assert.Equal(BcfImportStates.IncompatibleWithActiveDocument, Assert.Single(await other.ImportViaBcf([file], other.IssuesProvider!)).State);
            Assert.Empty(await other.Issues);
        }
        finally
        {
            // The export file is deleted even when an assertion fails.
            File.Delete(file);
        }
    }

    /// <summary>
    /// A file that is not a zip archive is reported as an invalid project rather than raising an
    /// exception.
    /// </summary>
    [Fact]
    public async Task AFileThatIsNotABcfArchiveIsAnsweredAsAnInvalidProject()
    {
        var (viewModel, _, _) = Panel("House");
        viewModel.BeginLoadIssues(CollaborationPanelViewModel.DefaultSortDescription);
        await viewModel.Issues;
        var file = Path.GetTempFileName();
        try
        {
            File.WriteAllText(file, "not a zip");
            Assert.Equal(BcfImportStates.InvalidProject, Assert.Single(await viewModel.ImportViaBcf([file], viewModel.IssuesProvider!)).State);
        }
        finally
        {
            File.Delete(file);
        }
    }

    /// <summary>
    /// The embedded editor shows the issue's title and state. Typing a title or picking a state
    /// writes straight into the issue and marks the edit as unsaved.
    /// </summary>
    [AvaloniaFact]
    public async Task TheEmbeddedIssueEditorEditsTheIssueAndTellsUnsavedChanges()
    {
        var (viewModel, _, _) = Panel("House");
        viewModel.BeginLoadIssues(CollaborationPanelViewModel.DefaultSortDescription);
        await viewModel.Issues;
        var issue = viewModel.IssuesProvider!.CreateIssue();
        issue.Title = "Door";
        await viewModel.IssuesProvider.SaveIssueAsync(issue, default);
        var editing = viewModel.OpenIssue(issue);
        var window = new Window { Content = new Eltador.Views.Collaboration.CollaborationIssueEmbeddedView(editing) };
        // The collaboration style sheet is loaded into this bare window so the editor has its
        // styles outside the app.
        window.Styles.Add(new StyleInclude(new Uri("avares://Eltador.Views/")) { Source = new Uri("/Collaboration/CollaborationStyles.axaml", UriKind.Relative) });
        window.Show();

        var title = window.GetVisualDescendants().OfType<TextBox>().First(t => t.Name == "TitleText");
        Assert.Equal("Door", title.Text);
        var states = window.GetVisualDescendants().OfType<ComboBox>().Single();
        Assert.Equal(CollaborationIssueState.All, states.ItemsSource);
        title.Text = "Front door";
        states.SelectedItem = CollaborationIssueState.Done;

        Assert.Equal(("Front door", CollaborationIssueState.Done), (issue.Title, issue.State));
        Assert.True(editing.UnsavedChanges);
        window.Close();
    }

    /// <summary>
    /// In the collaboration mode, the New command creates an issue with the renderer's current
    /// camera and a captured image, and Save writes it into the document. The test then reopens the
    /// issue twice to check that a state picked in the combo box survives saving and reopening, and
    /// finally archives it.
    /// </summary>
    [AvaloniaFact]
    public async Task TheCollaborationModeCreatesAnIssueAtTheRenderersCameraAndSavesItInTheDocument()
    {
        var document = FakeCad.Create<ICadDocument>(new() { ["Name"] = "House", ["IsClosed"] = false, ["SupportsEmbeddedData"] = true, ["IsAccessible"] = true });
        var store = new MemoryDataObjects();
        var embeddedData = FakeCad.Create<ICadEmbeddedData>(new() { ["CollaborationIssues"] = store });
        await using var views = await TestViews.StartAsync(builder => builder.RegisterInstance(embeddedData).As<ICadEmbeddedData>(), document);
        FakeCad.Raise(views.Cad.RenderingSync, nameof(Eltador.Cad.RenderingSync.ICadRenderingSync.StartRendererRequested));
        var window = await TestViews.WaitForWindow<RendererWindow>();

        await window.SwitchGuiModeAsync(GuiMode.Collaboration);
        // The panel's Issues are null until loading ends, so the test waits for a non-null, empty
        // list.
        await TestViews.WaitFor(() => window.SidePanel is CollaborationPanel { Issues: not null });
        var panel = (CollaborationPanel)window.SidePanel!;
        Assert.Empty(panel.Issues!);

        Eltador.AvaloniaTheme.ApplicationCommands.New.Execute(null, panel);
        // The image id is set only after the screenshot has been stored, so waiting for it means
        // creation has finished.
        await TestViews.WaitFor(() => panel.EditingIssue?.Issue.DefaultViewport.Image is { } image && image != Guid.Empty);
        var camera = views.Container.Resolve<Eltador.RendererApi.StandIn.RendererCamera>();
        Assert.Equal(camera.Current, panel.EditingIssue!.Issue.DefaultViewport.CameraPosition);
        // `is false` passes only for false itself. A new issue with no edits must not ask to be
        // saved.
        Assert.True(panel.SavePromptRequired is false);

        panel.EditingIssue.Issue.Title = "Door too narrow";
        Assert.True(panel.SavePromptRequired);
        Eltador.AvaloniaTheme.ApplicationCommands.Save.Execute(null, panel);
        await TestViews.WaitFor(() => panel.EditingIssue == null);

        // The issue and its image are stored under different scopes, with exactly one of each.
        var saved = store.GetAllStoredData(document).Where(d => d.Identifier.Scope == EmbeddedCollaborationIssuesProvider.IssueScope).ToArray();
        Assert.Contains("Door too narrow", Assert.Single(saved).Data);
        Assert.Single(store.GetAllStoredData(document), d => d.Identifier.Scope == EmbeddedCollaborationIssuesProvider.ImageScope);

        var viewModel = (CollaborationPanelViewModel)panel.DataContext!;
        var issue = (IArchivableCollaborationIssue)viewModel.ActiveIssue!;
        // Opened again, its state picked in the state box and saved: opened once more, the box shows that state and the issue saves.
        for (var round = 0; round < 2; round++)
        {
            // Setting ActiveIssue to null and back forces the editor to be rebuilt from the issue.
            viewModel.ActiveIssue = null;
            viewModel.ActiveIssue = issue;
            CollaborationIssueEmbeddedView? editor = null;
            await TestViews.WaitFor(() => (editor = panel.GetVisualDescendants().OfType<CollaborationIssueEmbeddedView>().FirstOrDefault()) is { IsLoaded: true });
            var states = editor!.GetVisualDescendants().OfType<ComboBox>().Single();
            // In round 0 the new issue is Open. In round 1 the combo box must show In progress,
            // which round 0 picked and saved.
            Assert.Equal(round == 0 ? CollaborationIssueState.Open : CollaborationIssueState.InProgress, states.SelectedItem);
            states.SelectedItem = CollaborationIssueState.InProgress;
            issue.Title = $"Door too narrow ({round})";
            Eltador.AvaloniaTheme.ApplicationCommands.Save.Execute(null, panel);
            await TestViews.WaitFor(() => panel.EditingIssue == null);
            // The stored JSON writes the state as its display text, "In progress", directly after
            // the title and an empty description.
            Assert.Contains($"\"Title\":\"Door too narrow ({round})\",\"Description\":\"\",\"State\":\"In progress\"", store.GetAllStoredData(document).Single(d => d.Identifier.Scope == EmbeddedCollaborationIssuesProvider.IssueScope).Data);
        }
        viewModel.ActiveIssue = null;
        viewModel.ActiveIssue = issue;
        await TestViews.WaitFor(() => panel.EditingIssue?.Issue == issue);
        // Archiving clears the active issue and writes IsArchived into the stored issue.
        CollaborationIssueView.ArchiveIssueCommand.Execute(null, panel);
        await TestViews.WaitFor(() => viewModel.ActiveIssue == null);
        Assert.True(issue.IsArchived);
        Assert.Contains("\"IsArchived\":true", store.GetAllStoredData(document).Single(d => d.Identifier.Scope == EmbeddedCollaborationIssuesProvider.IssueScope).Data);
    }

    /// <summary>
    /// Without a signed-in account only document storage is offered, and saving the dialog writes
    /// that choice under the settings scope. With an account, BIM-Track appears. Choosing it steps
    /// through the login page to a project list of three entries, and the settings stay invalid
    /// until a project is picked.
    /// </summary>
    [AvaloniaFact]
    public async Task TheCollaborationSettingsKeepTheChosenSourceWithTheDocument()
    {
        var (_, store, document) = Panel("House");
        var documents = FakeCad.Create<ICadDocuments>(new() { ["ActiveDocument"] = document });
        var embeddedData = FakeCad.Create<ICadEmbeddedData>(new() { ["CollaborationIssues"] = store });
        var viewModel = new CollaborationSettingsViewModel(documents, embeddedData);
        Assert.Equal([CollaborationIssuesSource.Embedded], viewModel.AvailableSources);
        Assert.True(viewModel.IsValid);

        var window = new CollaborationSettingsWindow(viewModel);
        window.Show();
        // Save marks the window as having chosen save and closes it.
        Eltador.AvaloniaTheme.ApplicationCommands.Save.Execute(null, window);

        Assert.True(window.ChoseSave);
        Assert.False(window.IsVisible);
        Assert.Equal(CollaborationIssuesSource.Embedded, CollaborationSettingsViewModel.ReadSettings(embeddedData, document).Source);
        Assert.Single(store.GetAllStoredData(document), d => d.Identifier.Scope == CollaborationSettingsViewModel.SettingsScope);

        await using var views = await StartSignedInAsync(embeddedData, document);
        var bimTrack = views.Container.Resolve<CollaborationSettingsViewModel>();
        Assert.Equal([CollaborationIssuesSource.Embedded, CollaborationIssuesSource.BimTrack], bimTrack.AvailableSources);
        window = new CollaborationSettingsWindow(bimTrack);
        window.Show();
        var pages = window.FindControl<TabControl>("ConfigurationPage")!;
        bimTrack.IssuesSource = CollaborationIssuesSource.BimTrack;
        // With BIM-Track chosen, the next page is the login tab.
        Eltador.AvaloniaTheme.NavigationCommands.NextPage.Execute(null, pages);
        Assert.Equal("LoginTab", ((TabItem)pages.SelectedItem!).Name);
        // The second step signs in and loads the projects, then shows the project list.
        Eltador.AvaloniaTheme.NavigationCommands.NextPage.Execute(null, pages);
        await TestViews.WaitFor(() => bimTrack.ProjectSelect!.Projects.Count == 3);
        Assert.True(bimTrack.IsAuthenticated);
        Assert.Equal("BimTrackProjectSelect", ((TabItem)pages.SelectedItem!).Name);
        Assert.False(bimTrack.IsValid);

        bimTrack.ProjectSelect!.SelectedProject = bimTrack.ProjectSelect.Projects.Single(p => p.Project.Name == "Harbour Offices");
        Eltador.AvaloniaTheme.ApplicationCommands.Save.Execute(null, window);

        Assert.True(window.ChoseSave);
        // The stored record carries the BIM-Track source, the two numbers and the two names that
        // belong to the picked project.
        Assert.Equal(new CollaborationSettingsViewModel.StoredSettings(CollaborationIssuesSource.BimTrack, 1, 12, "North Studio", "Harbour Offices"),
            CollaborationSettingsViewModel.ReadSettings(embeddedData, document));
    }

    /// <summary>
    /// Once BIM-Track settings are applied, the collaboration mode creates and saves BimTrackIssue
    /// objects. Type and priority survive reopening, and a freshly resolved panel lists the issue
    /// with its latest values and a thumbnail.
    /// </summary>
    [AvaloniaFact]
    public async Task WithBimTrackSavedTheCollaborationModeKeepsItsIssuesOnBimTrack()
    {
        var document = FakeCad.Create<ICadDocument>(new() { ["Name"] = "House", ["IsClosed"] = false, ["SupportsEmbeddedData"] = true, ["IsAccessible"] = true });
        var store = new MemoryDataObjects();
        var embeddedData = FakeCad.Create<ICadEmbeddedData>(new() { ["CollaborationIssues"] = store });
        await using var views = await StartSignedInAsync(embeddedData, document);
        var settings = views.Container.Resolve<CollaborationSettingsViewModel>();
        settings.IssuesSource = CollaborationIssuesSource.BimTrack;
        Assert.True(await settings.AuthenticateAsync(default));
        await settings.ProjectSelect!.RefreshProjectsAsync(default);
        settings.ProjectSelect.SelectedProject = settings.ProjectSelect.Projects.Single(p => p.Project.Name == "Harbour Offices");
        // Applying the settings before the renderer starts lets the mode open with BIM-Track as
        // its source.
        settings.ApplySettings();

        FakeCad.Raise(views.Cad.RenderingSync, nameof(Eltador.Cad.RenderingSync.ICadRenderingSync.StartRendererRequested));
        var window = await TestViews.WaitForWindow<RendererWindow>();
        await window.SwitchGuiModeAsync(GuiMode.Collaboration);
        await TestViews.WaitFor(() => window.SidePanel is CollaborationPanel { Issues: not null });
        var panel = (CollaborationPanel)window.SidePanel!;
        var viewModel = (CollaborationPanelViewModel)panel.DataContext!;
        Assert.Equal(CollaborationIssuesSource.BimTrack, viewModel.IssuesProvider!.Source);
        Eltador.AvaloniaTheme.ApplicationCommands.New.Execute(null, panel);
        await TestViews.WaitFor(() => panel.EditingIssue?.Issue.DefaultViewport.Image is { } image && image != Guid.Empty);
        var issue = Assert.IsType<BimTrackIssue>(panel.EditingIssue!.Issue);
        issue.Title = "Door too narrow";
        Eltador.AvaloniaTheme.ApplicationCommands.Save.Execute(null, panel);
        await TestViews.WaitFor(() => panel.EditingIssue == null);

        viewModel.ActiveIssue = null;
        viewModel.ActiveIssue = issue;
        await TestViews.WaitFor(() => panel.EditingIssue?.Issue == issue);
        // Reopening an issue that was just saved must not prompt.
        Assert.False(panel.SavePromptRequired);
        // Priority and type have to be values taken from the snapshot's own lists.
        issue.Priority = viewModel.CollaborationSnapshotData.Priorities.Cast<BimTrackValue>().Single(p => p.Name == "Low");
        issue.Type = viewModel.CollaborationSnapshotData.IssueTypes.Cast<BimTrackValue>().Single(t => t.Name == "Clash");
        Assert.True(panel.SavePromptRequired);
        Eltador.AvaloniaTheme.ApplicationCommands.Save.Execute(null, panel);
        await TestViews.WaitFor(() => panel.EditingIssue == null);

        // Opened again, the editor shows the issue's type and priority, and saving keeps them.
        viewModel.ActiveIssue = null;
        viewModel.ActiveIssue = issue;
        CollaborationIssueBimTrackView? editor = null;
        await TestViews.WaitFor(() => (editor = panel.GetVisualDescendants().OfType<CollaborationIssueBimTrackView>().FirstOrDefault()) is { IsLoaded: true });
        // The second and third combo boxes show the type and the priority, in that order.
        Assert.Equal(["Clash", "Low"], editor!.GetVisualDescendants().OfType<ComboBox>().Skip(1).Take(2).Select(c => ((BimTrackValue?)c.SelectedItem)?.Name));
        issue.Title = "Door much too narrow";
        Eltador.AvaloniaTheme.ApplicationCommands.Save.Execute(null, panel);
        await TestViews.WaitFor(() => panel.EditingIssue == null);

        // The only object in the document is the settings record, so the issues and images went to
        // BIM-Track and not into the document.
        Assert.Single(store.GetAllStoredData(document));
        // A view model resolved fresh from the container reloads the issues from BIM-Track rather
        // than from the edited one.
        var reloaded = views.Container.Resolve<CollaborationPanelViewModel>();
        reloaded.BeginLoadIssues(CollaborationPanelViewModel.DefaultSortDescription);
        var listed = Assert.IsType<BimTrackIssue>(Assert.Single(await reloaded.Issues));
        Assert.Equal((1UL, "Door much too narrow", "Low", "Clash"), (listed.Id, listed.Title, ((BimTrackValue?)listed.Priority)?.Name, ((BimTrackValue?)listed.Type)?.Name));
        using var thumbnail = await reloaded.CollaborationImageProvider!.GetThumbnailAsync(listed.DefaultViewport.Image, default);
        Assert.Equal(96, thumbnail!.Width);
    }

    /// <summary>The start's container over the document's embedded data, with the product account signed in.</summary>
    private static Task<TestViews> StartSignedInAsync(ICadEmbeddedData embeddedData, ICadDocument document)
    {
        // An account that is already authenticated with an access token, so BIM-Track sign-in can
        // go ahead.
        var account = FakeCad.Create<Chaos.Accounts.Services.IChaosAccountManager>(new()
        {
            ["State"] = Chaos.Accounts.Services.AccountState.Authenticated,
            ["AccessToken"] = "token-1",
        });
        return TestViews.StartAsync(builder =>
        {
            builder.RegisterInstance(embeddedData).As<ICadEmbeddedData>();
            // ExternallyOwned stops Autofac from disposing this instance when the container is
            // disposed.
            builder.RegisterInstance(account).ExternallyOwned();
        }, document);
    }

    /// <summary>
    /// The V-Ray scene dialog lists the document's two views. Export stays disabled until one is
    /// picked, and exporting closes the dialog.
    /// </summary>
    [AvaloniaFact]
    public async Task TheVraySceneDialogExportsThePickedViews()
    {
        var document = FakeCad.Create<ICadDocument>(new() { ["Name"] = "House", ["IsClosed"] = false, ["SupportsEmbeddedData"] = true, ["IsAccessible"] = true });
        var embeddedData = FakeCad.Create<ICadEmbeddedData>(new() { ["EltadorViews"] = new MemoryDataObjects(), ["CollaborationIssues"] = new MemoryDataObjects() });
        // Every view belongs to the document and answers with a default sun position and a
        // perspective camera.
        Eltador.Cad.Views.ICadView View(string name) => FakeCad.Create<Eltador.Cad.Views.ICadView>(new()
        {
            ["Document"] = document,
            ["Name"] = name,
            ["GetSunPositionAsync"] = Task.FromResult<Eltador.Cad.Views.SunPosition>(new Eltador.Cad.Views.ExplicitSunPosition()),
            ["GetCameraAsync"] = Task.FromResult<Eltador.Cad.Views.Camera>(new Eltador.Cad.Views.PerspectiveCamera()),
        });
        var views = FakeCad.Create<Eltador.Cad.Views.ICadViews>(new() { ["GetAllViewsAsync"] = Task.FromResult(new[] { View("Front"), View("Garden") }) });
        await using var app = await TestViews.StartAsync(builder =>
        {
            builder.RegisterInstance(embeddedData).As<ICadEmbeddedData>();
            builder.RegisterInstance(views).As<Eltador.Cad.Views.ICadViews>();
        }, document);

        var dialog = app.Container.Resolve<Eltador.Views.VrayScene.VraySceneDialog>();
        dialog.Show();
        // The views load in the background, so the test waits until both are listed.
        await TestViews.WaitFor(() => dialog.FindControl<Eltador.Views.Screenshot.ViewSelectorControl>("ViewSelectorControl")!.ViewModel.Views is { Count: 2 });
        var selector = dialog.FindControl<Eltador.Views.Screenshot.ViewSelectorControl>("ViewSelectorControl")!.ViewModel;
        Assert.False(Eltador.Views.VrayScene.VraySceneDialog.ExportCommand.CanExecute(null, dialog));

        // Picking "Garden" enables export, and only that view is passed on as selected.
        selector.Views!.Single(v => v.Name == "Garden").IsSelected = true;
        Assert.True(Eltador.Views.VrayScene.VraySceneDialog.ExportCommand.CanExecute(null, dialog));
        Assert.Equal(["Garden"], dialog.SelectedViews!.Select(v => v.Name));
        Eltador.Views.VrayScene.VraySceneDialog.ExportCommand.Execute(null, dialog);
        Assert.False(dialog.IsVisible);
    }

    /// <summary>
    /// Each call gets a new store and document, so two panels share nothing but the name they are
    /// given. The document supports embedded data and is not closed.
    /// </summary>
    private static (CollaborationPanelViewModel ViewModel, ICadEmbeddedDataObjects Store, ICadDocument Document) Panel(string documentName)
    {
        var document = FakeCad.Create<ICadDocument>(new() { ["Name"] = documentName, ["IsClosed"] = false, ["SupportsEmbeddedData"] = true });
        var documents = FakeCad.Create<ICadDocuments>(new() { ["ActiveDocument"] = document });
        var store = new MemoryDataObjects();
        var embeddedData = FakeCad.Create<ICadEmbeddedData>(new() { ["CollaborationIssues"] = store });
        return (new CollaborationPanelViewModel(documents, embeddedData, new BcfImporterExporter()), store, document);
    }

    /// <summary>
    /// The bitmap is filled with one colour so that the stored image has set pixels.
    /// </summary>
    private static SKBitmap Bitmap(int width, int height)
    {
        var bitmap = new SKBitmap(width, height);
        bitmap.Erase(SKColors.Orange);
        return bitmap;
    }

    /// <summary>A document's embedded data kept in memory, as the host keeps it in the model.</summary>
    private sealed class MemoryDataObjects : ICadEmbeddedDataObjects
    {
        /// <summary>
        /// Objects are keyed by identifier alone and the document argument is ignored, which works
        /// because each store here belongs to a single document.
        /// </summary>
        private readonly Dictionary<DataObjectIdentifier, DataObject> _objects = [];

        public event EventHandler<DataObjectsModifiedEventArgs>? DataObjectsModified;

        /// <summary>
        /// Returns a new array, so later writes do not change a result already taken.
        /// </summary>
        public DataObject[] GetAllStoredData(ICadDocument document) => _objects.Values.ToArray();

        public DataObject? GetStoredData(ICadDocument document, DataObjectIdentifier identifier) => _objects.GetValueOrDefault(identifier);

        /// <summary>
        /// A set operation adds or replaces the object under its identifier, and any other
        /// operation removes that identifier. The change event is raised once per batch, even an
        /// empty one, and the returned task is already complete.
        /// </summary>
        public Task ExecuteOperationsAsync(ICadDocument document, CadEmbeddedDataOperation[] operations)
        {
            foreach (var operation in operations)
            {
                if (operation is SetEmbeddedDataOperation set)
                {
                    _objects[set.Identifier] = set.DataObject;
                }
                else
                {
                    _objects.Remove(operation.Identifier);
                }
            }
            DataObjectsModified?.Invoke(this, new DataObjectsModifiedEventArgs { Document = document });
            return Task.CompletedTask;
        }
    }
}
