using Eltador.BasicTypes;
using SkiaSharp;

namespace Eltador.ViewModels.ClickTracking;

/// <summary>What a finished video export tells the usage tracking.</summary>
public partial record VideoExportUserAction(long FileSize, SKSizeI Resolution, RenderQuality RenderQuality, BitrateMode BitrateMode, uint FramesPerSecond);
