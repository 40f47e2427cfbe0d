/*
 * Colors the detected rooms in the renderer using the results of a building performance analysis.
 * The constructor subscribes to the analysis engine's events for the current mode's lifetime, then
 * loads the engine's last detection and last result. Each completed analysis pairs analyzed rooms
 * with detected room geometry by position into _rooms and gives them fresh ids. Setting
 * ActiveEnergyType either shows the rooms or hides them. Showing computes the value range, builds
 * a per-room color table and recreates every room mesh in a white work-mode renderer. Hiding
 * deletes the rooms and restores the rendering style and art mode from settings. Energy and gain
 * types map to five stepped gradient colors between the current minimum and maximum, and comfort
 * types map to four fixed bands.
 */
using Avalonia.Media;
using Eltador.BasicTypes;
using Eltador.BuildingPerformance;
using Eltador.EltadorSettings;
using S = Eltador.EltadorSettings.Setting;
using Eltador.Renderer;
using Eltador.RendererApi;
using Eltador.RendererApi.DataModel;
using Eltador.ViewModels;
using Eltador.ViewModels.BuildingPerformance;
using Eltador.ViewModels.Renderer;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;

namespace Eltador.Views.BuildingPerformance {
  /// <summary>
  /// Shared state is _rooms, the room-to-color-index map and the value range. Each renderer API
  /// call opens its own scope from _eltador.
  /// </summary>
  public class BuildingPerformanceRoomVisualizator : ObservableObject, IBuildingPerformanceRoomVisualizator {
    private readonly IEltadorInstance _eltador;
    private readonly EltadorViewIdManager _eltadorViewIdManager;
    private readonly RendererSettingsSetter _rendererSettingsSetter;
    private readonly ISettingsData _settingsData;
    private readonly BuildingPerformanceState _state;
    private readonly ILogger _logger;

    /// <summary>
    /// Stays null until a room detection is known, and GenerateRoomsFromData does nothing while it
    /// is null.
    /// </summary>
    private ImmutableArray<DetectedRoom>? _detectedRooms = null;
    private RoomEnergyType? _activeEnergyType = null;
    private double _minEnergyValue = 0;
    private double _maxEnergyValue = 0;
    /// <summary>
    /// True once an analysis result has been loaded, and false again while a new analysis runs.
    /// </summary>
    private bool _isAvailable = false;
    /// <summary>
    /// Built once in the constructor from the same colors that are used to color rooms.
    /// </summary>
    public LinearGradientBrush EnergyGradient { get; }

    /// <summary>
    /// Ordered from lowest to highest value, because GetGradientColorFromValue picks entries by
    /// index, first for the minimum and last for the maximum.
    /// </summary>
    private readonly Color[] _gradientColors = {
      Color.FromRgb(69, 117, 180),    // Deep blue       #4575b4
      Color.FromRgb(145, 191, 219),   // Soft light blue #91bfdb
      Color.FromRgb(254, 224, 139),   // Soft yellow     #fee08b
      Color.FromRgb(244, 165, 130),   // Warm salmon     #f4a582
      Color.FromRgb(215, 48, 39)      // Rich red        #d73027
    };

    /// <summary>
    /// Ordered from least to most comfortable. GetRoomComfortColorFromValue returns index 0 below
    /// 0.5 and index 3 from 0.99 up.
    /// </summary>
    private readonly Color[] _roomcomfortColors = {
      Color.FromRgb(231, 69, 73),     // Red     #e74549
      Color.FromRgb(255, 142, 78),    // Orange  #ff8e4e
      Color.FromRgb(237, 212, 123),   // Yellow  #edd47b
      Color.FromRgb(59, 169, 161)     // Teal    #3ba9a1
    };

    /// <summary>
    /// Holds one offset per entry of _gradientColors. BuildEnergyGradient pairs them by index, so
    /// both arrays must keep the same length.
    /// </summary>
    private readonly double[] _offsets = { 0.0, 0.25, 0.5, 0.75, 1.0 };

    public BuildingPerformanceRoomVisualizator(IEltadorInstance eltador, ISettingsDataProvider settingsDataProvider, EltadorViewIdManager eltadorViewIdManager, RendererSettingsSetter rendererSettingsSetter, BuildingPerformanceState state, IBuildingPerformanceEngine buildingPerformanceEngine, IApplicationState applicationState, ILogger logger) {
      _eltador = eltador;
      _eltadorViewIdManager = eltadorViewIdManager;
      _rendererSettingsSetter = rendererSettingsSetter;
      _state = state;
      _logger = logger;

      _settingsData = settingsDataProvider.CurrentSettingsData;

      EnergyGradient = BuildEnergyGradient();

      // These are weak handlers tied to the current mode's subscription lifetime, and the lambda
      // passed with each one detaches it again.
      buildingPerformanceEngine.RoomsDetected += WeakEventHandler.Build<BuildingPerformanceRoomDetectionEventArgs>(
          OnRoomsDetected,
          applicationState.CurrentModeSubscriptionLifetime,
          h => buildingPerformanceEngine.RoomsDetected -= h
      );
      buildingPerformanceEngine.AnalysisStarted += WeakEventHandler.Build(
          OnAnalysisStarted,
          applicationState.CurrentModeSubscriptionLifetime,
          h => buildingPerformanceEngine.AnalysisStarted -= h
      );
      buildingPerformanceEngine.AnalysisCompleted += WeakEventHandler.Build<BuildingPerformanceAnalysisCompletedEventArgs>(
          OnAnalysisCompleted,
          applicationState.CurrentModeSubscriptionLifetime,
          h => buildingPerformanceEngine.AnalysisCompleted -= h
      );
      buildingPerformanceEngine.AnalysisError += WeakEventHandler.Build<BuildingPerformanceAnalysisErrorEventArgs>(
          OnAnalysisError,
          applicationState.CurrentModeSubscriptionLifetime,
          h => buildingPerformanceEngine.AnalysisError -= h
      );

      // Detected rooms must be stored before UpdateRoomData, since GenerateRoomsFromData pairs
      // them with the analyzed rooms. Without a stored result, IsAvailable stays false.
      _detectedRooms = buildingPerformanceEngine.LastRoomDetection?.Rooms;
      if (buildingPerformanceEngine.LastResult != null) {
        UpdateRoomData(buildingPerformanceEngine.LastResult.Value.Rooms);
        IsAvailable = true;
      }

    }

    public RoomEnergyType? ActiveEnergyType {
      get => _activeEnergyType;
      set {
        // Work only happens on a real change, so assigning the same type again does not rebuild
        // the rooms.
        if (SetProperty(ref _activeEnergyType, value)) {
          if (_activeEnergyType != null) {
            _state.IsVisualizationEnabled = true;
            // The range must be computed before EnableVisualization, whose SetColorTable reads
            // MinEnergyValue and MaxEnergyValue to pick gradient colors.
            CalculateMinMaxForEnergy();
            EnableVisualization();
          } else {
            _state.IsVisualizationEnabled = false;
            DisableVisualization();
          }
        }
      }
    }
    public double MinEnergyValue {
      get => _minEnergyValue;
      private set => SetProperty(ref _minEnergyValue, value);
    }
    public double MaxEnergyValue {
      get => _maxEnergyValue;
      private set => SetProperty(ref _maxEnergyValue, value);
    }
    public bool IsAvailable {
      get => _isAvailable;
      private set => SetProperty(ref _isAvailable, value);
    }

    public bool IsEnabled => ActiveEnergyType != null;

    /// <summary>
    /// Restores the rendering style and art mode from settings with paper model mode off, then
    /// removes every room from the renderer.
    /// </summary>
    public void DisableVisualization() {
      // A failure here is ignored without logging, so the room deletion below still runs.
      try {
        SetRendererStyleAndArtMode(_settingsData.GetValue<S.RenderingStyle, RenderingStyle>(), _settingsData.GetValue<S.ArtisticMode, ArtMode>(), false);
      } catch {

      }
      try {
        using (var scope = _eltador.BeginApiScope()) {
          if (scope.TryGetBuildingPerformanceApi(out var api)) {
            api.DeleteAllRooms();
          }
        }
      } catch (Exception ex) {
        _logger.LogException(ex);
      }
    }

    /// <summary>
    /// Rebuilds the color table, switches the renderer to normal style, work mode and paper model
    /// mode, then replaces all rooms with freshly created ones.
    /// </summary>
    public void EnableVisualization() {
      SetColorTable();
      try {
        SetRendererStyleAndArtMode(RenderingStyle.Normal, ArtMode.WorkMode, true);

        using (var scope = _eltador.BeginApiScope()) {
          if (scope.TryGetBuildingPerformanceApi(out var bpApi)) {
            // Existing rooms are removed first so that rooms from an earlier result do not remain.
            bpApi.DeleteAllRooms();
            foreach (var room in _rooms) {
              // A room has no mapping when it had no value for the active type in SetColorTable,
              // so it is left out of the view.
              if (!_roomIdColorIndexMapper.TryGetValue(room.RoomID, out var colorIndex)) {
                _logger.LogWarning("Could not find room color mapping. Skipping room for visualization.");
                continue;
              }

              var roomGeometryParams = GetRoomGeometryParams(room.PlaceholderData, out var CleanupAction);
              bpApi.CreateOrModifyRoom(room.RoomID, room.Transformation, roomGeometryParams, colorIndex);
              // The cleanup action releases what GetRoomGeometryParams allocated, and it runs only
              // after the renderer has been given the buffers.
              CleanupAction();
            }
          }
        }
      } catch (Exception ex) {
        _logger.LogException(ex);
      }
    }

    private void OnRoomsDetected(object? sender, BuildingPerformanceRoomDetectionEventArgs e) {
      _detectedRooms = e.Result.Rooms;
    }
    private void OnAnalysisStarted(object? sender, EventArgs e) {
      IsAvailable = false;
    }
    private void OnAnalysisCompleted(object? sender, BuildingPerformanceAnalysisCompletedEventArgs e) {
      // A new result rebuilds the rooms and, if a type is active, redraws them with the new values
      // and range.
      UpdateRoomData(e.Result.Rooms);
      IsAvailable = true;
      if (IsEnabled) EnableVisualization();
    }
    private void OnAnalysisError(object? sender, BuildingPerformanceAnalysisErrorEventArgs e) {
      // The rooms are removed from view, but ActiveEnergyType keeps its value.
      DisableVisualization();
    }

    /// <summary>
    /// Returns true when the highest value of the type over all rooms is exactly 0. It returns
    /// false for an empty room list and for the solar gains, internal gains and comfort types,
    /// which are not checked. Example: heating energies 0, 0, 0 give true, while 0, 12 give false.
    /// </summary>
    public bool IsEnergyTypeDataZero(RoomEnergyType energyType) {
      var isTypeAvailable = false;
      if (_rooms.Count == 0) {
        return isTypeAvailable;
      }
      switch (energyType) {
        case RoomEnergyType.HeatingEnergy:
          if (_rooms.Max(r => r.EnergyData.HeatingEnergy) == 0) {
            isTypeAvailable = true;
          }
          break;
        case RoomEnergyType.CoolingEnergy:
          if (_rooms.Max(r => r.EnergyData.CoolingEnergy) == 0) {
            isTypeAvailable = true;
          }
          break;
        case RoomEnergyType.HeatingPeak:
          if (_rooms.Max(r => r.EnergyData.HeatingPeak) == 0) {
            isTypeAvailable = true;
          }
          break;
        case RoomEnergyType.CoolingPeak:
          if (_rooms.Max(r => r.EnergyData.CoolingPeak) == 0) {
            isTypeAvailable = true;
          }
          break;
      }
      return isTypeAvailable;
    }

    private LinearGradientBrush BuildEnergyGradient() {
      var gradient = new LinearGradientBrush() {
        GradientStops = new(),
      };
      for (int i = 0; i < _gradientColors.Length; i++) {
        gradient.GradientStops.Add(new(_gradientColors[i], _offsets[i]));
      }
      return gradient;
    }

    /// <summary>
    /// Maps a room id to its index in the color table last sent by SetColorTable, and
    /// EnableVisualization looks up each room here.
    /// </summary>
    private readonly Dictionary<uint, uint> _roomIdColorIndexMapper = new();

    private void SetColorTable() {
      _roomIdColorIndexMapper.Clear();

      // Holds one entry per room at the room's position in _rooms. Rooms without a value keep the
      // default zero vector.
      var colorTable = new GlmSharp.vec4[_rooms.Count];

      try {
        for (int i = 0; i < _rooms.Count; i++) {
          // Comfort types use the Comfortable share of the room's comfort data, and a missing
          // comfort record yields null. An unmatched or null type also yields null, leaving the
          // room unmapped.
          double? value = ActiveEnergyType switch {
            RoomEnergyType.HeatingEnergy => _rooms[i].EnergyData.HeatingEnergy,
            RoomEnergyType.CoolingEnergy => _rooms[i].EnergyData.CoolingEnergy,
            RoomEnergyType.HeatingPeak => _rooms[i].EnergyData.HeatingPeak,
            RoomEnergyType.CoolingPeak => _rooms[i].EnergyData.CoolingPeak,
            RoomEnergyType.SolarGains => _rooms[i].EnergyData.SolarGains,
            RoomEnergyType.InternalGains => _rooms[i].EnergyData.InternalGains,
            RoomEnergyType.AnnualComfort => _rooms[i].EnergyData.AnnualComfort?.Comfortable,
            RoomEnergyType.HottestDayComfort => _rooms[i].EnergyData.HottestDayComfort?.Comfortable,
            RoomEnergyType.ColdestDayComfort => _rooms[i].EnergyData.ColdestDayComfort?.Comfortable,
            _ => null,
          };

          if (value != null) {
            var color = ActiveEnergyType is RoomEnergyType.AnnualComfort
              or RoomEnergyType.HottestDayComfort or RoomEnergyType.ColdestDayComfort
            ? GetRoomComfortColorFromValue(value.GetValueOrDefault())
            : GetGradientColorFromValue(value.GetValueOrDefault());
            colorTable[i] = color;
            // Dictionary.Add throws on a repeated room id, and the catch below then logs it, so
            // the table is not sent.
            _roomIdColorIndexMapper.Add(_rooms[i].RoomID, (uint)i);
          }
        }

        using var scope = _eltador.BeginApiScope();
        if (scope.TryGetBuildingPerformanceApi(out var api)) {
          api.SetColorTable(colorTable);
        }
      } catch (Exception ex) {
        _logger.LogException(ex);
      }
    }

    /// <summary>
    /// Splits the range into as many equal steps as there are colors and returns the step the value
    /// falls in, not a blend. Exact minimum and maximum are matched first. Example: min 0 and max
    /// 100 give steps of 20, so 45 gives 45 / 20 = 2.25, which is index 2 (soft yellow), and 99
    /// gives index 4 (rich red).
    /// </summary>
    private GlmSharp.vec4 GetGradientColorFromValue(double energyValue) {
      if (energyValue.Equals(MinEnergyValue)) {
        return GetVectorColor(_gradientColors.First());
      } else if (energyValue.Equals(MaxEnergyValue)) {
        return GetVectorColor(_gradientColors.Last());
      }

      var total = MaxEnergyValue - MinEnergyValue;
      var divisionStep = total / (double)_gradientColors.Length;
      var colorIndex = (int)((energyValue - MinEnergyValue) / divisionStep);
      // Clamping keeps values above the maximum on the last color.
      colorIndex = Math.Min(colorIndex, _gradientColors.Length - 1);

      return GetVectorColor(_gradientColors[colorIndex]);
    }

    private GlmSharp.vec4 GetRoomComfortColorFromValue(double comfortValue) {
      var colorIndex = 0;
      // Bands are teal from 0.99, yellow from 0.75, orange from 0.5, and red below that. Example:
      // 0.8 gives index 2, yellow.
      if (comfortValue >= 0.99) {
        colorIndex = 3;
      } else if (comfortValue >= 0.75) {
        colorIndex = 2;
      } else if (comfortValue >= 0.5) {
        colorIndex = 1;
      }
      return GetVectorColor(_roomcomfortColors[colorIndex]);
    }

    private static GlmSharp.vec4 GetVectorColor(Avalonia.Media.Color color) {
      // Scales the 0 to 255 channels to 0 to 1, for example 255 becomes 1.0 and 69 becomes about
      // 0.27. Alpha is always 0.5.
      var (r, g, b) = (color.R / 255f, color.G / 255f, color.B / 255f);
      return new GlmSharp.vec4(r, g, b, 0.5f);
    }

    /// <summary>
    /// Rebuilt by GenerateRoomsFromData, and a room's position in this list is its index in the
    /// color table.
    /// </summary>
    private readonly List<Room> _rooms = new List<Room>();
    /// <summary>
    /// RoomID comes from the view id manager, and EnergyData is the analyzed room whose values
    /// choose the color.
    /// </summary>
    private record struct Room(uint RoomID, PlaceholderTransformation Transformation, PlaceholderData PlaceholderData, AnalyzedRoom EnergyData);

    private void UpdateRoomData(ImmutableArray<AnalyzedRoom> roomData) {
      try {
        // The id pool is reset before generating rooms, so each result hands out ids from the
        // start again.
        _eltadorViewIdManager.RoomIds.Reset();

        GenerateRoomsFromData(roomData);
        CalculateMinMaxForEnergy();
      } catch (Exception ex) {
        _logger.LogException(ex);
      }
    }

    /// <summary>
    /// With no detection it returns before clearing, so _rooms keeps its previous rooms.
    /// </summary>
    private void GenerateRoomsFromData(ImmutableArray<AnalyzedRoom> roomData) {
      if (_detectedRooms == null) {
        return;
      }

      _rooms.Clear();

      // Zip pairs analyzed and detected rooms by position and stops at the shorter list, so both
      // lists must be in the same room order. Extras on either side are dropped.
      foreach (var (analyzedRoom, detectedRoom) in roomData.Zip(_detectedRooms.Value)) {
        var roomID = _eltadorViewIdManager.RoomIds.GetId();
        var roomMesh = detectedRoom.Geometry.Mesh;
        var roomTransformation = detectedRoom.Geometry.Transform;
        _rooms.Add(new Room(
          roomID,
          GetRoomPlaceholderTransformation(roomTransformation),
          GetRoomPlaceholderData(roomMesh),
          analyzedRoom
        ));
      }
    }

    private static PlaceholderTransformation GetRoomPlaceholderTransformation(RoomTransformation roomTransformation) {
      return new PlaceholderTransformation {
        Translation = roomTransformation.Translation.ToArray(),
        RotationScale = roomTransformation.RotationScale.ToArray(),
      };
    }

    private static PlaceholderData GetRoomPlaceholderData(RoomMesh mesh) {
      var placeholderData = new PlaceholderData();

      var indexCollector = new IndexCollector(-1, -1);
      // Indices are converted to int, and one collector holds all indices of the mesh.
      var intIndices = Array.ConvertAll(mesh.Indices.ToArray(), val => (int)val);
      indexCollector.Indices.AddRange(intIndices);

      placeholderData.Vertices.AddRange(mesh.Vertices.ToArray());
      // NumIndices must match the number of indices held by the collector.
      placeholderData.NumIndices = indexCollector.Indices.Count;
      placeholderData.IndexCollectors.Add(indexCollector);

      return placeholderData;
    }

    /// <summary>
    /// Allocates renderer buffers for the mesh. The caller must invoke CleanupAction once the
    /// buffers have been handed over, as EnableVisualization does after each room.
    /// </summary>
    private static BuildingPerformanceGeometryParams GetRoomGeometryParams(PlaceholderData placeholderData, out Action CleanupAction) {
      var geometryParams = PlaceholderGeometryParams.Allocate(placeholderData, out CleanupAction);

      return new BuildingPerformanceGeometryParams {
        VertexBuffer = geometryParams.VertexBuffer,
        VertexBufferSize = geometryParams.VertexBufferSize,
        IndexBuffer = geometryParams.IndexBuffer,
        IndexBufferSize = geometryParams.IndexBufferSize
      };
    }

    /// <summary>
    /// Only the six numeric types set a range. For comfort types, or when null, MinEnergyValue and
    /// MaxEnergyValue keep their last values. They also keep their last values when _rooms is
    /// empty.
    /// </summary>
    private void CalculateMinMaxForEnergy() {
      if (_rooms.Count == 0) {
        return;
      }
      switch (ActiveEnergyType) {
        case RoomEnergyType.HeatingEnergy:
          MinEnergyValue = _rooms.Min(r => r.EnergyData.HeatingEnergy);
          MaxEnergyValue = _rooms.Max(r => r.EnergyData.HeatingEnergy);
          break;
        case RoomEnergyType.CoolingEnergy:
          MinEnergyValue = _rooms.Min(r => r.EnergyData.CoolingEnergy);
          MaxEnergyValue = _rooms.Max(r => r.EnergyData.CoolingEnergy);
          break;
        case RoomEnergyType.HeatingPeak:
          MinEnergyValue = _rooms.Min(r => r.EnergyData.HeatingPeak);
          MaxEnergyValue = _rooms.Max(r => r.EnergyData.HeatingPeak);
          break;
        case RoomEnergyType.CoolingPeak:
          MinEnergyValue = _rooms.Min(r => r.EnergyData.CoolingPeak);
          MaxEnergyValue = _rooms.Max(r => r.EnergyData.CoolingPeak);
          break;
        case RoomEnergyType.SolarGains:
          MinEnergyValue = _rooms.Min(r => r.EnergyData.SolarGains);
          MaxEnergyValue = _rooms.Max(r => r.EnergyData.SolarGains);
          break;
        case RoomEnergyType.InternalGains:
          MinEnergyValue = _rooms.Min(r => r.EnergyData.InternalGains);
          MaxEnergyValue = _rooms.Max(r => r.EnergyData.InternalGains);
          break;
      }
    }

    /// <summary>
    /// Normal style clears both the light view and polystyrol flags. whiteMode drives paper model
    /// mode: on while rooms are shown and off when settings are restored.
    /// </summary>
    private void SetRendererStyleAndArtMode(RenderingStyle currentStyle, ArtMode currentMode, bool whiteMode) {
      _rendererSettingsSetter.Set("am_mode", currentMode);
      _rendererSettingsSetter.Set("r_lightview", currentStyle == RenderingStyle.Illumination);
      _rendererSettingsSetter.Set("r_polystyrolMode", currentStyle == RenderingStyle.Polystyrol);
      _rendererSettingsSetter.Set("r_paperModelMode", whiteMode);
    }
  }
}
