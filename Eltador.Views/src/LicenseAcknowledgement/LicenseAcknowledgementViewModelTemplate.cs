/*
 * Holds license component entries and filters them by feature flags for display. Subclasses supply
 * the feature flag provider through the protected constructor, and the entry array starts out
 * empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Eltador.FeatureFlags;

namespace Eltador.Views.LicenseAcknowledgement {
    internal abstract class LicenseAcknowledgementViewModelTemplate {
        private readonly IFeatureFlagProviderBase _featureFlagProvider;

        internal readonly LicenseAcknowledgementComponentEntryViewModel[] InternalComponentEntries;

        protected LicenseAcknowledgementViewModelTemplate(IFeatureFlagProviderBase featureFlagProvider) {
            _featureFlagProvider = featureFlagProvider;
            InternalComponentEntries = Array.Empty<LicenseAcknowledgementComponentEntryViewModel>();
        }

        /// <summary>
        /// The list is recomputed on every read, so a changed flag shows up on the next access. An
        /// entry is kept only if each of its flag names has an enabled feature with that exact
        /// name.
        /// </summary>
        public List<LicenseAcknowledgementComponentEntryViewModel> ComponentEntries =>
            InternalComponentEntries.Where(e =>
                e.FeatureFlags.All(featureFlag =>
                    _featureFlagProvider.Features.Any(ff => ff.Name == featureFlag && ff.IsEnabled))).ToList();
    }
}
