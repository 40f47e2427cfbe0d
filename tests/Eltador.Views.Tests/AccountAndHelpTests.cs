using Autofac;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.LogicalTree;
using Avalonia.Media;
using Avalonia.Threading;
using Avalonia.VisualTree;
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
        // Raising StartRendererRequested on the fake CAD opens the renderer window.
        FakeCad.Raise(views.Cad.RenderingSync, nameof(ICadRenderingSync.StartRendererRequested));
        var window = await WaitForWindow<RendererWindow>();
        // The key is only sent once the instance is running.
        await WaitFor(() => views.Container.Resolve<EltadorInstance>().IsRunning);

        // The key event goes to the control inside the renderer panel.
        var surface = (Control)((ContentControl)window.RendererPanel).Content!;
        surface.RaiseEvent(new KeyEventArgs { RoutedEvent = InputElement.KeyDownEvent, PhysicalKey = PhysicalKey.H });
        await WaitFor(() => window.HelpPanel is HelpPanel { IsLoaded: true });
        var panel = (HelpPanel)window.HelpPanel!;
        // Takes the first line of the localized general items, trimmed, as the list displays it.
        var shortcut = Localization.Help.HelpPanel_General_Items.Split('\n')[0].Trim();
        // Waits for that line, because the list items render after the panel has loaded.
        await WaitFor(() => panel.GetVisualDescendants().OfType<BulletedList>().SelectMany(l => l.GetVisualDescendants().OfType<TextBlock>()).Any(t => t.Text == shortcut));

        // The command is executed with the panel as its target.
        HelpPanel.CloseHelpPanelCommand.Execute(null, panel);
        await WaitFor(() => window.HelpPanel is null);
        window.Close();
    }

    [AvaloniaFact]
    public async Task TrialSurveyReminderPutsTheOfferOffAndClosesTheDialog()
    {
        // Registers a plain ProjectSettings instance, so the test reads the same object the dialog
        // writes to.
        await using var views = await StartAsync(b => b.RegisterInstance(new ProjectSettings()).As<IProjectSettings>());
        var now = views.Container.Resolve<IDateTimeProvider>().UtcNow;
        var window = views.Container.Resolve<TrialSurveyWindow>();
        window.Show();
        var viewModel = (TrialSurveyViewModel)window.DataContext!;

        // Remind takes a number of days, given as a string.
        viewModel.Remind = "3";
        viewModel.CloseCommand.Execute(null);

        var settings = views.Container.Resolve<IProjectSettings>();
        Assert.True(window.IsClosed);
        Assert.True(settings.ShowTrialSurvey);
        // The window allows one minute after now, because the dialog reads the clock after the
        // test did.
        Assert.InRange(settings.TrialSurveyReminderDate!.Value, now.AddDays(3), now.AddDays(3).AddMinutes(1));

        // A fresh window and view model are closed without choosing a reminder, which turns the
        // survey off and clears the date.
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
        // Worked example: 2 + 1 + 3 = 6.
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
        // The isStereo flag selects the stereo type name.
        Assert.Equal(Localization.Panorama.Type_Stereo_Name, rows[0].TypeName);
        window.Close();
    }
}

/// <summary>The colour picker writing the setting behind it.</summary>
public class ColorPickerTests
{
    [AvaloniaFact]
    public async Task PickedColourIsWrittenAtOnceOrWhenTheFlyoutCloses()
    {
        var direct = new ColorSetting { ActiveValue = new GlmSharp.vec4(0, 0, 1, 1) };
        var onClose = new ColorSetting { ActiveValue = new GlmSharp.vec4(0, 1, 0, 1) };
        // With BindingDelay 0, each colour change is written to the setting at once.
        var directPicker = new Settings.ColorPicker { DataContext = direct, TargetType = typeof(GlmSharp.vec4), BindingDelay = 0 };
        // ChangeValueOnClose holds changes back until the flyout closes.
        var onClosePicker = new Settings.ColorPicker { DataContext = onClose, TargetType = typeof(GlmSharp.vec4), ChangeValueOnClose = true };
        var window = new Window { Content = new StackPanel { Children = { directPicker, onClosePicker } } };
        window.Show();
        // Lets the pickers pick up their DataContext before the test reads them.
        Dispatcher.UIThread.RunJobs();

        var directColor = directPicker.GetVisualDescendants().OfType<ColorPicker>().First();
        // The vec4 (0,0,1,1) shows up as blue.
        Assert.Equal(Colors.Blue, directColor.Color);
        directColor.Color = Colors.Red;
        Dispatcher.UIThread.RunJobs();
        Assert.Equal(new GlmSharp.vec4(1, 0, 0, 1).ToString(), direct.ActiveValue.ToString());

        var onCloseColor = onClosePicker.GetVisualDescendants().OfType<ColorPicker>().First();
        // The colour is built with FromRgb because Avalonia's Colors.Green is 0,128,0, not full
        // green.
        Assert.Equal(Color.FromRgb(0, 255, 0), onCloseColor.Color);
        var button = onCloseColor.GetVisualDescendants().OfType<DropDownButton>().First();
        // Opens the flyout, so the colour change stays pending until it closes.
        button.Flyout!.ShowAt(button);
        onCloseColor.Color = Colors.Red;
        Dispatcher.UIThread.RunJobs();
        // The value is still green while the flyout is open.
        Assert.Equal(new GlmSharp.vec4(0, 1, 0, 1).ToString(), onClose.ActiveValue.ToString());
        button.Flyout.Hide();
        // The write-back waits the picker's binding delay.
        await WaitFor(() => onClose.ActiveValue.ToString() == new GlmSharp.vec4(1, 0, 0, 1).ToString());
        window.Close();
    }

    [AvaloniaFact]
    public void SettingsExportErrorsAreListedInTheGrid()
    {
        var view = new Settings.SettingsExportFailedView();
        var window = new Window { Content = view };
        window.Show();
        // The list is set after the window is shown, and RunJobs then lets the grid render the
        // row.
        view.ErrorsList = [new Settings.ExportSettingsError { Setting = "Sky", FilePath = "/tmp/sky.hdr" }];
        Dispatcher.UIThread.RunJobs();

        var grid = view.GetLogicalDescendants().OfType<DataGrid>().Single();
        Assert.Equal("Sky", grid.ItemsSource!.Cast<Settings.ExportSettingsError>().Single().Setting);
        // The file path is rendered as text in the grid.
        Assert.Contains(grid.GetVisualDescendants().OfType<TextBlock>(), t => t.Text == "/tmp/sky.hdr");
        window.Close();
    }

    /// <summary>
    /// A bindable setting for the picker; SetProperty stores the new value and raises the change
    /// notification.
    /// </summary>
    private sealed class ColorSetting : ObservableObject
    {
        private GlmSharp.vec4 _activeValue;

        public GlmSharp.vec4 ActiveValue
        {
            get => _activeValue;
            set => SetProperty(ref _activeValue, value);
        }
    }
}
