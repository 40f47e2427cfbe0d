using Avalonia.Controls;
using Eltador.Cad;
using Eltador.Localization;
using Eltador.ViewModels;
using System.Collections.Generic;

namespace Eltador.Views.GeneralSettings {
    public sealed class AdditionalSettingsProvider {
        private readonly ICadEnvironment _environment;
        private readonly IProjectSettings _projectSettings;

        private static readonly bool _isDebugMode =
#if DEBUG
            true;
#else
        false;
#endif

        public AdditionalSettingsProvider(ICadEnvironment environment, IProjectSettings projectSettings) {
            _environment = environment;
            _projectSettings = projectSettings;
        }

        public ICollection<TabItem> CreateTabItems(TabControl parent) {
            var res = new List<TabItem>();

            if (_environment.HostCad == HostCad.Revit) {
                res.Add(CreateRevitTabItem());
            }

            if (_isDebugMode || _projectSettings.IsDeveloper) {
                res.Add(CreateDeveloperTabItem());
            }

            return res;
        }

        private static TabItem CreateRevitTabItem() {
            return CreateTabItem(Eltador.Localization.Revit.Revit_Settings_Title, new RevitSettingsTab());
        }

        private static TabItem CreateDeveloperTabItem() {
            return CreateTabItem(Miscellaneous.Debug_Settings_Category, new DeveloperSettings());
        }

        private static TabItem CreateTabItem(object header, object content) {
            return new TabItem() {
                Header = header,
                Content = new ScrollViewer() {
                    Content = content
                }
            };
        }
    }
}
