/*
 * XAML markup extension that builds a KeyGesture, without modifiers, from a physical key by
 * mapping it through ToQwertyKey.
 */
using System;
using Avalonia.Input;
using Avalonia.Markup.Xaml;

namespace Eltador.Views.RendererInput;

public class PhysicalKeyGestureExtension : MarkupExtension
{
	private PhysicalKey _physicalKey;

	public PhysicalKeyGestureExtension(PhysicalKey PhysicalKey)
	{
		_physicalKey = PhysicalKey;
	}

	public override object ProvideValue(IServiceProvider serviceProvider)
	{
		return new KeyGesture(_physicalKey.ToQwertyKey());
	}
}
