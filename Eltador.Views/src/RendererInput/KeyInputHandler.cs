/*
 * Turns renderer key callbacks into KeyDown and KeyUp events on the UI thread. When the renderer
 * starts, callbacks are registered for every key in KeyInputMap.AllMappedKeys plus any key added
 * through SubscribeToKey. When it stops, all callbacks are disposed and the held-key set is
 * cleared. Each callback posts to the UI dispatcher, and that is where _keysDown is updated and
 * the events are raised. Events are held back while a headset is enabled or a view export runs.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using Avalonia.Input;
using Avalonia.Threading;
using Eltador.AvaloniaTheme.WindowsInterop;
using Eltador.Hmd;
using Eltador.RendererApi;
using Eltador.ViewModels.ViewManagement;

namespace Eltador.Views.RendererInput;

/// <summary>
/// Carries the Avalonia physical key, not the renderer scancode, so handlers can compare it with
/// KeyInputMap constants.
/// </summary>
public class KeyInputEventArgs : EventArgs
{
	public PhysicalKey Key { get; }

	public KeyInputEventArgs(PhysicalKey key)
	{
		Key = key;
	}
}

/// <summary>
/// Handles window-specific inputs and provides methods to query their status. The Renderer
/// will swallow all keyboard and mouse inputs, so we need to intercept them in the wrapper,
/// expose these inputs through this type for the UI to react to.
/// </summary>
public class KeyInputHandler
{
	private readonly IEltadorInstance _eltadorInstance;

	private readonly IHmdState _hmdState;

	private readonly IViewExportManager _viewExportManager;

	/// <summary>
	/// The only keys the renderer can report. SubscribeToKey rejects keys missing here, and
	/// RegisterKeyInputCallback indexes it directly, so every key in KeyInputMap.AllMappedKeys must
	/// have an entry.
	/// </summary>
	private static readonly ImmutableDictionary<PhysicalKey, KeyScancode> AvaloniaKeyToRendererKey = new Dictionary<PhysicalKey, KeyScancode>
	{
		{
			PhysicalKey.Escape,
			KeyScancode.KeyEsc
		},
		{
			PhysicalKey.Backquote,
			KeyScancode.KeyBacktick
		},
		{
			PhysicalKey.Digit0,
			KeyScancode.Key0
		},
		{
			PhysicalKey.Digit1,
			KeyScancode.Key1
		},
		{
			PhysicalKey.Digit2,
			KeyScancode.Key2
		},
		{
			PhysicalKey.Digit3,
			KeyScancode.Key3
		},
		{
			PhysicalKey.Digit4,
			KeyScancode.Key4
		},
		{
			PhysicalKey.Digit5,
			KeyScancode.Key5
		},
		{
			PhysicalKey.Digit6,
			KeyScancode.Key6
		},
		{
			PhysicalKey.Digit7,
			KeyScancode.Key7
		},
		{
			PhysicalKey.Digit8,
			KeyScancode.Key8
		},
		{
			PhysicalKey.Digit9,
			KeyScancode.Key9
		},
		{
			PhysicalKey.Minus,
			KeyScancode.KeyMinus
		},
		{
			PhysicalKey.Equal,
			KeyScancode.KeyEquals
		},
		{
			PhysicalKey.Backspace,
			KeyScancode.KeyBackSpace
		},
		{
			PhysicalKey.Q,
			KeyScancode.KeyQ
		},
		{
			PhysicalKey.W,
			KeyScancode.KeyW
		},
		{
			PhysicalKey.E,
			KeyScancode.KeyE
		},
		{
			PhysicalKey.R,
			KeyScancode.KeyR
		},
		{
			PhysicalKey.T,
			KeyScancode.KeyT
		},
		{
			PhysicalKey.Y,
			KeyScancode.KeyY
		},
		{
			PhysicalKey.U,
			KeyScancode.KeyU
		},
		{
			PhysicalKey.I,
			KeyScancode.KeyI
		},
		{
			PhysicalKey.O,
			KeyScancode.KeyO
		},
		{
			PhysicalKey.P,
			KeyScancode.KeyP
		},
		{
			PhysicalKey.A,
			KeyScancode.KeyA
		},
		{
			PhysicalKey.S,
			KeyScancode.KeyS
		},
		{
			PhysicalKey.D,
			KeyScancode.KeyD
		},
		{
			PhysicalKey.F,
			KeyScancode.KeyF
		},
		{
			PhysicalKey.G,
			KeyScancode.KeyG
		},
		{
			PhysicalKey.H,
			KeyScancode.KeyH
		},
		{
			PhysicalKey.J,
			KeyScancode.KeyJ
		},
		{
			PhysicalKey.K,
			KeyScancode.KeyK
		},
		{
			PhysicalKey.L,
			KeyScancode.KeyL
		},
		{
			PhysicalKey.Z,
			KeyScancode.KeyZ
		},
		{
			PhysicalKey.X,
			KeyScancode.KeyX
		},
		{
			PhysicalKey.C,
			KeyScancode.KeyC
		},
		{
			PhysicalKey.V,
			KeyScancode.KeyV
		},
		{
			PhysicalKey.B,
			KeyScancode.KeyB
		},
		{
			PhysicalKey.N,
			KeyScancode.KeyN
		},
		{
			PhysicalKey.M,
			KeyScancode.KeyM
		},
		{
			PhysicalKey.F1,
			KeyScancode.KeyF1
		},
		{
			PhysicalKey.F2,
			KeyScancode.KeyF2
		},
		{
			PhysicalKey.F3,
			KeyScancode.KeyF3
		},
		{
			PhysicalKey.F4,
			KeyScancode.KeyF4
		},
		{
			PhysicalKey.F5,
			KeyScancode.KeyF5
		},
		{
			PhysicalKey.F6,
			KeyScancode.KeyF6
		},
		{
			PhysicalKey.F7,
			KeyScancode.KeyF7
		},
		{
			PhysicalKey.F8,
			KeyScancode.KeyF8
		},
		{
			PhysicalKey.F9,
			KeyScancode.KeyF9
		},
		{
			PhysicalKey.F10,
			KeyScancode.KeyF10
		},
		{
			PhysicalKey.F11,
			KeyScancode.KeyF11
		},
		{
			PhysicalKey.F12,
			KeyScancode.KeyF12
		},
		{
			PhysicalKey.NumPad0,
			KeyScancode.KeyNumPad0
		},
		{
			PhysicalKey.NumPad1,
			KeyScancode.KeyNumPad1
		},
		{
			PhysicalKey.NumPad2,
			KeyScancode.KeyNumPad2
		},
		{
			PhysicalKey.NumPad3,
			KeyScancode.KeyNumPad3
		},
		{
			PhysicalKey.NumPad4,
			KeyScancode.KeyNumPad4
		},
		{
			PhysicalKey.NumPad5,
			KeyScancode.KeyNumPad5
		},
		{
			PhysicalKey.NumPad6,
			KeyScancode.KeyNumPad6
		},
		{
			PhysicalKey.NumPad7,
			KeyScancode.KeyNumPad7
		},
		{
			PhysicalKey.NumPad8,
			KeyScancode.KeyNumPad8
		},
		{
			PhysicalKey.NumPad9,
			KeyScancode.KeyNumPad9
		},
		{
			PhysicalKey.NumPadDecimal,
			KeyScancode.KeyNumPadDot
		},
		{
			PhysicalKey.NumPadEnter,
			KeyScancode.KeyPadEnter
		},
		{
			PhysicalKey.Tab,
			KeyScancode.KeyTab
		},
		{
			PhysicalKey.Enter,
			KeyScancode.KeyEnter
		},
		{
			PhysicalKey.Space,
			KeyScancode.KeySpace
		},
		{
			PhysicalKey.ControlLeft,
			KeyScancode.KeyLControl
		},
		{
			PhysicalKey.AltLeft,
			KeyScancode.KeyLAlt
		},
		{
			PhysicalKey.ShiftLeft,
			KeyScancode.KeyLShift
		},
		{
			PhysicalKey.ControlRight,
			KeyScancode.KeyRControl
		},
		{
			PhysicalKey.AltRight,
			KeyScancode.KeyRAlt
		},
		{
			PhysicalKey.ShiftRight,
			KeyScancode.KeyRShift
		},
		{
			PhysicalKey.Home,
			KeyScancode.KeyHome
		},
		{
			PhysicalKey.End,
			KeyScancode.KeyEnd
		},
		{
			PhysicalKey.ArrowUp,
			KeyScancode.KeyUp
		},
		{
			PhysicalKey.ArrowLeft,
			KeyScancode.KeyLeft
		},
		{
			PhysicalKey.ArrowRight,
			KeyScancode.KeyRight
		},
		{
			PhysicalKey.ArrowDown,
			KeyScancode.KeyDown
		},
		{
			PhysicalKey.PageUp,
			KeyScancode.KeyPageUp
		},
		{
			PhysicalKey.PageDown,
			KeyScancode.KeyPageDown
		},
		{
			PhysicalKey.Insert,
			KeyScancode.KeyInsert
		},
		{
			PhysicalKey.Delete,
			KeyScancode.KeyDelete
		}
	}.ToImmutableDictionary();

	/// <summary>
	/// Keys whose KeyDown was raised and whose KeyUp has not yet arrived. It is only touched from
	/// dispatcher callbacks and the stop handler.
	/// </summary>
	private readonly HashSet<PhysicalKey> _keysDown = new HashSet<PhysicalKey>();

	/// <summary>
	/// Keys added at run time through SubscribeToKey. It survives a stop, so these keys are
	/// registered again on the next start.
	/// </summary>
	private readonly HashSet<PhysicalKey> _additionallyMappedKeys = new HashSet<PhysicalKey>();

	/// <summary>
	/// Two contexts per registered key, one for key up and one for key down. All of them are
	/// disposed and cleared on stop.
	/// </summary>
	private readonly IList<IDisposable> _callbackSubscriptionContexts = new List<IDisposable>();

	public event EventHandler<KeyInputEventArgs>? KeyUp;

	public event EventHandler<KeyInputEventArgs>? KeyDown;

	public bool HasPendingEvents => _keysDown.Any();

	/// <summary>
	/// Input is consumable only when the headset is disabled and no view export is in progress.
	/// </summary>
	private bool IsInputConsumable
	{
		get
		{
			if (!_hmdState.IsEnabled)
			{
				return !_viewExportManager.IsExportInProgress;
			}
			return false;
		}
	}

	public KeyInputHandler(IEltadorInstance eltadorInstance, IHmdState hmdState, IViewExportManager viewExportManager)
	{
		_eltadorInstance = eltadorInstance;
		_hmdState = hmdState;
		_viewExportManager = viewExportManager;
		_eltadorInstance.AddStartedWeakEventHandler(EltadorInstance_OnEltadorStarted, this);
		_eltadorInstance.AddStoppedWeakEventHandler(EltadorInstance_OnEltadorStopped, this);
	}

	/// <summary>
	/// Builds modifier flags from the held keys. For example, with ShiftLeft and ControlRight held
	/// the result is Shift | Control, and an empty set gives None.
	/// </summary>
	public KeyModifiers GetModifiers()
	{
		KeyModifiers keyModifiers = KeyModifiers.None;
		foreach (PhysicalKey item in _keysDown)
		{
			switch (item)
			{
			case PhysicalKey.ShiftLeft:
			case PhysicalKey.ShiftRight:
				keyModifiers |= KeyModifiers.Shift;
				break;
			case PhysicalKey.ControlLeft:
			case PhysicalKey.ControlRight:
				keyModifiers |= KeyModifiers.Control;
				break;
			case PhysicalKey.AltLeft:
			case PhysicalKey.AltRight:
				keyModifiers |= KeyModifiers.Alt;
				break;
			}
		}
		return keyModifiers;
	}

	/// <summary>
	/// Keys already in KeyInputMap.AllMappedKeys or already added return without doing anything, so
	/// repeated calls are harmless. A key the renderer table lacks throws ArgumentException.
	/// </summary>
	public void SubscribeToKey(PhysicalKey key)
	{
		if (!KeyInputMap.AllMappedKeys.ContainsKey(key) && !_additionallyMappedKeys.Contains(key))
		{
			if (!AvaloniaKeyToRendererKey.ContainsKey(key))
			{
				throw new ArgumentException($"Renderer does not support the '{key}' key.");
			}
			_additionallyMappedKeys.Add(key);
			// If the keyboard API is unavailable right now, nothing is registered, but the key
			// stays in the set and is registered on the next start.
			RegisterKeyInputCallback(key);
		}
	}

	private void EltadorInstance_OnEltadorStarted(object? sender, EventArgs e)
	{
		// The two key sources are concatenated without removing duplicates. SubscribeToKey keeps
		// them disjoint, so each key gets one pair of callbacks.
		foreach (PhysicalKey item in KeyInputMap.AllMappedKeys.Keys.Concat(_additionallyMappedKeys))
		{
			RegisterKeyInputCallback(item);
		}
	}

	private void EltadorInstance_OnEltadorStopped(object? sender, EventArgs e)
	{
		foreach (IDisposable item in _callbackSubscriptionContexts)
		{
			item.Dispose();
		}
		_callbackSubscriptionContexts.Clear();
		// Clearing the held keys stops a key that was down at shutdown from showing as held, or as
		// a pending event, after a restart.
		_keysDown.Clear();
	}

	/// <summary>
	/// Gets the renderer scancode for the key and subscribes to its up and down callbacks. Both
	/// contexts are stored so the stop handler can release them.
	/// </summary>
	private void RegisterKeyInputCallback(PhysicalKey key)
	{
		using IEltadorApiScope eltadorApiScope = _eltadorInstance.BeginApiScope();
		if (!eltadorApiScope.TryGetKeyboardInputApi(out var inputApi))
		{
			return;
		}
		// The indexer throws KeyNotFoundException for keys without an entry. Callers only pass
		// keys that were checked against the table or come from AllMappedKeys.
		KeyScancode keySC = AvaloniaKeyToRendererKey[key];
		inputApi.SubscribeToKeyUpEvent(keySC, delegate
		{
			// Posting through the UI dispatcher means the held-key set and the event handlers run
			// on the UI thread, whichever thread the renderer calls back on.
			Dispatcher.UIThread.InvokeAsync(delegate
			{
				InvokeKeyUpEvent(key);
			});
		}, out IDisposable keyUpContext);
		inputApi.SubscribeToKeyDownEvent(keySC, delegate
		{
			Dispatcher.UIThread.InvokeAsync(delegate
			{
				InvokeKeyDownEvent(key);
			});
		}, out IDisposable keyDownContext);
		_callbackSubscriptionContexts.Add(keyUpContext);
		_callbackSubscriptionContexts.Add(keyDownContext);
	}

	private void InvokeKeyUpEvent(PhysicalKey key)
	{
		// The key is removed even when input is not consumable. This keeps the set from holding
		// keys released during an export or while in headset mode. KeyUp itself is raised only
		// when input is consumable.
		_keysDown.Remove(key);
		if (IsInputConsumable)
		{
			KeyUp?.Invoke(this, new KeyInputEventArgs(key));
		}
	}

	private void InvokeKeyDownEvent(PhysicalKey key)
	{
		// Add returns false for a key already held, so repeated down callbacks raise KeyDown only
		// once until the key is released. A press while input is not consumable is neither
		// recorded nor reported.
		if (IsInputConsumable && _keysDown.Add(key))
		{
			KeyDown?.Invoke(this, new KeyInputEventArgs(key));
		}
	}

	public bool IsNumLockOff()
	{
		if (OperatingSystem.IsWindows())
		{
			// A zero result from GetKeyState for this key is read as the lock being off.
			return User32.GetKeyState(144) == 0;
		}
		if (OperatingSystem.IsMacOS())
		{
			// On macOS this always reports false. Any other platform throws.
			return false;
		}
		throw new PlatformNotSupportedException("This method is only supported on Windows and macOS.");
	}
}
