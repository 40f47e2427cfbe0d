/*
 * Builds the site context highlight colors from three named entries in the shared theme color
 * dictionary, each turned into a translucent ColorEffect.
 */
using Avalonia;
using Avalonia.Markup.Xaml.Styling;
using Avalonia.Media;
using Eltador.RendererApi;
using Eltador.ViewModels.SiteContext;
using GlmSharp;
using System.Collections;
using System.Collections.Generic;

namespace Eltador.Views.SiteContext
{
	internal class SiteContextTheme : ISiteContextTheme
	{
		private static ColorEffect Convert(string key, ref ResourceInclude resource)
		{
			// Throws if the key is missing or the entry is not a Color. Channels are scaled from
			// 0–255 to 0–1, so 128 becomes about 0.502. The source alpha is replaced by a fixed
			// 0.33.
			var color = (Color)((IDictionary<object, object>)resource.Loaded)[key];
			return new ColorEffect
			{
				Color = new vec4(
					color.R / 255f,
					color.G / 255f,
					color.B / 255f,
					0.33f)
			};
		}

		public ColorEffect HoverEffect { get; }
		public ColorEffect HoverSelectedEffect { get; }
		public ColorEffect SelectedEffect { get; }

		public SiteContextTheme()
		{
			var resource = new ResourceInclude((System.Uri?)null)
			{
				Source = new System.Uri("avares://Eltador.AvaloniaTheme/Themes/SharedColors.axaml")
			};

			HoverEffect = Convert("PrimaryOrangeColor", ref resource);
			SelectedEffect = Convert("OrangeGradientStartColor", ref resource);
			HoverSelectedEffect = Convert("OrangeGradientEndColor", ref resource);
		}
	}
}
