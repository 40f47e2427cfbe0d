/*
 * Stores the feature flag provider passed in when the licence acknowledgement view model is built.
 */
using Eltador.FeatureFlags;

namespace Eltador.Views.LicenseAcknowledgement
{
	public partial class LicenseAcknowledgementViewModel
	{
		public LicenseAcknowledgementViewModel(IFeatureFlagProviderBase featureFlagProvider)
		{
			_featureFlagProvider = featureFlagProvider;
		}
	}
}
