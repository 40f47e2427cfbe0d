/*
 * Each test starts the views with TestViews.StartAsync. It either raises the CAD event that
 * requests a window (about, feedback, document panel) or resolves the window from the container.
 * It then waits for the window among the opened windows and drives its controls. Results are read
 * back from named controls, from view models, or from the store of the server that StartAsync
 * started. The Link and Button helpers find a control by its exact caption.
 */
using Autofac;
using Avalonia.Controls;
using Avalonia.Controls.Documents;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.LogicalTree;
using Avalonia.VisualTree;
using Eltador.AvaloniaTheme;
using HyperlinkButton = Eltador.AvaloniaTheme.HyperlinkButton;
using Eltador.Cad;
using Eltador.Cad.RenderingSync;
using Eltador.Cad.Documents;
using Eltador.Localization;
using Eltador.Versioning.Dto;
using Eltador.ViewModels;
using Eltador.Views.LicenseAcknowledgement;
using static Eltador.Views.Tests.TestViews;

namespace Eltador.Views.Tests;

/// <summary>The windows the plug-in's requests open, each through its job.</summary>
public class ViewJobsTests
{
    [AvaloniaFact]
    public async Task AboutShowsVersionsFindsTheUpdateAndOpensTheLicences()
    {
        await using var views = await StartAsync();
        // The request openers that StartAsync subscribes react to this event by opening the about
        // window.
        FakeCad.Raise(views.Cad.AboutDialog, nameof(ICadAboutDialog.OpenAboutDialogRequested));
        var about = await WaitForWindow<AboutWindow>();

        // The title is formatted with the host brand name set in StartAsync's environment.
        Assert.Equal(string.Format(Miscellaneous.About_Title, "SketchUp"), about.Title);
        var names = about.FindNameScope()!;
        Assert.Equal("1.0.0", names.Find<Run>("EltadorVersionRun")!.Text);
        Assert.EndsWith("(stand-in)", names.Find<Run>("RendererVersionRun")!.Text);

        // The version-check link opens a second window, found by its title.
        Click(Link(about, Miscellaneous.VersionCheck_ButtonTitle));
        var box = await WaitForWindow<Window>(w => w.Title == Miscellaneous.VersionCheck_Title);
        var notes = box.GetLogicalDescendants().OfType<BulletedList>().Single();
        // The notes list fills in asynchronously, so the test waits for text blocks first. Each
        // note renders a bullet block and then its text, so two notes give four blocks.
        await WaitFor(() => notes.GetVisualDescendants().OfType<TextBlock>().Any());
        Assert.Equal(["•", "Faster exports", "•", "Fixed the asset library"], notes.GetVisualDescendants().OfType<TextBlock>().Select(t => t.Text));
        Assert.Contains(box.GetLogicalDescendants().OfType<TextBlock>(), t => t.Text == Miscellaneous.VersionCheck_NewVersion_Title);
        box.Close();

        // The licence acknowledgement window must be owned by the about window.
        Click(Link(about, Miscellaneous.About_LicenseAcknolwedgement));
        var licences = await WaitForWindow<LicenseAcknowledgementWindow>();
        Assert.Same(about, licences.Owner);
    }

    [AvaloniaFact]
    public async Task UpdateAvailableShowsPreviewOrReleaseAndGivesTheAnswer()
    {
        await using var views = await StartAsync();
        (UpdateAvailableWindow Window, TabControl Tabs) Open(ReleaseKind kind)
        {
            // Each window is resolved from a child lifetime scope that holds the
            // UpdateDataResponse. The scope is disposed when Open returns, after the window has
            // been shown.
            using var scope = views.Container.BeginLifetimeScope(b => b.RegisterInstance(new UpdateDataResponse
            {
                Kind = kind, Version = "27.0.0", Notifications = ["Preview of 2027"],
            }));
            var window = scope.Resolve<UpdateAvailableWindow>();
            window.Show();
            return (window, window.GetLogicalDescendants().OfType<TabControl>().Single());
        }

        var (preview, previewTabs) = Open(ReleaseKind.Preview);
        // A preview release selects tab 0 and lists its notifications, while a release selects tab
        // 1. Each button sets its own Result.
        Assert.Equal(0, previewTabs.SelectedIndex);
        Assert.Equal(["Preview of 2027"], ((TabItem)previewTabs.SelectedItem!).GetLogicalDescendants().OfType<BulletedList>().Single().ItemsSource!.Cast<string>());
        Click(Button(preview, Miscellaneous.UpdateAvailable_Download_Button));
        Assert.Equal(UpdateAvailableWindow.DialogResult.Download, preview.Result);

        var (release, releaseTabs) = Open(ReleaseKind.Release);
        Assert.Equal(1, releaseTabs.SelectedIndex);
        Click(Button(release, Miscellaneous.UpdateAvailable_SkipVersion_Button));
        Assert.Equal(UpdateAvailableWindow.DialogResult.SkipVersion, release.Result);

        // A third window checks the Later button's RemindLater result.
        var (later, _) = Open(ReleaseKind.Release);
        Click(Button(later, Miscellaneous.UpdateAvailable_Later_Button));
        Assert.Equal(UpdateAvailableWindow.DialogResult.RemindLater, later.Result);
    }

    [AvaloniaFact]
    public async Task FeedbackRefusesAnEmptyEmailThenSendsThroughTheFeedbackService()
    {
        await using var views = await StartAsync();
        FakeCad.Raise(views.Cad.FeedbackDialog, nameof(ICadFeedbackDialog.OpenFeedbackDialogRequested));
        var window = await WaitForWindow<FeedbackWindow>();
        // Name, subject and message are filled in, but the email is left empty.
        window.ViewModel.Name = "Ada";
        window.ViewModel.Subject = "Crash on export";
        window.ViewModel.Message = "It stopped.";
        var names = window.FindNameScope()!;
        var send = names.Find<Button>("SaveButton")!;

        // The first send must put a validation error on EmailTextBox and store nothing on the
        // server.
        send.Command!.Execute(null);
        await WaitFor(() => DataValidationErrors.GetHasErrors(names.Find<TextBox>("EmailTextBox")!));
        Assert.Empty(views.Server.Store.Feedback);

        // With an email set, the second send stores exactly one finished feedback that carries the
        // entered fields, and the success message shows.
        window.ViewModel.Email = "ada@example.com";
        send.Command!.Execute(null);
        await WaitFor(() => names.Find<TextBlock>("SuccessMessage")!.IsVisible);
        var sent = Assert.Single(views.Server.Store.Feedback.Values);
        Assert.True(sent.IsFinished);
        Assert.Equal(("ada@example.com", "Crash on export", "Ada"), (sent.Data.CustomerEmail, sent.Data.Subject, sent.Data.CustomerName));
    }

    [AvaloniaFact]
    public async Task DocumentSelectListsTheDocumentsAndSelectsOne()
    {
        // Office is passed first, so StartAsync makes it the active document.
        var office = FakeCad.Create<ICadDocument>(new() { ["Name"] = "Office", ["IsClosed"] = false });
        var house = FakeCad.Create<ICadDocument>(new() { ["Name"] = "House", ["IsClosed"] = false });
        await using var views = await StartAsync(null, office, house);
        FakeCad.Raise(views.Cad.RenderingSync, nameof(ICadRenderingSync.OpenDocumentPanelRequested));
        var window = await WaitForWindow<DocumentSelectWindow>();
        var viewModel = (DocumentSelectViewModel)window.DataContext!;
        Assert.Same(office, viewModel.ActiveDocument);

        ListBoxItem? item = null;
        // Waits until House's list item is realized and loaded. Return on that item selects the
        // document and closes the window.
        await WaitFor(() => (item = window.GetVisualDescendants().OfType<ListBoxItem>().FirstOrDefault(i => i.Content == house)) is { IsLoaded: true });
        item!.RaiseEvent(new KeyEventArgs { RoutedEvent = InputElement.KeyDownEvent, Key = Key.Return });
        await WaitFor(() => !window.IsVisible);
        Assert.Same(house, viewModel.ActiveDocument);
    }

    /// <summary>
    /// Single throws unless exactly one control has the given caption.
    /// </summary>
    private static HyperlinkButton Link(Window window, string content) =>
        window.GetLogicalDescendants().OfType<HyperlinkButton>().Single(b => Equals(b.Content, content));

    private static Button Button(Window window, string content) =>
        window.GetLogicalDescendants().OfType<Button>().Single(b => Equals(b.Content, content));
}
