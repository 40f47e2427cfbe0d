/*
 * Text controls for the theme's views. HyperlinkButton, when it has no command of its own, sends
 * its address up the tree through a RoutedCommand that starts at the link. FlowingText,
 * HighlightTextBlock and BulletedList build their content again whenever the property it depends
 * on changes. FlowingText and HighlightTextBlock replace their Inlines with new runs, and
 * BulletedList wraps each item in a row with its marker. SearchBox and NumericTextBox act on keys
 * and typed text before the base text box sees them.
 */
using System.Collections;
using Avalonia;
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.Controls.Documents;
using Avalonia.Controls.Presenters;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Media;
using Avalonia.Metadata;

namespace Eltador.AvaloniaTheme;

/// <summary>A button shown as a link; clicked without its own command it asks <see cref="RequestNavigateCommand"/> to open <see cref="NavigateUri"/>.</summary>
public class HyperlinkButton : Button
{
    /// <summary>
    /// The address given to RequestNavigateCommand as its parameter when the link is clicked
    /// without a command of its own.
    /// </summary>
    public static readonly StyledProperty<Uri?> NavigateUriProperty =
        AvaloniaProperty.Register<HyperlinkButton, Uri?>(nameof(NavigateUri));

    /// <summary>The decorations of the link text: underlined unless set otherwise.</summary>
    public static readonly StyledProperty<TextDecorationCollection?> TextDecorationsProperty =
        AvaloniaProperty.Register<HyperlinkButton, TextDecorationCollection?>(nameof(TextDecorations), Avalonia.Media.TextDecorations.Underline);

    public TextDecorationCollection? TextDecorations
    {
        get => GetValue(TextDecorationsProperty);
        set => SetValue(TextDecorationsProperty, value);
    }

    /// <summary>Routed from the link; a binding above it (ShellExecutor's) opens the address.</summary>
    public static RoutedCommand RequestNavigateCommand { get; } = new(nameof(RequestNavigateCommand), typeof(HyperlinkButton));

    public Uri? NavigateUri
    {
        get => GetValue(NavigateUriProperty);
        set => SetValue(NavigateUriProperty, value);
    }

    /// <summary>
    /// base.OnClick runs any bound Command first. The navigate request is sent only when no Command
    /// is set and an address is, with this button as the target. If no binding on the route takes
    /// the request, nothing happens.
    /// </summary>
    protected override void OnClick()
    {
        base.OnClick();
        if (Command is null && NavigateUri is not null)
        {
            RequestNavigateCommand.Execute(NavigateUri, this);
        }
    }
}

/// <summary>Page heading.</summary>
public class Heading1 : TextBlock
{
    /// <summary>
    /// Its own style key, so styles written for Heading1 apply instead of those for a plain
    /// TextBlock.
    /// </summary>
    protected override Type StyleKeyOverride => typeof(Heading1);
}

/// <summary>Section heading.</summary>
public class Heading2 : TextBlock
{
    protected override Type StyleKeyOverride => typeof(Heading2);
}

/// <summary>
/// A text with items flowing in it: <see cref="BaseText"/> holds placeholders {0}, {1}, … that are
/// replaced by the <see cref="Items"/> of that index (controls such as links, or texts).
/// </summary>
public class FlowingText : TextBlock
{
    public static readonly StyledProperty<string?> BaseTextProperty =
        AvaloniaProperty.Register<FlowingText, string?>(nameof(BaseText));

    static FlowingText()
    {
        // A new BaseText rebuilds the inlines; the constructor does the same when Items change.
        BaseTextProperty.Changed.AddClassHandler<FlowingText>((text, _) => text.Rebuild());
    }

    public FlowingText()
    {
        Items.CollectionChanged += (_, _) => Rebuild();
    }

    /// <summary>
    /// Styled as a plain TextBlock.
    /// </summary>
    protected override Type StyleKeyOverride => typeof(TextBlock);

    public string? BaseText
    {
        get => GetValue(BaseTextProperty);
        set => SetValue(BaseTextProperty, value);
    }

    [Content]
    public AvaloniaList<object> Items { get; } = new();

    /// <summary>
    /// Builds a new InlineCollection each time. For example, BaseText "See {0} or {1}" with Items
    /// [a link, "help"] gives Run "See ", the link in an InlineUIContainer, Run " or " and Run
    /// "help". A placeholder whose index is not in Items adds nothing, and braces around anything
    /// other than digits stay as plain text.
    /// </summary>
    private void Rebuild()
    {
        var inlines = new InlineCollection();
        var text = BaseText ?? string.Empty;
        var position = 0;
        foreach (System.Text.RegularExpressions.Match match in System.Text.RegularExpressions.Regex.Matches(text, @"\{(\d+)\}"))
        {
            if (match.Index > position)
            {
                inlines.Add(new Run(text[position..match.Index]));
            }

            // The digits are read with the invariant culture. A number too large for int makes
            // int.Parse throw.
            var index = int.Parse(match.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture);
            if (index < Items.Count)
            {
                // An Inline is added as it is, and a Control is wrapped in an InlineUIContainer.
                // Any other item, null included, becomes a Run of its ToString text.
                inlines.Add(Items[index] switch
                {
                    Inline inline => inline,
                    Control control => new InlineUIContainer(control),
                    var item => new Run(item?.ToString()),
                });
            }

            position = match.Index + match.Length;
        }

        if (position < text.Length)
        {
            inlines.Add(new Run(text[position..]));
        }

        // A rebuild wraps a control in a new container while the old container may still hold it.
        // Emptying the old container leaves the control held only by the new one.
        foreach (var inline in inlines)
        {
            if (inline is InlineUIContainer { Child: { } child } && child.Parent is InlineUIContainer old && !ReferenceEquals(old, inline))
            {
                old.Child = null!;
            }
        }

        Inlines = inlines;
    }
}

/// <summary>How the items of a <see cref="BulletedList"/> are marked.</summary>
public enum BulletType
{
    Disc,
    OpenCircle,
    Latin,
    Numeric,
}

/// <summary>A list shown with bullets (or letters or numbers); <see cref="Text"/> makes one item of each line.</summary>
public class BulletedList : ItemsControl
{
    public static readonly StyledProperty<string?> TextProperty =
        AvaloniaProperty.Register<BulletedList, string?>(nameof(Text));

    public static readonly StyledProperty<BulletType> BulletTypeProperty =
        AvaloniaProperty.Register<BulletedList, BulletType>(nameof(BulletType));

    public BulletType BulletType
    {
        get => GetValue(BulletTypeProperty);
        set => SetValue(BulletTypeProperty, value);
    }

    /// <summary>The marker of the item at <paramref name="index"/>: •, ◦, a., b., … or 1., 2., ….</summary>
    public static string GetBullet(BulletType type, int index) => type switch
    {
        BulletType.OpenCircle => "◦",
        BulletType.Latin => (char)('a' + index) + ".",
        BulletType.Numeric => (index + 1).ToString(System.Globalization.CultureInfo.InvariantCulture) + ".",
        _ => "•",
    };

    /// <summary>
    /// Every item gets a fresh ContentPresenter, and NeedsContainerOverride says yes even for items
    /// that are controls, so the row with the bullet can be built around them.
    /// </summary>
    protected override Control CreateContainerForItemOverride(object? item, int index, object? recycleKey) => new ContentPresenter();

    protected override bool NeedsContainerOverride(object? item, int index, out object? recycleKey)
    {
        recycleKey = null;
        return true;
    }

    /// <summary>
    /// The row is built only when there is no ItemTemplate. The bullet is docked left with a
    /// 6-pixel gap. An item that is a Control is placed as it is; any other item becomes wrapping
    /// text. For example, index 2 with Latin gives "c." and with Numeric gives "3.".
    /// </summary>
    protected override void PrepareContainerForItemOverride(Control container, object? item, int index)
    {
        base.PrepareContainerForItemOverride(container, item, index);
        if (container is ContentPresenter presenter && ItemTemplate is null)
        {
            var row = new DockPanel();
            var bullet = new TextBlock { Text = GetBullet(BulletType, index), Margin = new Thickness(0, 0, 6, 0) };
            DockPanel.SetDock(bullet, Dock.Left);
            row.Children.Add(bullet);
            row.Children.Add(item as Control ?? new TextBlock { Text = item?.ToString(), TextWrapping = TextWrapping.Wrap });
            presenter.Content = row;
        }
    }

    static BulletedList()
    {
        // Each line becomes one item, trimmed, and empty lines are dropped, so "a\n\n b " gives
        // ["a", "b"]. Trimming also removes a trailing '\r'. A null Text sets ItemsSource to null.
        TextProperty.Changed.AddClassHandler<BulletedList>((list, e) =>
            list.ItemsSource = (e.NewValue as string)?.Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries));
    }

    public string? Text
    {
        get => GetValue(TextProperty);
        set => SetValue(TextProperty, value);
    }
}

/// <summary>
/// A text block that shows every match of <see cref="HighlightText"/> in bold. The text to
/// highlight is inherited, so it can be set once on a list or tree above the blocks.
/// </summary>
public class HighlightTextBlock : TextBlock
{
    /// <summary>
    /// Inherited, so a value set on an ancestor reaches every HighlightTextBlock below it.
    /// </summary>
    public static readonly AttachedProperty<string?> HighlightTextProperty =
        AvaloniaProperty.RegisterAttached<HighlightTextBlock, Control, string?>(nameof(HighlightText), inherits: true);

    public static string? GetHighlightText(Control element) => element.GetValue(HighlightTextProperty);

    public static void SetHighlightText(Control element, string? value) => element.SetValue(HighlightTextProperty, value);

    static HighlightTextBlock()
    {
        // Highlighting runs again when either the search text or the block's own text changes.
        HighlightTextProperty.Changed.AddClassHandler<HighlightTextBlock>((block, _) => block.Highlight());
        TextProperty.Changed.AddClassHandler<HighlightTextBlock>((block, _) => block.Highlight());
    }

    /// <summary>
    /// Styled as a plain TextBlock.
    /// </summary>
    protected override Type StyleKeyOverride => typeof(TextBlock);

    public string? HighlightText
    {
        get => GetValue(HighlightTextProperty);
        set => SetValue(HighlightTextProperty, value);
    }

    /// <summary>
    /// Set while Highlight assigns Text or Inlines, so the change handlers it fires return at once
    /// instead of starting Highlight again.
    /// </summary>
    private bool _highlighting;

    private void Highlight()
    {
        if (_highlighting)
        {
            return;
        }

        var text = Text ?? string.Empty;
        var highlight = HighlightText;
        if (string.IsNullOrEmpty(highlight))
        {
            // With nothing to highlight, the inlines are dropped and the plain text is set again.
            _highlighting = true;
            Inlines = null;
            Text = text;
            _highlighting = false;
            return;
        }

        var inlines = new InlineCollection();
        var position = 0;
        // The search is ordinal and ignores case. After each match it continues from the match's
        // end, so matches never overlap. For example, text "Cable cab" with highlight "cab" gives
        // bold "Cab", Run "le " and bold "cab". Bold runs keep the casing of the text, not of the
        // search.
        for (var index = text.IndexOf(highlight, StringComparison.OrdinalIgnoreCase); index >= 0; index = text.IndexOf(highlight, position, StringComparison.OrdinalIgnoreCase))
        {
            if (index > position)
            {
                inlines.Add(new Run(text[position..index]));
            }

            inlines.Add(new Run(text.Substring(index, highlight.Length)) { FontWeight = FontWeight.Bold });
            position = index + highlight.Length;
        }

        if (position < text.Length)
        {
            inlines.Add(new Run(text[position..]));
        }

        _highlighting = true;
        Inlines = inlines;
        _highlighting = false;
    }
}

/// <summary>A text box for searching: Enter runs <see cref="Command"/> with the text; Escape clears it.</summary>
public class SearchBox : TextBox
{
    /// <summary>
    /// Executed with the box's current Text as its parameter.
    /// </summary>
    public static readonly StyledProperty<System.Windows.Input.ICommand?> CommandProperty =
        AvaloniaProperty.Register<SearchBox, System.Windows.Input.ICommand?>(nameof(Command));

    /// <summary>
    /// True by default: a pointer press in the box also gives it focus.
    /// </summary>
    public static readonly StyledProperty<bool> IsTextBoxFocusedOnPointerPressedProperty =
        AvaloniaProperty.Register<SearchBox, bool>(nameof(IsTextBoxFocusedOnPointerPressed), true);

    // Its own style key, so the views' SearchBox styles apply; its theme is the text box's (NamedControlThemes).
    protected override Type StyleKeyOverride => typeof(SearchBox);

    public System.Windows.Input.ICommand? Command
    {
        get => GetValue(CommandProperty);
        set => SetValue(CommandProperty, value);
    }

    public bool IsTextBoxFocusedOnPointerPressed
    {
        get => GetValue(IsTextBoxFocusedOnPointerPressedProperty);
        set => SetValue(IsTextBoxFocusedOnPointerPressedProperty, value);
    }

    /// <summary>
    /// Enter runs the command only when CanExecute accepts the current text; otherwise the key
    /// falls through to the base handling. Escape is handled here only when there is text to clear;
    /// on an empty box it also goes to the base handling.
    /// </summary>
    protected override void OnKeyDown(KeyEventArgs e)
    {
        if (e.Key == Key.Enter && Command?.CanExecute(Text) == true)
        {
            Command.Execute(Text);
            e.Handled = true;
            return;
        }

        if (e.Key == Key.Escape && !string.IsNullOrEmpty(Text))
        {
            Clear();
            e.Handled = true;
            return;
        }

        base.OnKeyDown(e);
    }

    protected override void OnPointerPressed(PointerPressedEventArgs e)
    {
        // The base handling runs before the optional Focus call.
        base.OnPointerPressed(e);
        if (IsTextBoxFocusedOnPointerPressed)
        {
            Focus();
        }
    }
}

/// <summary>A text box that takes digits, one decimal separator and a leading minus only.</summary>
public class NumericTextBox : TextBox
{
    /// <summary>
    /// Styled as a plain TextBox.
    /// </summary>
    protected override Type StyleKeyOverride => typeof(TextBox);

    protected override void OnTextInput(TextInputEventArgs e)
    {
        // The separator comes from the current culture. Every character of the typed text must be
        // a digit, a character of that separator, or '-'. Text that fails is swallowed by marking
        // the event handled, so the base text box never inserts it.
        var separator = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
        if (e.Text is { } input && !input.All(c => char.IsDigit(c) || separator.Contains(c) || c == '-'))
        {
            e.Handled = true;
            return;
        }

        base.OnTextInput(e);
    }
}
