// Stand-in for the map-data service of the site-context import (outside): the area's streets,
// buildings and landmarks come from the nearest known place's street grid, and the terrain from a
// smooth height function. Elevation data covers 60° S to 60° N only, as the real elevation models
// do; further north or south the terrain is missing. Places farther than 50 km from a known place
// have no map data.
using Eltador.SiteContext;
using Eltador.SiteContext.MapData;
using SiteData = Eltador.SiteContext.MapData.SiteData;

namespace Eltador.GeoServices.StandIn;

public sealed class SiteDataStandIn : ISiteDataService
{
    private const double MaximumDistance = 50_000;

    public async Task<SiteData> GetSiteDataAsync(SiteArea area, bool includeTerrain, IProgress<int>? progress, CancellationToken cancellationToken)
    {
        var place = Places.All.MinBy(p => Length(SiteGrid.ToLocal(p.Centre, area.Center)))!;
        var centre = SiteGrid.ToLocal(place.Centre, area.Center);
        if (Length(centre) > MaximumDistance)
        {
            progress?.Report(100);
            return new SiteData([], [], [], includeTerrain ? Terrain(area) : null);
        }

        var half = area.Size / 2;
        var angle = area.Rotation * Math.PI / 180;
        // Area coordinates (relative to its centre, turned with it) to place-grid coordinates and back.
        SitePoint ToGrid(SitePoint p) => new(
            centre.X + p.X * Math.Cos(angle) - p.Y * Math.Sin(angle),
            centre.Y + p.X * Math.Sin(angle) + p.Y * Math.Cos(angle));
        SitePoint FromGrid(SitePoint p) => new(
            (p.X - centre.X) * Math.Cos(angle) + (p.Y - centre.Y) * Math.Sin(angle),
            -(p.X - centre.X) * Math.Sin(angle) + (p.Y - centre.Y) * Math.Cos(angle));
        bool Inside(SitePoint p) { var a = FromGrid(p); return Math.Abs(a.X) <= half && Math.Abs(a.Y) <= half; }

        var reach = half * Math.Sqrt(2);
        var first = (long)Math.Floor((Math.Min(centre.X, centre.Y) - reach) / SiteGrid.Block);
        var last = (long)Math.Ceiling((Math.Max(centre.X, centre.Y) + reach) / SiteGrid.Block);

        var streets = new List<SiteStreet>();
        for (var line = first; line <= last; line++)
        {
            var at = line * SiteGrid.Block;
            foreach (var eastWest in new[] { true, false })
            {
                var points = Enumerable.Range(0, 41)
                    .Select(i => first * SiteGrid.Block + (last - first) * SiteGrid.Block * i / 40.0)
                    .Select(t => eastWest ? new SitePoint(t, at) : new SitePoint(at, t))
                    .Where(Inside).Select(FromGrid).ToList();
                if (points.Count >= 2)
                {
                    streets.Add(new SiteStreet($"street-{(eastWest ? "ew" : "ns")}-{line}", SiteGrid.RoadName(place, (int)line, eastWest), points));
                }
            }
        }

        var buildings = new List<SiteBuilding>();
        var landmarkCells = Enumerable.Range(0, place.Landmarks.Length)
            .ToDictionary(i => ((long)Math.Floor(SiteGrid.LandmarkPosition(i).X / SiteGrid.Block), (long)Math.Floor(SiteGrid.LandmarkPosition(i).Y / SiteGrid.Block)), i => i);
        var landmarks = new List<SiteLandmark>();
        var cells = (last - first + 1) * (last - first + 1);
        var done = 0L;
        for (var cx = first; cx <= last; cx++)
        {
            cancellationToken.ThrowIfCancellationRequested();
            for (var cy = first; cy <= last; cy++, done++)
            {
                var x0 = cx * SiteGrid.Block + 8;
                var y0 = cy * SiteGrid.Block + 8;
                var inner = SiteGrid.Block - 16;
                if (landmarkCells.TryGetValue((cx, cy), out var landmark))
                {
                    var footprint = Rectangle(x0 + inner / 4, y0 + inner / 4, inner / 2, inner / 2);
                    if (footprint.All(Inside))
                    {
                        landmarks.Add(new SiteLandmark($"landmark-{cx}-{cy}", place.Landmarks[landmark],
                            FromGrid(new SitePoint(x0 + inner / 2, y0 + inner / 2)), footprint.Select(FromGrid).ToList(), 25 + 40 * SiteGrid.Noise(place, cx, cy, 7)));
                    }
                    continue;
                }
                // Two rows of lots along the block's south and north streets.
                var lots = 2 + (int)(SiteGrid.Noise(place, cx, cy, 1) * 3);
                var street = SiteGrid.RoadName(place, (int)cy, true);
                for (var row = 0; row < 2; row++)
                {
                    for (var lot = 0; lot < lots; lot++)
                    {
                        var width = inner / lots;
                        var depth = inner / 2 - 4;
                        var footprint = Rectangle(x0 + lot * width + 1, y0 + row * (depth + 8), width - 2, depth);
                        if (!footprint.All(Inside))
                        {
                            continue;
                        }
                        var noise = SiteGrid.Noise(place, cx * 16 + lot, cy * 2 + row, 3);
                        var number = (int)((cx - first) * lots + lot) * 2 + 1 + row;
                        buildings.Add(new SiteBuilding($"building-{cx}-{cy}-{row}-{lot}", null, $"{(row == 0 ? street : SiteGrid.RoadName(place, (int)cy + 1, true))} {number}",
                            footprint.Select(FromGrid).ToList(), Math.Round(6 + noise * 30, 1)));
                    }
                }
                progress?.Report((int)(done * 100 / cells));
            }
            await Task.Yield();
        }

        progress?.Report(100);
        return new SiteData(buildings, streets, landmarks, includeTerrain ? Terrain(area) : null);
    }

    /// <summary>A smooth terrain from the location, or none beyond the elevation models' reach.</summary>
    private static SiteTerrain? Terrain(SiteArea area)
    {
        if (Math.Abs((double)area.Center.Latitude) > 60)
        {
            return null;
        }
        const int resolution = 17;
        var spacing = area.Size / (resolution - 1);
        var heights = new double[resolution * resolution];
        for (var row = 0; row < resolution; row++)
        {
            for (var column = 0; column < resolution; column++)
            {
                var location = SiteGrid.ToGeoLocation(area.Center, new SitePoint(column * spacing - area.Size / 2, row * spacing - area.Size / 2));
                var lat = (double)location.Latitude;
                var lon = (double)location.Longitude;
                heights[row * resolution + column] = Math.Round(150 + 40 * Math.Sin(lat * 90) * Math.Cos(lon * 70) + 15 * Math.Sin(lon * 400), 2);
            }
        }
        return new SiteTerrain(resolution, spacing, heights);
    }

    private static SitePoint[] Rectangle(double x, double y, double width, double height) =>
        [new(x, y), new(x + width, y), new(x + width, y + height), new(x, y + height)];

    private static double Length(SitePoint p) => Math.Sqrt(p.X * p.X + p.Y * p.Y);
}
