/*
 * Keeps the renderer's current input device as an observable property. The constructor registers
 * weak handlers for the instance's started and stopped events. On start it opens an API scope,
 * subscribes to device-change callbacks and reads the current device once. On stop it disposes
 * that subscription. Every update goes through SetProperty, so bound views are notified.
 */
using System;
using System.Collections.Immutable;
using Avalonia.Input;
using Avalonia.Threading;
using Eltador.AvaloniaTheme.WindowsInterop;
using Eltador.Hmd;
using Eltador.RendererApi;
using Eltador.ViewModels.ViewManagement;

namespace Eltador.Views.RendererInput;

public class InputDeviceHandler : ObservableObject
{
	private readonly IEltadorInstance _instance;

	private IDisposable? _inputCallBackSubcriptionContext;

	private EltadorInputDevice _inputDevice;

	public EltadorInputDevice InputDevice
	{
		get
		{
			return _inputDevice;
		}
		set
		{
			SetProperty(ref _inputDevice, value, "InputDevice");
		}
	}

	public InputDeviceHandler(IEltadorInstance instance)
	{
		_instance = instance;
		_instance.AddStoppedWeakEventHandler(EltadorInstance_OnEltadorStopped, this);
		_instance.AddStartedWeakEventHandler(EltadorInstance_OnEltadorStarted, this);
	}

	private void EltadorInstance_OnEltadorStarted(object? sender, EventArgs e)
	{
		using IEltadorApiScope eltadorApiScope = _instance.BeginApiScope();
		// When the keyboard input API cannot be obtained, nothing is subscribed and InputDevice
		// keeps whatever value it had.
		if (eltadorApiScope.TryGetKeyboardInputApi(out var inputApi))
		{
			// Subscribing before the initial read means a change after that read still reaches the
			// property.
			inputApi.SubscribeToInputDeviceChangedEvent(InputApi_OnDeviceChanged, ref _inputCallBackSubcriptionContext);
			EltadorInputDevice inputDevice = default;
			inputApi.GetInputDevice(ref inputDevice);
			InputDevice = inputDevice;
		}
	}

	private void EltadorInstance_OnEltadorStopped(object? sender, EventArgs e)
	{
		// The null check covers a stop with no successful start. InputDevice keeps its last value
		// after a stop.
		_inputCallBackSubcriptionContext?.Dispose();
	}

	private void InputApi_OnDeviceChanged(EltadorInputDevice mainInputDevice)
	{
		InputDevice = mainInputDevice;
	}
}
