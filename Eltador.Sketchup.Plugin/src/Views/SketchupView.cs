/*
 * Exposes one saved scene page of a document as a view that a renderer can read and change. Each
 * public call runs its work on the CAD dispatcher and first passes VerifyAccess, which checks the
 * document and rejects deleted pages. Reading the sun position or section planes depends on which
 * page is selected. Those reads switch to this page inside a transparent operation, with the
 * session's observers disabled, and then reselect the page that was active before. Export reuses
 * the live world tree and a materials snapshot when this document is the one being rendered, and
 * parses geometry and materials fresh otherwise. It then applies the page's hidden layers and
 * entities.
 */
using Eltador.Async;
using Eltador.Cad;
using Eltador.Cad.Documents;
using Eltador.Cad.ExportedWorld;
using Eltador.Cad.FlatWorld;
using Eltador.Cad.Views;
using Eltador.Sketchup.Plugin.Documents;
using Eltador.Sketchup.Plugin.Materials;
using Eltador.Sketchup.Plugin.RenderingSync;
using Eltador.Sketchup.Plugin.RenderingSync.Geometry;
using Eltador.Sketchup.SketchupApi.Sketchup;
using Eltador.Threading;
using Eltador.WorldExport;
using GlmSharp;
using System;
using System.Collections.Generic;
using System.Runtime.Versioning;
using System.Threading;
using System.Threading.Tasks;

namespace Eltador.Sketchup.Plugin.Views;

/// <inheritdoc/>
public sealed class SketchupView : ISketchupView
{
    private readonly ICadDispatcher _dispatcher;
    private readonly ISketchupViewParser _viewParser;
    private readonly ISketchupSunParser _sunParser;
    private readonly IModifiableWorldTree _modifiableWorldTree;
    private readonly IModifiableMaterialsCollection _modifiableMaterials;
    /// <summary>
    /// Supplies the currently rendered document and its session, which are used for observer
    /// suppression, for the export shortcut and for the world context.
    /// </summary>
    private readonly CurrentRenderingStateProvider _renderingStateProvider;
    private readonly NativeViewEditor _nativeViewEditor;
    private readonly ISynchronizedEventQueue _eventQueue;
    private readonly SketchupDocument _document;
    private readonly SketchupGeometryParser _geometryParser;
    private readonly ISketchupMaterialParser _materialParser;

    /// <summary>
    /// Name is copied from the page once here; after that only SketchupViews updates it when it
    /// sees a page rename.
    /// </summary>
    public SketchupView(
        IPage page,
        SketchupDocument document,
        ICadDispatcher dispatcher,
        ISketchupViewParser viewParser,
        ISketchupSunParser sunParser,
        IModifiableWorldTree modifiableWorldTree,
        IModifiableMaterialsCollection modifiableMaterials,
        CurrentRenderingStateProvider renderingStateProvider,
        NativeViewEditor nativeViewEditor,
        ISynchronizedEventQueue eventQueue,
        SketchupGeometryParser geometryParser,
        ISketchupMaterialParser materialParser)
    {
        _document = document;
        _dispatcher = dispatcher;
        _viewParser = viewParser;
        _sunParser = sunParser;
        _modifiableWorldTree = modifiableWorldTree;
        _modifiableMaterials = modifiableMaterials;
        _renderingStateProvider = renderingStateProvider;
        _nativeViewEditor = nativeViewEditor;
        _eventQueue = eventQueue;
        _geometryParser = geometryParser;
        _materialParser = materialParser;
        Page = page;
        Name = page.Name;
    }

    public IPage Page { get; }

    /// <inheritdoc/>
    public ICadDocument Document => _document;

    /// <inheritdoc/>
    public string Name { get; set; }

    /// <inheritdoc/>
    public async Task<ViewProperty[]> GetLockedPropertiesAsync()
    {
        // No property is ever locked, so the array is always empty, but access is still verified
        // so a deleted page throws instead of answering.
        return await _dispatcher.InvokeAsync(() =>
        {
            VerifyAccess();
            return Array.Empty<ViewProperty>();
        });
    }

    /// <inheritdoc/>
    public async Task<(ViewProperty Property, ViewPropertySetResult Result)[]> SetAsync(ViewProperties viewProperties)
    {
        // Runs the native edit on the dispatcher with the synchronized event queue; the editor's
        // per-property results are returned unchanged.
        return await _dispatcher.InvokeAndFlushAsync(_eventQueue, () =>
        {
            VerifyAccess();
            return _nativeViewEditor.ModifyNativeView(Page, viewProperties.Name, viewProperties.Camera, viewProperties.SunPosition);
        });
    }

    /// <inheritdoc/>
    public async Task<Camera> GetCameraAsync()
    {
        return await _dispatcher.InvokeAsync(() =>
        {
            VerifyAccess();
            // A page that does not store a camera yields null rather than a camera, so callers
            // must handle null.
            if (!Page.UseCamera)
            {
                return null;
            }

            // The model's active view is passed because orthographic cameras need the viewport's
            // aspect ratio.
            return _viewParser.ParseCamera(Page.Camera, Page.Model.ActiveView);
        });
    }

    /// <inheritdoc/>
    public async Task<SunPosition> GetSunPositionAsync()
    {
        return await _dispatcher.InvokeAsync(() =>
        {
            VerifyAccess();
            // Disposing at the end of the lambda re-enables the observers; with no session the
            // value is null and nothing is disabled.
            using var _ = _renderingStateProvider.CurrentState.Session?.DisableObservers();

            // These shenanigans are required because ruby convert values between [0, 360) degrees but eltador expects values between [-180, 180) degrees
            // Hence we have to select the page then get the sun position and then select back the previously selected page
            // SelectPageWithoutAnimation could be used, however this does seem to suffer from weird behaviour that other plugins also exhibit as well
            // Hence we simply select the page without animation and transparently run it such that it has no effect on the visual aspect of the up due to the problems
            // that arise such as locks and weird modes such as conversion mode.
            var model = _document.Model;
            // Captured before switching so the finally block below can return the model to the
            // page the user had selected.
            var previousSelectedPage = model.Pages.SelectedPage;

            return model.RunTransparentOperation(() =>
            {
                try
                {
                    model.Pages.SelectPageInstantly(Page);
                    return _sunParser.ParseSunPosition(Page);
                }
                finally
                {
                    // Runs even when parsing throws, so the user's page selection is restored in
                    // every case.
                    model.Pages.SelectPageInstantly(previousSelectedPage);
                }
            });
        });
    }

    /// <inheritdoc/>
    public async Task<ViewSectionPlanes> GetViewSectionPlanesAsync()
    {
        // Activation happens on the calling thread, before the work is queued on the dispatcher.
        if (OperatingSystem.IsMacOS())
        {
            MacOsApplication.Activate();
        }

        return await _dispatcher.InvokeAsync(() =>
        {
            VerifyAccess();

            // Both flags must be set for the page to carry section plane state; otherwise the
            // result means no planes are associated at all.
            if (Page is not { UseSectionPlanes: true, UseRenderingOptions: true })
            {
                return ViewSectionPlanes.NoAssociatedSectionPlanes;
            }

            // Cuts that are saved but hidden give an empty plane set, which differs from
            // NoAssociatedSectionPlanes.
            if (!Page.RenderingOptions.DisplaySectionCuts)
            {
                return ViewSectionPlanes.CreateFromSectionPlanes([]);
            }

            // The page switches below would otherwise be reported to the session's observers as
            // model changes.
            using var _ = _renderingStateProvider.CurrentState.Session?.DisableObservers();

            if (OperatingSystem.IsMacOS())
            {
                return GetViewSectionPlanesUsingPageCopy();
            }

            return GetViewSectionPlanes();
        });
    }

    [SupportedOSPlatform("macos")]
    private ViewSectionPlanes GetViewSectionPlanesUsingPageCopy()
    {
        // On macOS we cannot select a page without animation, so we added a workaround: 
        // We create a new page copy, enable its section planes, then select it (tho the selection will stil be animated but we can't do anything about that).
        // During the update of the live view the copied page will have no animation and thus available section planes can be observed.
        // Now we erase the page copy, re-select the previous page and then reapply the preconfigured section planes of that page.
        // Thus the selection of the original page used by Sketchup will always be animated, but eltador is able to read the available sectionplanes.
        var model = _document.Model;
        // The page's own transition time is saved so the finally block can restore it after it is
        // forced to zero.
        var transitionTime = Page.TransitionTime;
        var previousSelectedPage = model.Pages.SelectedPage;

        return model.RunTransparentOperation(() =>
               {
                   var newPage = model.Pages.AddPage(SketchupViews.TemporaryPageName);
                   // All section planes are captured before any page switch so they can be
                   // reapplied after newPage.Apply clears them.
                   var sectionPlanes = model.GetAllSectionPlanes();

                   try
                   {
                       Page.TransitionTime = 0; // Page copy is not displayed, so make sure it doesn't animate.
                       model.Pages.SelectedPage = Page; // Select page with animation
                       var activeSectionPlane = SketchupSectionPlaneParser.ParseActiveSectionPlane(Page.Model);
                       // Only the active plane is read, so the result holds zero or one plane.
                       return ViewSectionPlanes.CreateFromSectionPlanes(activeSectionPlane is not null ? [activeSectionPlane.Value] : []);
                   }
                   finally
                   {
                       Page.TransitionTime = transitionTime;
                       if (previousSelectedPage is not null)
                       {
                           // The previous page also gets a zero transition while switching back,
                           // and the nested finally restores its saved time even if selection
                           // throws.
                           var previousTransitionTime = previousSelectedPage.TransitionTime;
                           previousSelectedPage.TransitionTime = 0;

                           try
                           {
                               model.Pages.SelectedPage = previousSelectedPage;
                           }
                           finally
                           {
                               previousSelectedPage.TransitionTime = previousTransitionTime;
                           }

                           newPage.Apply(); // Deletes the page's section planes
                           model.ApplyAllSectionPlanes(sectionPlanes);
                       }
                       else
                       {
                           // User doesn't have any views to work with, so keep this view selected but don't animate it.
                           newPage.TransitionTime = 0;
                           // With no earlier page to return to, the temporary copy is selected
                           // without animation before it is erased.
                           model.Pages.SelectedPage = newPage;
                       }

                       // The temporary page is erased on both branches, so it never outlives this
                       // call.
                       model.Pages.ErasePage(newPage);
                   }
               });
    }

    [UnsupportedOSPlatform("macos")]
    private ViewSectionPlanes GetViewSectionPlanes()
    {
        var model = _document.Model;
        var previousSelectedPage = model.Pages.SelectedPage;

        // The lambda returns nothing here, so the result is passed out through this variable.
        ViewSectionPlanes viewSectionPlanes = null;
        model.RunTransparentOperation(() =>
        {
            try
            {
                model.Pages.SelectPageWithoutAnimation(Page);
                var activeSectionPlane = SketchupSectionPlaneParser.ParseActiveSectionPlane(Page.Model);
                viewSectionPlanes = ViewSectionPlanes.CreateFromSectionPlanes(activeSectionPlane is not null ? [activeSectionPlane.Value] : []);
            }
            finally
            {
                // Restores the earlier selection even if parsing the active plane throws.
                model.Pages.SelectPageWithoutAnimation(previousSelectedPage);
            }
        });

        return viewSectionPlanes;
    }

    /// <inheritdoc/>
    public async Task<IFlatWorldHandle> ExportWorldAsync(IExportProgress exportProgress)
    {
        return await _dispatcher.InvokeAsync(() =>
        {
            VerifyAccess();

            // A new tree is created for each export, and the visibility pass below works on this
            // tree.
            var worldTree = new ModifiableWorldTree();
            // Reference comparison: only the document currently being rendered can reuse the live
            // tree and materials.
            var isActiveDocument = _document == _renderingStateProvider.CurrentState.RenderedDocument;

            var materialsDictionary = new Dictionary<ExportId, WorldGraphMaterial>();

            if (isActiveDocument)
            {
                worldTree.Set(_modifiableWorldTree.RootInstance);
            }
            else
            {
                var model = Page.Model;
                // Other documents have no live tree, so their full geometry is parsed from the
                // model.
                var exportedModelInstance = _geometryParser.ParseCompleteGeometry(model);

                // No cancellation token is passed, so material parsing for an export cannot be
                // cancelled.
                materialsDictionary = _materialParser.ParseAllMaterialsAndTextures(model, cancellationToken: CancellationToken.None);

                worldTree.Set(exportedModelInstance);
            }

            // Each hidden set is read only when the page's matching flag is on; otherwise null is
            // passed for that kind of visibility.
            var hiddenLayers = Page.UseHiddenLayers ? Page.GetHiddenLayers() : null;
            var hiddenGeometry = Page.UseHiddenGeometry ? Page.GetHiddenEntities() : null;
            var hiddenObjects = Page.UseHiddenObjects ? Page.GetHiddenEntities() : null;
            var hiddenLayerFolders = Page.UseHiddenLayers ? Page.GetHiddenLayerFolders() : null;

            VisibilityUpdater.SetHiddenEntitiesAndLayers(worldTree, hiddenGeometry, hiddenObjects, hiddenLayers, hiddenLayerFolders);

            // For the active document the empty dictionary created above goes unused, because
            // materials come from a snapshot of the live collection.
            var exportedWorld = new ExportedWorld
            {
                Geometry = worldTree.RootInstance,
                Materials = isActiveDocument ? _modifiableMaterials.CreateSnapshot() : new WorldGraphMaterials(materialsDictionary!),
            };

            // The handle is tied to the current session's world context, so a session must exist
            // when exporting.
            return new FlatWorldHandle(exportedWorld, _renderingStateProvider.CurrentState.Session!.WorldContext);
        });
    }

    /// <inheritdoc/>
    public void VerifyAccess()
    {
        // The document check runs first; a deleted page then throws ObjectInvalidException naming
        // this view.
        _document.VerifyAccess();

        if (Page.IsDeleted)
        {
            throw new ObjectInvalidException(this);
        }
    }
}
