using Autofac;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.LogicalTree;
using Eltador.AvaloniaTheme;
using Eltador.Cad.RenderingSync;
using Eltador.RendererApi.StandIn;
using Eltador.Time;
using Eltador.ViewModels;
using Eltador.ViewModels.Feedback;
using Eltador.ViewModels.Uploads;
using Eltador.Views.Feedback;
using Eltador.Views.Help;
using Eltador.Views.UploadsMigration;
using static Eltador.Views.Tests.TestViews;

namespace Eltador.Views.Tests;

/// <summary>The help panel, the trial survey and the upload-migration prompts.</summary>
public class AccountAndHelpTests
{
    [AvaloniaFact]
    public async Task HelpPanelOpensWithItsKeyAndClosesFromItsCloseCommand()
    {
        await using var views = await StartAsync();
        FakeCad.Raise(views.Cad.RenderingSync, nameof(ICadRenderingSync.StartRendererRequested));
        var window = await WaitForWindow<RendererWindow>();
        await WaitFor(() => views.Container.Resolve<EltadorInstance>().IsRunning);

        var surface = (Control)((ContentControl)window.RendererPanel).Content!;
        surface.RaiseEvent(new KeyEventArgs { RoutedEvent = InputElement.KeyDownEvent, PhysicalKey = PhysicalKey.H });
        await WaitFor(() => window.HelpPanel is HelpPanel { IsLoaded: true });
        var panel = (HelpPanel)window.HelpPanel!;
        Assert.Contains(panel.GetLogicalDescendants().OfType<BulletedList>(), l => l.ItemCount > 0);

        HelpPanel.CloseHelpPanelCommand.Execute(null, panel);
        await WaitFor(() => window.HelpPanel is null);
        window.Close();
    }

    [AvaloniaFact]
    public async Task TrialSurveyReminderPutsTheOfferOffAndClosesTheDialog()
    {
        await using var views = await StartAsync(b => b.RegisterInstance(new ProjectSettings()).As<IProjectSettings>());
        var now = views.Container.Resolve<IDateTimeProvider>().UtcNow;
        var window = views.Container.Resolve<TrialSurveyWindow>();
        window.Show();
        var viewModel = (TrialSurveyViewModel)window.DataContext!;

        viewModel.Remind = "3";
        viewModel.CloseCommand.Execute(null);

        var settings = views.Container.Resolve<IProjectSettings>();
        Assert.True(window.IsClosed);
        Assert.True(settings.ShowTrialSurvey);
        Assert.InRange(settings.TrialSurveyReminderDate!.Value, now.AddDays(3), now.AddDays(3).AddMinutes(1));

        var never = views.Container.Resolve<TrialSurveyWindow>();
        never.Show();
        ((TrialSurveyViewModel)never.DataContext!).CloseCommand.Execute(null);
        Assert.False(settings.ShowTrialSurvey);
        Assert.Null(settings.TrialSurveyReminderDate);
    }

    [AvaloniaFact]
    public void MigrationPromptsListTheirCountsAndFailedUploads()
    {
        var prompt = new UploadsMigrationPrompt(2, 1, 3);
        Assert.Equal(6, prompt.ItemsCount);

        var created = new DateTime(2026, 1, 2, 3, 4, 5, DateTimeKind.Utc);
        var failed = new UploadMigrationFailedPrompt(
        [
            FailedUploadMigrationViewModel.Panorama("House", created, isStereo: true),
            FailedUploadMigrationViewModel.Standalone("Office", created),
        ]);
        var window = new Window { Content = new StackPanel { Children = { prompt, failed } } };
        window.Show();

        Assert.True(failed.HasFailedPanoramas);
        Assert.True(failed.HasFailedStandalones);
        var rows = failed.GetLogicalDescendants().OfType<ItemsControl>().Single().ItemsSource!.Cast<FailedUploadMigrationViewModel>().ToList();
        Assert.Equal(["House", "Office"], rows.Select(r => r.ProjectName));
        Assert.Equal(Localization.Panorama.Type_Stereo_Name, rows[0].TypeName);
        window.Close();
    }
}
