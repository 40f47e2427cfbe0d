/*
 * Partial view model part holding a feature flag provider and a readonly component entry array.
 */
using Eltador.FeatureFlags;

namespace Eltador.Views.LicenseAcknowledgement
{
	public partial class LicenseAcknowledgementViewModel
	{
		private IFeatureFlagProviderBase _featureFlagProvider;

		internal readonly LicenseAcknowledgementComponentEntryViewModel[] InternalComponentEntries;
	}
}
