/*
 * Exposes only the license component entries whose feature flags are all enabled. The list is
 * rebuilt on each read. An entry passes when every flag name it lists matches an enabled feature
 * by name, so an entry with no flags always passes.
 */
using System.Collections.Generic;
using System.Linq;
using Eltador.FeatureFlags;
using Eltador.RendererApi;

namespace Eltador.Views.LicenseAcknowledgement {
    public partial class LicenseAcknowledgementViewModel {
        private readonly IFeatureFlagProviderBase _featureFlagProvider;

        internal readonly LicenseAcknowledgementComponentEntryViewModel[] InternalComponentEntries = { };

        public List<LicenseAcknowledgementComponentEntryViewModel> ComponentEntries =>
            InternalComponentEntries.Where(e =>
                e.FeatureFlags.All(featureFlag =>
                    _featureFlagProvider.Features.Any(ff => ff.Name == featureFlag && ff.IsEnabled))).ToList();
    }
}
