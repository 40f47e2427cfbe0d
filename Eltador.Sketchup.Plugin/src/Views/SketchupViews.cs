/*
 * Keeps a map from each open document's pages to their view objects. The map is built when a
 * document opens and dropped when it closes. The class registers itself as the pages observer so
 * that page additions, removals and renames update the map and raise ViewAdded, ViewRemoved and
 * ViewChanged through the synchronized event queue. Pages named TemporaryPageName are never turned
 * into views. Listing and creating views run on the CAD dispatcher after the document's access
 * check.
 */
using Eltador.Async;
using Eltador.Cad.Documents;
using Eltador.Cad.RenderingSync;
using Eltador.Cad.Views;
using Eltador.Core.Logging;
using Eltador.Localization;
using Eltador.Sketchup.Plugin.DependencyInjection;
using Eltador.Sketchup.Plugin.Documents;
using Eltador.Sketchup.SketchupApi.Sketchup;
using Eltador.Threading;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Eltador.Sketchup.Plugin.Views;

/// <inheritdoc cref="ISketchupViews"/>
public class SketchupViews : ISketchupViews, IPagesObserver
{
    /// <summary>
    /// Any page with this exact name is filtered out by IsIgnored, so the temporary copy made while
    /// reading section planes never becomes a view.
    /// </summary>
    public const string TemporaryPageName = "__Eltador_BatchRendering_Page";
    private readonly ICadDispatcher _dispatcher;
    private readonly ISketchupDocuments _documents;
    private readonly SketchupViewFactory _viewFactory;
    private readonly NativeViewEditor _nativeViewEditor;
    private readonly ISynchronizedEventQueue _eventQueue;
    private readonly ILogger _logger;
    /// <summary>
    /// Keys are documents, then pages; an entry exists only from opening to closing, and Get,
    /// GetAllViewsAsync and the observer callbacks index it directly, so an unknown document throws
    /// KeyNotFoundException.
    /// </summary>
    private readonly Dictionary<ICadDocument, Dictionary<IPage, SketchupView>> _allViews = [];

    public SketchupViews(
        ICadDispatcher dispatcher,
        ISketchupDocuments documents,
        SketchupViewFactory viewFactory,
        NativeViewEditor nativeViewEditor,
        ISynchronizedEventQueue eventQueue,
        ILogger logger)
    {
        _dispatcher = dispatcher;
        _documents = documents;
        _viewFactory = viewFactory;
        _nativeViewEditor = nativeViewEditor;
        _eventQueue = eventQueue;
        _logger = logger;
        // Subscribing in the constructor means only documents opened after construction are
        // tracked.
        _documents.DocumentOpening += OnDocumentOpening;
        _documents.DocumentClosing += OnDocumentClosing;
    }

    private void OnDocumentOpening(object sender, DocumentOpenedEventArgs e)
    {
        var document = (SketchupDocument)e.Document;
        var model = document.Model;
        // The map entry is filled before the observer is added, so callbacks always find the
        // document's dictionary.
        CollectAllViews(document, model);
        model.Pages.AddObserver(this);
    }

    private void OnDocumentClosing(object sender, DocumentClosedEventArgs e)
    {
        var document = (SketchupDocument)e.Document;
        // All views of the document are dropped at once and no ViewRemoved events are raised for
        // them.
        _allViews.Remove(document);
    }

    private void CollectAllViews(SketchupDocument document, IModel model)
    {
        // Pages are copied to an array first, and each remaining page gets exactly one view.
        var views = model.Pages.ToArray()
            .Where(page => !IsIgnored(page))
            .ToDictionary(x => x, x => _viewFactory.CreateView(document, x));

        _allViews[document] = views;
    }

    /// <inheritdoc/>
    public async Task<ICadView[]> GetAllViewsAsync(ICadDocument document)
    {
        var allViews = await _dispatcher.InvokeAsync(() =>
        {
            VerifyAccess(document);
            return _allViews[document].Values.ToArray();
        });

        return allViews;
    }

    /// <inheritdoc/>
    public Task<bool> CanCreateViewAsync(ICadDocument document, ProjectionState projectionState)
    {
        // Creation is allowed for every document and projection state.
        return Task.FromResult(true);
    }

    /// <inheritdoc/>
    public async Task CreateViewAsync(ViewportSnapshot viewportSnapshot, string viewName)
    {
        if (OperatingSystem.IsMacOS())
        {
            MacOsApplication.Activate();
        }

        await _dispatcher.InvokeAndFlushAsync(
            _eventQueue,
            () =>
            {
                var model = GetVerifiedModel(viewportSnapshot.Document);
                // Nothing is added to the map here; views enter it only through OnElementAdded.
                _nativeViewEditor.CreateNativeView(model, viewName, viewportSnapshot.Camera, viewportSnapshot.SunPosition);
            });
    }

    /// <inheritdoc/>
    public Task<ViewNameValidationResult> ValidateViewNameAsync(string name)
    {
        // Only the length is checked: 30000 characters pass, 30001 fail, and an empty name is
        // valid.
        const int maxViewNameLength = 30000;
        if (name.Length > maxViewNameLength)
        {
            return Task.FromResult(new ViewNameValidationResult
            {
                IsNameValid = false,
                ErrorMessage = string.Format(ViewManagement.InvalidName_NameToLongError_Body, maxViewNameLength),
            });
        }

        return Task.FromResult(new ViewNameValidationResult
        {
            IsNameValid = true,
        });
    }

    /// <inheritdoc/>
    public event EventHandler<ViewAddedEventArgs> ViewAdded;

    /// <inheritdoc/>
    public event EventHandler<ViewRemovedEventArgs> ViewRemoved;

    /// <inheritdoc/>
    public event EventHandler<ViewChangedEventArgs> ViewChanged;

    /// <inheritdoc/>
    public event EventHandler<OpenViewPanelRequestedEventArgs> OpenViewPanelRequested;

    /// <inheritdoc/>
    public ISketchupView Get(IPage page)
    {
        var model = page.Model;
        var document = _documents.GetDocument(model);
        // Throws KeyNotFoundException for a page with no view, such as the ignored temporary page.
        return _allViews[document][page];
    }

    /// <inheritdoc/>
    public void OnContentsModified(IPages pages)
    {
        _logger.LogDebug($"{nameof(OnContentsModified)} {pages}");

        var document = _documents.GetDocument(pages.Parent);

        // Compares each view's cached name with its page's current name and raises ViewChanged for
        // each rename found.
        foreach (var sketchupView in _allViews[document])
        {
            var page = sketchupView.Key;
            if (page.IsDeleted)
            {
                // Deleted pages are skipped here; their views are removed through
                // OnElementRemoved.
                continue;
            }

            var view = sketchupView.Value;
            var oldName = view.Name;
            var newName = page.Name;

            if (newName != oldName)
            {
                // Updated before the event is queued, so handlers read the new name from View and
                // the old one from OldName.
                view.Name = newName;

                _eventQueue.Invoke(
                    ViewChanged,
                    this,
                    new ViewChangedEventArgs
                    {
                        View = view,
                        OldName = oldName,
                    });
            }
        }
    }

    /// <inheritdoc/>
    public void OnElementAdded(IPages pages, IPage page)
    {
        _logger.LogDebug($"{nameof(OnElementAdded)} {page}");

        if (IsIgnored(page))
        {
            return;
        }

        var document = _documents.GetDocument(page.Model);
        var view = _viewFactory.CreateView(document, page);
        // The indexer overwrites any existing entry for the same page instead of throwing.
        _allViews[document][page] = view;

        _eventQueue.Invoke(
            ViewAdded,
            this,
            new ViewAddedEventArgs
            {
                View = view,
            });
    }

    /// <inheritdoc/>
    public void OnElementRemoved(IPages pages, IPage page)
    {
        if (page is null)
        {
            // A null page means the removed page cannot be identified, so every document is
            // scanned for deleted pages.
            RemoveDeletedPages();
            return;
        }

        RemoveSpecificPage(page);
    }

    private void RemoveDeletedPages()
    {
        foreach (var (document, views) in _allViews)
        {
            // Check for deleted pages, as Sketchup reports an undefined page as the argument
            var deletedPages = views.Where(x => x.Key.IsDeleted);
            foreach (var (removedPage, removedView) in deletedPages)
            {
                // Each deleted page found raises one ViewRemoved carrying its former view.
                _allViews[document].Remove(removedPage);

                _eventQueue.Invoke(
                    ViewRemoved,
                    this,
                    new ViewRemovedEventArgs
                    {
                        View = removedView,
                    });
            }
        }
    }

    private void RemoveSpecificPage(IPage page)
    {
        _logger.LogDebug($"{nameof(OnElementRemoved)} {page}");

        var document = _documents.GetDocument(page.Model);
        // Pages with no view, such as the ignored temporary page, return without raising an event.
        if (!_allViews[document].TryGetValue(page, out var view))
        {
            return;
        }

        _allViews[document].Remove(page);

        _eventQueue.Invoke(
            ViewRemoved,
            this,
            new ViewRemovedEventArgs
            {
                View = view,
            });
    }

    private void VerifyAccess(ICadDocument document)
    {
        GetVerifiedModel(document);
    }

    private IModel GetVerifiedModel(ICadDocument document)
    {
        // The cast throws InvalidCastException for document types other than SketchupDocument.
        var sketchupDocument = (SketchupDocument)document;
        sketchupDocument.VerifyAccess();
        return sketchupDocument.Model;
    }

    /// <summary>
    /// The comparison is exact and case-sensitive.
    /// </summary>
    private bool IsIgnored(IPage page) => page.Name == TemporaryPageName;
}
