using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Headless.XUnit;
using Avalonia.Interactivity;
using Avalonia.Threading;
using Avalonia.VisualTree;

namespace Eltador.AvaloniaTheme.Tests;

public class ThemeTests
{
    [AvaloniaFact]
    public void RoutedCommandRunsThroughTheWindowsBindingAndItsCanExecuteDisablesTheButton()
    {
        var window = new CommandWindow();
        window.Show();
        Dispatcher.UIThread.RunJobs();
        var button = window.FindControl<Button>("SaveButton")!;
        var direct = window.FindControl<Button>("SaveAsButton")!;

        Assert.False(button.IsEffectivelyEnabled);
        Assert.False(direct.IsEffectivelyEnabled);

        window.CanSave = true;
        RoutedCommand.InvalidateRequerySuggested(window);
        Dispatcher.UIThread.RunJobs();
        Assert.True(button.IsEffectivelyEnabled);
        Assert.True(direct.IsEffectivelyEnabled);

        // What a click does: the button runs its command with its parameter, routed from the button.
        button.Command!.Execute(button.CommandParameter);
        direct.Command!.Execute(direct.CommandParameter);
        Assert.Equal(new object?[] { "draft", "copy" }, window.Saved);
    }

    [AvaloniaFact]
    public void RoutedCommandWithoutBindingOnTheRouteCannotExecute()
    {
        var window = new CommandWindow { CanSave = true };
        window.Show();

        Assert.False(ApplicationCommands.Delete.CanExecute(null, window));
        ApplicationCommands.Delete.Execute(null, window);
        Assert.True(ApplicationCommands.Save.CanExecute(null, window.FindControl<Button>("SaveButton")));
        Assert.Empty(window.Saved);
    }

    [AvaloniaFact]
    public async Task MessageBoxReturnsTheButtonPressed()
    {
        var owner = new EltadorWindow();
        owner.Show();

        var shown = MessageBox.ShowAsync(owner, "Title", "Body", footer => footer.WithYesButton().WithNoButton());
        Dispatcher.UIThread.RunJobs();
        var dialog = Assert.IsType<DialogWindow>(Assert.Single(owner.OwnedWindows));
        dialog.UpdateLayout();
        var no = dialog.GetVisualDescendants().OfType<Button>().Single(b => Equals(b.Content, Localization.Miscellaneous.Generic_No_Button));
        no.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));

        Assert.Equal(DialogResult.No, await shown);
    }

    [AvaloniaFact]
    public async Task CancellingTheTokenClosesTheMessageBoxWithNone()
    {
        var owner = new EltadorWindow();
        owner.Show();
        using var cancellation = new CancellationTokenSource();

        var shown = owner.ShowAsync("Title", "Body", footer => footer.WithOkButton(), cancellationToken: cancellation.Token);
        Dispatcher.UIThread.RunJobs();
        cancellation.Cancel();
        Dispatcher.UIThread.RunJobs();

        Assert.Equal(DialogResult.None, await shown);
        Assert.Empty(owner.OwnedWindows);
    }

    [AvaloniaFact]
    public void HyperlinkClickAsksTheBindingAboveItToOpenItsAddress()
    {
        var link = new ClickableLink { NavigateUri = new Uri("https://vendor.example/docs") };
        var window = new EltadorWindow { Content = new StackPanel { Children = { link } } };
        var opened = new List<object?>();
        RoutedCommand.GetCommandBindings(window).Add(new CommandBinding(HyperlinkButton.RequestNavigateCommand, (_, e) => opened.Add(e.Parameter)));
        window.Show();

        link.Click();

        Assert.Equal(new object?[] { link.NavigateUri }, opened);
    }

    /// <summary>A link that can be clicked from code, as a pointer click does.</summary>
    private sealed class ClickableLink : HyperlinkButton
    {
        public void Click() => OnClick();
    }

    [AvaloniaFact]
    public void SearchTextSetAboveATreeIsShownBoldInItsTextBlocks()
    {
        var block = new HighlightTextBlock { Text = "Steel beam B2" };
        var tree = new StackPanel { Children = { block } };

        HighlightTextBlock.SetHighlightText(tree, "beam");

        var runs = block.Inlines!.OfType<Avalonia.Controls.Documents.Run>().ToList();
        Assert.Equal(new[] { "Steel ", "beam", " B2" }, runs.Select(r => r.Text));
        Assert.Equal(Avalonia.Media.FontWeight.Bold, runs[1].FontWeight);
    }

    [AvaloniaFact]
    public void AnEmptyListShowsItsNoItemsMessageUntilItHasItems()
    {
        var items = new Avalonia.Collections.AvaloniaList<string>();
        var list = new ItemsControl { ItemsSource = items };
        EltadorApp.SetNoItemsMessage(list, "Nothing found");
        var window = new EltadorWindow { Content = list };
        window.Show();
        window.UpdateLayout();

        Assert.Equal("Nothing found", Assert.IsType<TextBlock>(AdornerLayer.GetAdorner(list)).Text);

        items.Add("Room 1");
        Assert.Null(AdornerLayer.GetAdorner(list));
    }

    [AvaloniaFact]
    public void LogarithmicSliderMovesByPowersOfTenAndResetsToItsDefault()
    {
        var slider = new InputSlider { Scale = InputSliderScale.Logarithmic10, Minimum = 1, Maximum = 1000, DefaultValue = 10 };
        var window = new EltadorWindow { Content = slider };
        window.Show();

        slider.SliderPosition = 2;
        Assert.Equal(100, slider.Value, 6);
        Assert.Equal(3, slider.SliderMaximum, 6);

        Assert.True(InputSlider.ApplyDefaultValueCommand.CanExecute(null, slider));
        InputSlider.ApplyDefaultValueCommand.Execute(null, slider);
        Assert.Equal(10, slider.Value, 6);
        Assert.False(InputSlider.ApplyDefaultValueCommand.CanExecute(null, slider));
    }

    [AvaloniaFact]
    public void ClearingAnOperationLeavesANewerOneInPlace()
    {
        var window = new EltadorWindow();
        var first = new ModalOperation("First", true);
        var second = new ModalOperation("Second", true);

        ModalOperation.SetModalOperation(window, first);
        ModalOperation.SetModalOperation(window, second);
        ModalOperation.ClearModalOperation(window, first);
        Assert.Same(second, window.ModalOperation);

        ModalOperation.ClearModalOperation(window, null);
        Assert.Null(window.ModalOperation);
    }

    [AvaloniaFact]
    public void ModalOperationCoversTheWindowAndItsCancelCancelsTheToken()
    {
        var window = new EltadorWindow { Content = new TextBox() };
        window.Show();
        using var cancellation = new CancellationTokenSource();

        window.SetModalOperation(new ModalOperation("Loading", new ProgressBar { IsIndeterminate = true }, cancellation));
        window.UpdateLayout();
        var presenter = window.GetVisualDescendants().OfType<ModalOperationPresenter>().Single();
        Assert.True(presenter.IsVisible);

        var cancel = presenter.GetVisualDescendants().OfType<Button>().Single(b => b.Name == "PART_CancelButton");
        Assert.True(cancel.IsVisible);
        cancel.Command!.Execute(cancel.CommandParameter);
        Assert.True(cancellation.IsCancellationRequested);

        window.ClearModalOperation();
        Assert.False(presenter.IsVisible);
    }

    [AvaloniaFact]
    public void EltadorIconFindsItsKeyInTheIconDictionary()
    {
        var icon = Assert.IsType<EltadorIcon>(new EltadorIconExtension("CloseButton").ProvideValue(null!));

        Assert.NotNull(icon.Theme);
        Assert.Same(icon.Theme, Avalonia.Application.Current!.FindResource("CloseButton"));
        Assert.Null(EltadorIcon.FindIconTheme("NoSuchIcon"));
    }
}

public class ThemeResourceTests
{
    [AvaloniaFact]
    public void NamedControlThemesResolveOnTheBaseThemeOfTheirControl()
    {
        var app = Avalonia.Application.Current!;

        var groupBox = Assert.IsType<Avalonia.Styling.ControlTheme>(app.FindResource("TitledContentTheme"));
        Assert.Equal(typeof(HeaderedContentControl), groupBox.TargetType);
        Assert.Same(app.FindResource(typeof(HeaderedContentControl)), groupBox.BasedOn);

        var control = new HeaderedContentControl { Theme = groupBox, Header = "Header", Content = "Body" };
        var window = new EltadorWindow { Content = control };
        window.Show();
        window.UpdateLayout();
        Assert.Contains(control.GetVisualDescendants(), v => v is ContentPresenter);
    }

    [AvaloniaFact]
    public void IncludedResourceFilesLoad()
    {
        foreach (var source in new[] { "Templates/Assets/CustomAssetResources.axaml", "Assets/Icons.xaml", "SimpleColorsLight.axaml", "Themes/SharedColors.axaml" })
        {
            var include = new Avalonia.Markup.Xaml.Styling.ResourceInclude((Uri?)null) { Source = new Uri("avares://Eltador.AvaloniaTheme/" + source) };
            Assert.True(include.Loaded.HasResources, source);
        }

        var grid = new Avalonia.Markup.Xaml.Styling.ResourceInclude((Uri?)null) { Source = new Uri("avares://Eltador.AvaloniaTheme/Templates/Assets/CustomAssetResources.axaml") };
        Assert.True(grid.Loaded.TryGetResource("CustomAssetGridTheme", null, out var theme));
        Assert.NotNull(((Avalonia.Styling.ControlTheme)theme!).BasedOn);
        Assert.True(new Avalonia.Markup.Xaml.Styling.StyleInclude((Uri?)null) { Source = new Uri("avares://Eltador.AvaloniaTheme/Controls/Controls.axaml") }.Loaded is not null);
    }
}
