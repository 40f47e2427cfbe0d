/*
 * Shows a fixed product prompt as a toast in an overlay over the renderer window, but only when
 * the product-prompts feature flag is on and that window is visible.
 */
using System;
using System.Collections.Immutable;
using Autofac;
using Autofac.Core;
using Avalonia.Controls;
using Eltador.FeatureFlags;

namespace Eltador.Views.ProductPrompts;

public class ProductPrompter
{
	private readonly IRendererWindow _rendererWindow;
	private readonly IFeatureFlagProvider _featureFlagProvider;
	private readonly RendererToastOverlayWindow _overlayWindow;

	public ProductPrompter(IRendererWindow rendererWindow, IFeatureFlagProvider featureFlagProvider)
	{
		_rendererWindow = rendererWindow;
		_featureFlagProvider = featureFlagProvider;
		// One overlay is built per prompter and reused by every Show call.
		_overlayWindow = new RendererToastOverlayWindow(rendererWindow);
	}

	public void Show()
	{
		// Both conditions are read again on each call, so a skipped call can still show the prompt
		// later.
		if (!_featureFlagProvider.ProductPrompts.IsEnabled || !_rendererWindow.Window.IsVisible)
		{
			return;
		}

		var prompt = new ProductPrompt(
			title: "Hello world",
			body: "Please read this",
			imageUri: new Uri("avares://Eltador.Views/Resources/HowToGetStarted.png"),
			buttons: Array.Empty<Button>());
		prompt.Closed += (_, _) => _ = prompt.SuppressPromptCheckbox.IsChecked == true;
		_overlayWindow.SetToast(prompt);
	}
}
