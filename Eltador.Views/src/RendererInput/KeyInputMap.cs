/*
 * Names the physical keys the UI reacts to as constants, so they can be used in switch cases and
 * attribute arguments. AllMappedKeys collects those keys and maps each one to its constant's name.
 * When the renderer starts, KeyInputHandler registers callbacks for every key in AllMappedKeys,
 * and SubscribeToKey skips keys already listed there. The constants and the dictionary are kept in
 * step by hand. A constant left out of the dictionary gets no callback unless it is subscribed
 * separately.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using Avalonia.Input;

namespace Eltador.Views.RendererInput;

public static class KeyInputMap
{
	public const PhysicalKey BimToggleKey = PhysicalKey.B;

	public const PhysicalKey CollaborationToggleKey = PhysicalKey.C;

	public const PhysicalKey EscapeKey = PhysicalKey.Escape;

	public const PhysicalKey HelpPanelToggleKey = PhysicalKey.H;

	public const PhysicalKey MiniMapToggleKey = PhysicalKey.M;

	public const PhysicalKey VideoEditorKey = PhysicalKey.V;

	public const PhysicalKey ViewManagementKey = PhysicalKey.F;

	public const PhysicalKey AssetPlacementKey = PhysicalKey.L;

	public const PhysicalKey RotateKey = PhysicalKey.R;

	public const PhysicalKey AssetScaleKey = PhysicalKey.G;

	public const PhysicalKey TranslateKey = PhysicalKey.T;

	public const PhysicalKey SiteContextKey = PhysicalKey.O;

	public const PhysicalKey AddingFrameKey = PhysicalKey.K;

	public const PhysicalKey StartPreviewKey = PhysicalKey.P;

	public const PhysicalKey DiscardVideoKey = PhysicalKey.X;

	public const PhysicalKey LightManagementKey = PhysicalKey.J;

	public const PhysicalKey DeleteKey = PhysicalKey.Delete;

	/// <summary>
	/// The keypad keys here are distinct from their main-block counterparts. A caller handling
	/// Delete, Page Up or Page Down has to check both constants.
	/// </summary>
	public const PhysicalKey KpDeleteKey = PhysicalKey.NumPadDecimal;

	public const PhysicalKey PageUp = PhysicalKey.PageUp;

	public const PhysicalKey PageUpNumPad = PhysicalKey.NumPad9;

	public const PhysicalKey PageDown = PhysicalKey.PageDown;

	public const PhysicalKey PageDownNumPad = PhysicalKey.NumPad3;

	public const PhysicalKey LeftShift = PhysicalKey.ShiftLeft;

	public const PhysicalKey RightShift = PhysicalKey.ShiftRight;

	public const PhysicalKey LeftCtrl = PhysicalKey.ControlLeft;

	public const PhysicalKey RightCtrl = PhysicalKey.ControlRight;

	public const PhysicalKey LeftAlt = PhysicalKey.AltLeft;

	public const PhysicalKey RightAlt = PhysicalKey.AltRight;

	public const PhysicalKey BuildingPerformanceKey = PhysicalKey.N;

	/// <summary>
	/// Keys must be unique, because a duplicate would make the dictionary initializer throw during
	/// type initialization and break every use of this class. Each key also needs an entry in
	/// KeyInputHandler's renderer table, or registration throws on start.
	/// </summary>
	public static ImmutableDictionary<PhysicalKey, string> AllMappedKeys { get; } = new Dictionary<PhysicalKey, string>
	{
		{
			PhysicalKey.B,
			"BimToggleKey"
		},
		{
			PhysicalKey.C,
			"CollaborationToggleKey"
		},
		{
			PhysicalKey.Escape,
			"EscapeKey"
		},
		{
			PhysicalKey.H,
			"HelpPanelToggleKey"
		},
		{
			PhysicalKey.M,
			"MiniMapToggleKey"
		},
		{
			PhysicalKey.V,
			"VideoEditorKey"
		},
		{
			PhysicalKey.F,
			"ViewManagementKey"
		},
		{
			PhysicalKey.L,
			"AssetPlacementKey"
		},
		{
			PhysicalKey.R,
			"RotateKey"
		},
		{
			PhysicalKey.G,
			"AssetScaleKey"
		},
		{
			PhysicalKey.T,
			"TranslateKey"
		},
		{
			PhysicalKey.O,
			"SiteContextKey"
		},
		{
			PhysicalKey.K,
			"AddingFrameKey"
		},
		{
			PhysicalKey.P,
			"StartPreviewKey"
		},
		{
			PhysicalKey.X,
			"DiscardVideoKey"
		},
		{
			PhysicalKey.Delete,
			"DeleteKey"
		},
		{
			PhysicalKey.NumPadDecimal,
			"KpDeleteKey"
		},
		{
			PhysicalKey.PageUp,
			"PageUp"
		},
		{
			PhysicalKey.NumPad9,
			"PageUpNumPad"
		},
		{
			PhysicalKey.PageDown,
			"PageDown"
		},
		{
			PhysicalKey.NumPad3,
			"PageDownNumPad"
		},
		{
			PhysicalKey.ShiftLeft,
			"LeftShift"
		},
		{
			PhysicalKey.ShiftRight,
			"RightShift"
		},
		{
			PhysicalKey.ControlLeft,
			"LeftCtrl"
		},
		{
			PhysicalKey.ControlRight,
			"RightCtrl"
		},
		{
			PhysicalKey.AltLeft,
			"LeftAlt"
		},
		{
			PhysicalKey.AltRight,
			"RightAlt"
		},
		{
			PhysicalKey.N,
			"BuildingPerformanceKey"
		},
		{
			PhysicalKey.J,
			"LightManagementKey"
		}
	}.ToImmutableDictionary();
}
