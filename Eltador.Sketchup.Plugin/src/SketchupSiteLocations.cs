/*
 * Computes a SketchUp document's site location on the dispatcher. The geolocation comes from the
 * shadow settings, and the ground elevation, in metres, is the smallest Bounds.Item1.z among the
 * model's visible top-level entities.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Eltador.Cad.Documents;
using Eltador.Cad.SiteLocations;
using Eltador.Sketchup.Plugin.Documents;
using Eltador.Sketchup.SketchupApi;
using Eltador.Sketchup.SketchupApi.Sketchup;
using Eltador.Threading;

namespace Eltador.Sketchup.Plugin;

public class SketchupSiteLocations : ICadSiteLocations
{
    private readonly ICadDispatcher _dispatcher;

    public SketchupSiteLocations(ICadDispatcher dispatcher)
    {
        _dispatcher = dispatcher;
    }

    public Task<SiteLocation> GetSiteLocationAsync(ICadDocument document)
    {
        return _dispatcher.InvokeAsync(() =>
        {
            // The cast throws for documents of any other type.
            SketchupDocument sketchupDocument = (SketchupDocument)document;
            sketchupDocument.VerifyAccess();
            var sketchupDocumentModel = sketchupDocument.Model;
            // A model without georeferencing gets an empty SiteLocation, and no elevation is
            // computed.
            if (!sketchupDocumentModel.IsGeoreferenced)
            {
                return new SiteLocation();
            }

            List<EntityId> locationLayerIds = sketchupDocumentModel.Layers.GetAllLayers()
                .Where(x => x.Name is "Location Snapshot" or "Location Terrain")
                .Select(x => x.Id)
                .ToList();
            // Hidden entities and those on the location snapshot or terrain layers are skipped; if
            // none remain, the elevation is 0.
            double elevation = sketchupDocumentModel.Entities.ToArray()
                .OfType<IDrawingElement>()
                .Where(x => x.IsVisible && !locationLayerIds.Contains(x.Layer.Id))
                .Select(x => x.Bounds.Item1.z)
                .DefaultIfEmpty(0)
                .Min();
            // 0.0254 turns inches into metres, so a lowest z of -100 in gives -2.54 m.
            return new SiteLocation
            {
                GeoLocation = sketchupDocumentModel.ShadowInfo.GetGeoLocation(),
                Elevation = 0.0254 * elevation
            };
        }, DispatchSource.Renderer);
    }
}
