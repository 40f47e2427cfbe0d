// Stand-in for the building-performance analysis engine (an outside, Windows-only native library
// that detects the model's rooms and simulates their energy and comfort over a year). It detects
// rooms in the renderer's world and computes them with a plain monthly model:
// - Rooms: each visible instance with faces whose world bounding box (metres, Y up) is at least
//   1 m wide, deep and high is a room (area = width x depth, volume = area x height); one building;
//   floors are the distinct bottom elevations (to 0.1 m), lowest first.
// - Climate from latitude L (north; south shifts by six months): mean Tm = 30 - 0.4|L| degC,
//   month m (0 = Jan) To = Tm - 0.2|L| cos(2pi(m + 0.5)/12); solar on glazing S = 60 - 40 cos(..) W/m2.
//   Climate zone by Tm (>= 28, 25, 22, 18, 14, 8, 2, -4 degC: extremely hot .. very cold, else arctic).
// - Envelope by the renovation (else build) year: before 1980 U wall/roof/glazing 1.2/1.0/5.0,
//   before 2010 0.5/0.4/2.8, else 0.25/0.2/1.3 W/m2K. Walls: 4 sqrt(area) x height, all outside, 30% glazed
//   (SHGC 0.5); top-floor rooms lose through the roof, ground-floor ones through the floor (half U);
//   air change 0.5/h (0.34 Wh/m3K). H = sum of U x A + 0.34 x 0.5 x V (W/K).
// - Room type (assigned, else by building type: homes and hotels living room, others open-plan
//   office) gives lighting, equipment and people (75 W each) gains over its daily hours, heating and
//   cooling setpoints and hot water (RoomProfile below).
// - Month (h hours): loss = H(Th - To)h, gains G = internal + solar; heating = max(0, loss - G),
//   cooling = max(0, G - H(Tc - To)h). Peaks: heating H(Th - To + 10), cooling all gains at once (sun
//   300 W/m2 on glazing) plus H(To + 8 - Tc). Energy-use intensity = total / floor area; carbon 0.2 kg/kWh.
// - Comfort, without plant: Tfree = To + mean gain / H, swinging +-2 K over a day (sine, lowest at
//   3 h), against the adaptive band 0.33 To + 18.8 +-3 degC; of the 24 hours, those under it are too
//   cold, over it too hot. The year is the monthly mean (by days); the coldest and hottest days are
//   the coldest and hottest month 5 K colder or warmer outside.
//   A building's monthly count is its rooms comfortable at least 80% of the hours.
// Without rooms it reports an analysis error. A result handed to Complete (tests) is published too.
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using Eltador.BuildingPerformance;
using Eltador.Cad.ExportedWorld;
using Eltador.Cad.FlatWorld;
using GlmSharp;

namespace Eltador.BuildingPerformance.StandIn;

public sealed class BuildingPerformanceEngine : IBuildingPerformanceEngine
{
    public const double CarbonPerKilowattHour = 0.2;
    private const double ComfortThreshold = 0.8;
    private static readonly int[] DaysInMonth = [31, 28, 31, 30, 31, 30, 31, 31, 30, 31, 30, 31];

    private readonly List<BuildingPerformanceSettings> _requests = new();
    private readonly Func<IFlatWorldHandle?> _world;

    public BuildingPerformanceEngine(Func<IFlatWorldHandle?> world)
    {
        _world = world;
    }

    public event EventHandler? AnalysisStarted;
    public event EventHandler<BuildingPerformanceRoomDetectionEventArgs>? RoomsDetected;
    public event EventHandler<BuildingPerformanceAnalysisCompletedEventArgs>? AnalysisCompleted;
    public event EventHandler<BuildingPerformanceAnalysisErrorEventArgs>? AnalysisError;
    public event EventHandler? AnalysisCanceled;

    public BuildingPerformanceRoomDetection? LastRoomDetection { get; private set; }

    public BuildingPerformanceAnalysisResult? LastResult { get; private set; }

    /// <summary>The settings, climate, envelope and monthly room values of the last computed analysis.</summary>
    public Simulation? LastSimulation { get; private set; }

    public bool IsAnalysisInProgress { get; private set; }

    /// <summary>The settings of every analysis asked for, in order.</summary>
    public IReadOnlyList<BuildingPerformanceSettings> Requests
    {
        get { lock (_requests) return _requests.ToArray(); }
    }

    public void StartAnalysis(BuildingPerformanceSettings settings)
    {
        lock (_requests) _requests.Add(settings);
        IsAnalysisInProgress = true;
        AnalysisStarted?.Invoke(this, EventArgs.Empty);
        var detection = Detect(_world(), settings.RoomTypes);
        if (detection.Rooms.IsEmpty)
        {
            IsAnalysisInProgress = false;
            AnalysisError?.Invoke(this, new BuildingPerformanceAnalysisErrorEventArgs(
                new InvalidOperationException("No rooms were found in the model.")));
            return;
        }
        LastRoomDetection = detection;
        RoomsDetected?.Invoke(this, new BuildingPerformanceRoomDetectionEventArgs(detection));
        var simulation = Simulate(detection, settings);
        IsAnalysisInProgress = false;
        LastSimulation = simulation;
        LastResult = simulation.Result;
        AnalysisCompleted?.Invoke(this, new BuildingPerformanceAnalysisCompletedEventArgs(simulation.Result));
    }

    public void CancelAnalysis()
    {
        if (IsAnalysisInProgress)
        {
            IsAnalysisInProgress = false;
            AnalysisCanceled?.Invoke(this, EventArgs.Empty);
        }
    }

    private static BuildingPerformanceRoomDetection Detect(IFlatWorldHandle? world, ImmutableDictionary<string, RoomType> roomTypes)
    {
        var found = new List<(string Id, string Name, dvec3 Min, dvec3 Max, RoomGeometry Geometry)>();
        if (world != null)
        {
            Walk(world.World.Geometry, dmat4.Identity, []);
        }
        var elevations = found.Select(r => Math.Round(r.Min.y, 1)).Distinct().Order().ToList();
        var rooms = found.Select(r =>
        {
            var area = (r.Max.x - r.Min.x) * (r.Max.z - r.Min.z);
            return new DetectedRoom(r.Id, r.Name, 0, elevations.IndexOf(Math.Round(r.Min.y, 1)), area, area * (r.Max.y - r.Min.y),
                roomTypes.TryGetValue(r.Id, out var type) ? type : null, r.Geometry);
        }).ToImmutableArray();
        var buildings = rooms.IsEmpty ? [] : ImmutableArray.Create(new DetectedBuilding(0, "", [.. elevations.Select((e, i) => new DetectedFloor(i, e))]));
        return new BuildingPerformanceRoomDetection(buildings, rooms);

        void Walk(ExportedModelInstance instance, dmat4 parent, ExportId[] parentPath)
        {
            if (!instance.IsVisible)
            {
                return;
            }
            var transform = parent * instance.Transformation;
            var path = new TreePath([.. parentPath, instance.Id]);
            var faces = instance.Definition.Content?.Faces.Where(f => f.IsVisible && f.IsLayerVisible).ToArray() ?? [];
            if (faces.Length > 0)
            {
                var points = faces.SelectMany(f => f.Points).Select(p => (transform * new dvec4(p.x, p.y, p.z, 1)).xyz).ToArray();
                var min = new dvec3(points.Min(p => p.x), points.Min(p => p.y), points.Min(p => p.z));
                var max = new dvec3(points.Max(p => p.x), points.Max(p => p.y), points.Max(p => p.z));
                if (max.x - min.x >= 1 && max.y - min.y >= 1 && max.z - min.z >= 1)
                {
                    var id = world!.InstanceIds.TryGetValue(path, out var flatId) ? flatId.ToString() : instance.Id.ToString();
                    var offset = 0u;
                    var indices = new List<uint>();
                    foreach (var face in faces)
                    {
                        indices.AddRange(face.TriangleIndices.Select(i => (uint)i + offset));
                        offset += (uint)face.Points.Length;
                    }
                    var geometry = new RoomGeometry(new RoomMesh([.. faces.SelectMany(f => f.Points)], [.. indices]),
                        new RoomTransformation([(float)transform.m30, (float)transform.m31, (float)transform.m32],
                            [(float)transform.m00, (float)transform.m01, (float)transform.m02, (float)transform.m10, (float)transform.m11,
                             (float)transform.m12, (float)transform.m20, (float)transform.m21, (float)transform.m22]));
                    found.Add((id, instance.SceneHierarchyPath.LastOrDefault() ?? $"Room {found.Count + 1}", min, max, geometry));
                }
            }
            foreach (var child in instance.Definition.SubInstances)
            {
                Walk(child, transform, path.PathFromRootToLeaf);
            }
        }
    }

    private static Simulation Simulate(BuildingPerformanceRoomDetection detection, BuildingPerformanceSettings settings)
    {
        var latitude = (double)settings.Location.GeoLocation.Latitude;
        var meanTemperature = 30 - 0.4 * Math.Abs(latitude);
        var season = Enumerable.Range(0, 12).Select(m => -Math.Cos(2 * Math.PI * (m + 0.5) / 12) * (latitude < 0 ? -1 : 1)).ToArray();
        var outdoor = season.Select(s => meanTemperature + 0.2 * Math.Abs(latitude) * s).ToArray();
        var solar = season.Select(s => 60 + 40 * s).ToArray();
        var year = settings.RenovationYear ?? settings.BuildYear;
        var (wallU, roofU, glazingU) = year < 1980 ? (1.2, 1.0, 5.0) : year < 2010 ? (0.5, 0.4, 2.8) : (0.25, 0.2, 1.3);
        var topFloor = detection.Rooms.Max(r => r.FloorLevel);
        var coldest = Array.IndexOf(outdoor, outdoor.Min());
        var hottest = Array.IndexOf(outdoor, outdoor.Max());

        var rooms = detection.Rooms.Select(room =>
        {
            var profile = RoomProfile.Of(room.RoomType ?? DefaultRoomType(settings.BuildingType));
            var height = room.Volume / room.FloorArea;
            var wallArea = 4 * Math.Sqrt(room.FloorArea) * height;
            var glazingArea = 0.3 * wallArea;
            var loss = wallU * (wallArea - glazingArea) + glazingU * glazingArea + 0.34 * 0.5 * room.Volume
                + (room.FloorLevel == topFloor ? roofU * room.FloorArea : 0) + (room.FloorLevel == 0 ? 0.5 * roofU * room.FloorArea : 0);
            var internalPower = (profile.Lighting + profile.Equipment + profile.Occupancy * 75) * room.FloorArea;
            var months = Enumerable.Range(0, 12).Select(m =>
            {
                var hours = DaysInMonth[m] * 24.0;
                var internalGains = internalPower * profile.Hours * DaysInMonth[m] / 1000;
                var solarGains = 0.5 * glazingArea * solar[m] * hours / 1000;
                var gains = internalGains + solarGains;
                return new RoomMonth(
                    Math.Max(0, loss * (profile.Heating - outdoor[m] + 10) / 1000),
                    Math.Max(0, (internalPower + 0.5 * glazingArea * 300 + loss * (outdoor[m] + 8 - profile.Cooling)) / 1000),
                    Math.Max(0, loss * (profile.Heating - outdoor[m]) * hours / 1000 - gains),
                    Math.Max(0, gains - loss * (profile.Cooling - outdoor[m]) * hours / 1000),
                    solarGains, internalGains,
                    profile.Lighting * room.FloorArea * profile.Hours * DaysInMonth[m] / 1000,
                    profile.Equipment * room.FloorArea * profile.Hours * DaysInMonth[m] / 1000,
                    profile.HotWater * room.FloorArea * DaysInMonth[m] / 365,
                    Comfort(outdoor[m], gains * 1000 / hours / loss));
            }).ToImmutableArray();
            var freeRise = months.Select((m, i) => (m.SolarGains + m.InternalGains) * 1000 / (DaysInMonth[i] * 24.0) / loss).ToArray();
            var annualComfort = new ThermalComfort(
                months.Select((m, i) => m.Comfort.Comfortable * DaysInMonth[i]).Sum() / 365,
                months.Select((m, i) => m.Comfort.TooCold * DaysInMonth[i]).Sum() / 365,
                months.Select((m, i) => m.Comfort.TooHot * DaysInMonth[i]).Sum() / 365);
            var area = room.FloorArea;
            var analyzed = new AnalyzedRoom(room.Id, months.Sum(m => m.HeatingEnergy) / area, months.Sum(m => m.CoolingEnergy) / area,
                months.Max(m => m.HeatingPeak) * 1000 / area, months.Max(m => m.CoolingPeak) * 1000 / area,
                months.Sum(m => m.SolarGains) / area, months.Sum(m => m.InternalGains) / area, annualComfort,
                Comfort(outdoor[hottest] + 5, freeRise[hottest]), Comfort(outdoor[coldest] - 5, freeRise[coldest]),
                [.. months.Select(m => m.Comfort)]);
            return new RoomSimulation(room, profile, glazingArea, wallArea, analyzed, months);
        }).ToImmutableArray();

        var buildings = detection.Buildings.Select(b => new AnalyzedBuilding(b.Index, [.. Enumerable.Range(0, 12).Select(m =>
            rooms.Count(r => r.Room.BuildingIndex == b.Index && r.Months[m].Comfort.Comfortable >= ComfortThreshold))])).ToImmutableArray();
        var heating = rooms.Sum(r => r.Months.Sum(m => m.HeatingEnergy));
        var cooling = rooms.Sum(r => r.Months.Sum(m => m.CoolingEnergy));
        var hotWater = rooms.Sum(r => r.Months.Sum(m => m.HotWaterEnergy));
        var lighting = rooms.Sum(r => r.Months.Sum(m => m.LightingEnergy));
        var equipment = rooms.Sum(r => r.Months.Sum(m => m.EquipmentEnergy));
        var model = new AnalyzedModel(detection.Rooms.Sum(r => r.FloorArea), heating, cooling, hotWater, lighting, equipment,
            Enumerable.Range(0, 12).Max(m => rooms.Sum(r => r.Months[m].HeatingPeak)),
            Enumerable.Range(0, 12).Max(m => rooms.Sum(r => r.Months[m].CoolingPeak)),
            CarbonPerKilowattHour * (heating + cooling + hotWater + lighting + equipment));
        var zone = meanTemperature switch
        {
            >= 28 => ClimateZone.ExtremelyHot,
            >= 25 => ClimateZone.VeryHot,
            >= 22 => ClimateZone.Hot,
            >= 18 => ClimateZone.Warm,
            >= 14 => ClimateZone.Mixed,
            >= 8 => ClimateZone.Cool,
            >= 2 => ClimateZone.Cold,
            >= -4 => ClimateZone.VeryCold,
            _ => ClimateZone.Arctic,
        };
        return new Simulation(settings, zone, wallU, roofU, glazingU, rooms,
            new BuildingPerformanceAnalysisResult([.. rooms.Select(r => r.Analyzed)], buildings, model));
    }

    /// <summary>The shares of the 24 hours of a day, free-running at the outdoor temperature plus the gains' rise (+-2 K),
    /// under, within and over the adaptive comfort band.</summary>
    private static ThermalComfort Comfort(double outdoor, double rise)
    {
        var hours = Enumerable.Range(0, 24).Select(h => outdoor + rise + 2 * Math.Sin(2 * Math.PI * (h - 9) / 24)).ToArray();
        var comfort = 0.33 * outdoor + 18.8;
        var cold = hours.Count(t => t < comfort - 3) / 24.0;
        var hot = hours.Count(t => t > comfort + 3) / 24.0;
        return new ThermalComfort(1 - cold - hot, cold, hot);
    }

    private static RoomType DefaultRoomType(BuildingType type) =>
        type is BuildingType.SingleFamily or BuildingType.MultiFamily or BuildingType.HotelOrMotel ? RoomType.LivingRoom : RoomType.OpenPlanOffice;
}

/// <summary>A room type's loads: lighting and equipment W/m², people per m², hours a day in use,
/// heating and cooling setpoints (°C) and hot water in kWh/m² a year.</summary>
public sealed record RoomProfile(string Name, double Lighting, double Equipment, double Occupancy, double Hours, double Heating, double Cooling, double HotWater)
{
    private static readonly RoomProfile Work = new("Work", 10, 12, 0.1, 10, 21, 24, 3);
    private static readonly RoomProfile Home = new("Home", 5, 4, 0.04, 16, 20, 26, 15);
    private static readonly RoomProfile Service = new("Service", 5, 1, 0.01, 12, 16, 28, 0);
    private static readonly RoomProfile Assembly = new("Assembly", 14, 15, 0.3, 12, 20, 24, 5);

    public static RoomProfile Of(RoomType type) => type switch
    {
        RoomType.LivingRoom or RoomType.Bedroom or RoomType.Kitchen or RoomType.OpenPlanLivingKitchen or RoomType.Bathroom
            or RoomType.GuestRoom or RoomType.Dormitory or RoomType.PatientRoom or RoomType.Lounge => Home,
        RoomType.Corridor or RoomType.Stairwell or RoomType.Storage or RoomType.Mechanical or RoomType.Parking
            or RoomType.Restroom or RoomType.DressingRoom or RoomType.Atrium => Service,
        RoomType.Auditorium or RoomType.ReligiousFacility or RoomType.SportArena or RoomType.DiningArea or RoomType.FitnessCenter
            or RoomType.ExhibitionSpace or RoomType.RetailSpace or RoomType.OperatingRoom or RoomType.Workshop or RoomType.Laundry
            or RoomType.FoodPreparationArea => Assembly,
        _ => Work,
    };
}

/// <summary>One room's month: peaks (kW), energies and gains (kWh) and comfort.</summary>
public sealed record RoomMonth(double HeatingPeak, double CoolingPeak, double HeatingEnergy, double CoolingEnergy, double SolarGains,
    double InternalGains, double LightingEnergy, double EquipmentEnergy, double HotWaterEnergy, ThermalComfort Comfort);

public sealed record RoomSimulation(DetectedRoom Room, RoomProfile Profile, double GlazingArea, double WallArea, AnalyzedRoom Analyzed, ImmutableArray<RoomMonth> Months);

/// <summary>A computed analysis with what the reports add: the settings, climate zone, U-values and months.</summary>
public sealed record Simulation(BuildingPerformanceSettings Settings, ClimateZone Zone, double WallU, double RoofU, double GlazingU,
    ImmutableArray<RoomSimulation> Rooms, BuildingPerformanceAnalysisResult Result);
