/*
 * Gates the program on license acceptance and renders the license texts for display.
 * EnsureLicenseAcceptanceAsync checks a per-process static flag and then a persisted provider
 * flag, and shows this window only when neither is true. It throws OperationCanceledException
 * unless Accept ran. The window loads two HTML assets and converts a small set of elements into
 * Avalonia inlines shown on separate tabs. Routed commands switch tabs, and any view-model
 * property change requeries them so Accept enables when the view model's IsLicenseAccepted
 * changes.
 */
using Autofac;
using Avalonia.Controls;
using Avalonia.Controls.Documents;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Avalonia.Platform;
using Eltador.AvaloniaTheme;
using Eltador.Cad;
using Eltador.EltadorSettings;
using Eltador.ViewModels.Licensing;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using System.Xml.XPath;

using Mvvm = Eltador.ViewModels.License;

namespace Eltador.Views.Licensing
{
    public partial class LicenseAcceptanceWindow : DialogWindow
    {
        #region Fields

        /// <summary>
        /// By keeping track of the user's decision here, we can save time and avoid redundant consult.
        /// </summary>
        private static bool? _licenseAccepted;
        /// <summary>
        /// Resolved in the constructor and set as DataContext; its PropertyChanged drives command
        /// requery.
        /// </summary>
        private readonly Mvvm.LicenseAcceptanceViewModel _viewModel;
        /// <summary>
        /// Used only to save general settings when the window closes.
        /// </summary>
        private readonly ISettingsDataProvider _settingsDataProvider;
        /// <summary>
        /// Resolved before InitializeComponent and read each time DocsChaosTelemetryUri is
        /// evaluated.
        /// </summary>
        private readonly ICadEnvironment _cadEnvironment;

        #endregion

        #region Commands

        /// <summary>
        /// Each command has a matching _Executed handler below; only Accept also has a CanExecute
        /// handler.
        /// </summary>
        public static RoutedCommand EulaCommand { get; } = new RoutedCommand(nameof(EulaCommand), null);
        public static RoutedCommand GcppCommand { get; } = new RoutedCommand(nameof(GcppCommand), null);
        public static RoutedCommand BackCommand { get; } = new RoutedCommand(nameof(BackCommand), null);
        public static RoutedCommand AcceptCommand { get; } = new RoutedCommand(nameof(AcceptCommand), null);
        public static RoutedCommand CancelCommand { get; } = new RoutedCommand(nameof(CancelCommand), null);
        public static RoutedCommand CloseCommand { get; } = new RoutedCommand(nameof(CloseCommand), null);

        #endregion

        /// <summary>
        /// Computed on every read from the environment's host CAD, and may be null.
        /// </summary>
        public string? DocsChaosTelemetryUri => ExternalLinks.DocsChaosTelemetry(_cadEnvironment.HostCad);

        #region Constructor

        public LicenseAcceptanceWindow()
        {
            AvaloniaContext.Current.Resolve(out _cadEnvironment);
            InitializeComponent();
            this.InstallHyperlinkButtonUriNavigation();
            // The handler is attached before DataContext is set, so view-model changes made
            // through bindings already trigger requery.
            AvaloniaContext.Current.Resolve(out _viewModel);
            _viewModel.PropertyChanged += OnViewModelPropertyChanged;
            AvaloniaContext.Current.Resolve(out _settingsDataProvider);
            DataContext = _viewModel;
        }

        #endregion

        #region Dialog Overrides

        /// <summary>
        /// The base runs first, then the documents load while the window is already visible with a
        /// wait cursor.
        /// </summary>
        protected override async void OnLoaded(RoutedEventArgs e)
        {
            base.OnLoaded(e);
            await LoadLicenseAsync();
        }

        protected override void OnClosed(EventArgs e)
        {
            // Runs on every close, whether the dialog ended through Cancel or Close.
            _settingsDataProvider.SaveGeneralSettings();
            base.OnClosed(e);
        }

        /// <summary>
        /// Both documents are loaded before either viewer is filled, so a failed load leaves both
        /// empty; a parse failure on the second still leaves the first shown. The finally block
        /// restores the cursor in every case.
        /// </summary>
        internal async Task LoadLicenseAsync()
        {
            Cursor = new Cursor(StandardCursorType.Wait);

            try
            {
                XDocument htmlDocument = await LoadHtmlDocumentAsync("license.html");
                XDocument htmlDocument2 = await LoadHtmlDocumentAsync("gcpp.html");
                EulaScrollViewer.Content = BuildHtmlContent(htmlDocument);
                GcppScrollViewer.Content = BuildHtmlContent(htmlDocument2);
            }
            finally
            {
                Cursor = Cursor.Default;
            }
        }

        #endregion

        #region View Events

        void OnViewModelPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            // Makes Accept_CanExecute reread IsLicenseAccepted after any property change, not only
            // that one.
            RoutedCommand.InvalidateRequerySuggested(null);
        }

        void Eula_Executed(object? sender, ExecutedRoutedEventArgs e)
        {
            TabControl.SelectedItem = EulaPage;
        }

        void Gcpp_Executed(object? sender, ExecutedRoutedEventArgs e)
        {
            TabControl.SelectedItem = GcppPage;
        }

        void Back_Executed(object? sender, ExecutedRoutedEventArgs e)
        {
            TabControl.SelectedItem = MainPage;
        }

        void Accept_CanExecute(object? sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _viewModel.IsLicenseAccepted;
        }

        void Accept_Executed(object? sender, ExecutedRoutedEventArgs e)
        {
            // The static flag is what EnsureLicenseAcceptanceAsync reads. From here on, the dialog
            // result from Cancel or Close does not change the license outcome.
            _licenseAccepted = true;
            TabControl.SelectedItem = TelemeteryPage;
            Title = Localization.Licensing.TelemetryAcceptance_Title;
        }

        void Cancel_Executed(object? sender, ExecutedRoutedEventArgs e)
        {
            // The dialog result is false here, but EnsureLicenseAcceptanceAsync decides only from
            // _licenseAccepted.
            Close(false);
        }

        void Close_Executed(object? sender, ExecutedRoutedEventArgs e)
        {
            Close(true);
        }

        #endregion

        #region Static Members

        /// <summary>
        /// Example: on the first call the flag is null and the provider returns false, so the flag
        /// becomes false and the window is shown. If Accept runs, the provider is set to true and
        /// later calls return at once. If it doesn't, the method throws and the flag stays false,
        /// so the next call skips the provider and shows the window again.
        /// </summary>
        public static async Task EnsureLicenseAcceptanceAsync(IComponentContext context)
        {
            if (_licenseAccepted == true)
                return;

            var licenseAcceptanceProvider = context.Resolve<ILicenseAcceptanceProvider>();

            // The ??= reads the provider only while the flag is still null, so the provider is
            // read at most once per process.
            _licenseAccepted ??= licenseAcceptanceProvider.IsLicenseAccepted;

            if (_licenseAccepted == true)
                return;

            // The flag is checked only after the task returned by ShowAsync completes.
            await context.Resolve<SingleInstanceWindowManager<LicenseAcceptanceWindow>>().ShowAsync();

            if (!_licenseAccepted.GetValueOrDefault())
                throw new OperationCanceledException("User did not accept license.");

            //User has accepted license, update so the next time we don't need to show license.window
            licenseAcceptanceProvider.IsLicenseAccepted = true;
        }

        /// <summary>
        /// XDocument.LoadAsync needs well-formed XML, so the HTML assets must be XHTML-like or
        /// loading throws. The stream is disposed once loading finishes.
        /// </summary>
        static async Task<XDocument> LoadHtmlDocumentAsync(string resourceName, CancellationToken cancellationToken = default)
        {
            // Resources are read from the Eltador.Views assembly, so the HTML files must be
            // embedded there as Avalonia assets.
            Uri htmlResourceUri = new Uri($"avares://Eltador.Views/Resources/{resourceName}");
            using var htmlStream = AssetLoader.Open(htmlResourceUri);
            return await XDocument.LoadAsync(htmlStream, LoadOptions.None, cancellationToken);
        }

        /// <summary>
        /// The path is relative to the document node, so it matches only a root html element in no
        /// namespace. Each body child starts with an empty list stack.
        /// </summary>
        static SelectableTextBlock BuildHtmlContent(XDocument htmlDocument)
        {
            var control = new SelectableTextBlock { TextWrapping = TextWrapping.Wrap };
            // The collection is created here when the control has none.
            var inlines = control.Inlines ??= new();

            var nodes = htmlDocument.XPathSelectElements("html/body/*");

            foreach (var node in nodes)
            {
                ParseNode(node, inlines, new Stack<ListStatus>());
            }

            //Delete empty lines.
            while (inlines.FirstOrDefault() is LineBreak)
                control.Inlines.RemoveAt(0);

            //Padding
            inlines.Add(new LineBreak());
            inlines.Add(new LineBreak());

            return control;
        }

        /// <summary>
        /// Recursive. Text nodes (CDATA included) become Runs, and other non-element nodes are
        /// dropped. An element first redirects the local inlines to a new Span so its children nest
        /// inside it, then visits the children, then pops its list entry. Any unlisted tag throws
        /// NotImplementedException, which aborts the whole document build.
        /// </summary>
        static void ParseNode(XNode node, InlineCollection inlines, Stack<ListStatus> listStack)
        {
            if (node is XText xText)
            {
                inlines.Add(new Run(xText.Value));
                return;
            }

            if (node is not XElement xElement)
                return;

            switch (xElement.Name.LocalName)
            {

                // Two breaks leave a blank line before the heading.
                case "h3":
                    inlines.Add(new LineBreak());
                    inlines.Add(new LineBreak());
                    var span0 = new Span() { FontWeight = FontWeight.Bold, FontSize = 16 };
                    inlines.Add(span0);
                    inlines = span0.Inlines;
                    break;
                case "p":
                    // A paragraph inside li skips the breaks because li has already added them.
                    if (node.Parent?.Name != "li")
                    {
                        inlines.Add(new LineBreak());
                        inlines.Add(new LineBreak());
                    }
                    var span1 = new Span();
                    inlines.Add(span1);
                    inlines = span1.Inlines;

                    break;
                case "ul":
                case "ol":
                    // Only type "a" gives letters; ul, ol and any other type use filled bullets. A
                    // nested list indents one level deeper than its parent.
                    listStack.Push(new ListStatus
                    {
                        Type = xElement.Attribute("type")?.Value == "a" ? BulletType.Latin : BulletType.OpenCircle,
                        IndentLevel = listStack.TryPeek(out var status) ? status.IndentLevel + 1 : 1,
                    });
                    break;
                case "li":
                    inlines.Add(new LineBreak());
                    inlines.Add(new LineBreak());
                    // An li outside any list gets only the line breaks, with no bullet.
                    if (listStack.TryPeek(out var v))
                    {
                        string bullet;
                        switch (v.Type)
                        {
                            case BulletType.OpenCircle:
                                bullet = "●";
                                break;
                            case BulletType.Latin:
                                // Example: the third item has Count 2, giving "c.".
                                bullet = ((char)('a' + v.Count)) + ".";
                                break;
                            default:
                                throw new NotImplementedException();
                        }

                        // Example: IndentLevel 2 gives 12 spaces, then the bullet and two spaces.
                        inlines.Add(new Run($"{new string(' ', v.IndentLevel * ListStatus.IndentLength)}{bullet}  "));
                        // ListStatus is a class, so this increments the instance still held on the
                        // stack.
                        v.Count++;
                    }
                    break;
                case "strong":
                    var span2 = new Span() { FontWeight = FontWeight.Bold };
                    inlines.Add(span2);
                    inlines = span2.Inlines;
                    break;
                case "em":
                    var span3 = new Span() { FontStyle = FontStyle.Italic };
                    inlines.Add(span3);
                    inlines = span3.Inlines;
                    break;
                default:
                    throw new NotImplementedException();
            }

            foreach (var childNode in xElement.Nodes())
            {
                ParseNode(childNode, inlines, listStack);
            }

            // Popping after the children lets nested items see their own list on top of the stack.
            switch (xElement.Name.LocalName)
            {
                case "ul":
                case "ol":
                    listStack.Pop();
                    break;
            }
        }

        class ListStatus
        {
            /// <summary>
            /// Spaces per indent level.
            /// </summary>
            public const int IndentLength = 6;
            public BulletType Type;
            public int Count;
            /// <summary>
            /// Overwritten on each push; one means a top-level list.
            /// </summary>
            public int IndentLevel = 1;
        }

        #endregion
    }
}
