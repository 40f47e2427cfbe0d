/*
 * The host's enumerations as the wrappers read them; the values are the host's integers.
 */
namespace Eltador.Sketchup.SketchupApi.Sketchup;

/// <summary>
/// Bits 1, 2 and 4 stop scaling along X, Y and Z. NoScale is 31, all five bits together
/// (1+2+4+8+16).
/// </summary>
[Flags]
public enum ScaleMask { None = 0, NoScaleX = 1, NoScaleY = 2, NoScaleZ = 4, UniformScaling = 8, NonUniformScaling = 16, NoScale = 31 }

/// <summary>
/// Points is zero and adds nothing when combined. For example, UVQFront | Normals is 5 and asks for
/// front UVs and normals.
/// </summary>
[Flags]
public enum PolygonMeshFlags { Points = 0, UVQFront = 1, UVQBack = 2, Normals = 4 }

/// <summary>
/// Dotted, Dashed and Long are aliases holding the same values as Dot, Shortdash and Longdash.
/// </summary>
public enum LineStipplePattern { Solid, Dot, Dotted = Dot, Shortdash, Dashed = Shortdash, Longdash, Long = Longdash, Dashdot }

public enum PointStyle { OpenSquare = 1, FilledSquare = 2, Plus = 3, Cross = 4, Star = 5, OpenTriangle = 6, FilledTriangle = 7 }

public enum CancelReason { Escape = 0, Reselect = 1, Undo = 2 }

/// <summary>
/// Only the four arrow keys are named, with the values 37 to 40.
/// </summary>
public enum Keys { Left = 37, Up = 38, Right = 39, Down = 40 }

public enum ShadowInfoChangeType { SunDirection, Lat, Lon, City, TZOffset, DST }

public enum MaterialType { Solid = 0, TextureWriter = 1, Colorize = 2, Image = 3 }

public enum ColorizeType { Shift = 0, Tint = 1 }

public enum WorkflowType { Classic = 0, PhysicallyBased = 1 }

public enum NormalStyle { OpenGL = 0, DirectX = 1 }
