/*
 * Declares the shared state of UploadManagement's partial parts: the services for languages, the
 * renderer's active document, CAD documents, uploads migration and standalone export, plus a
 * logger, a dispatcher, the view model, a filtered view over the project view models, a template
 * for the migration modal and the property-changed event. Every field is readonly, so each is
 * assigned once during construction and never replaced afterwards.
 */
using System.ComponentModel;
using Avalonia.Markup.Xaml.Templates;
using Eltador.Cad.Documents;
using Eltador.Collections;
using Eltador.EltadorSettings.Localization;
using Eltador.Progress;
using Eltador.Renderer;
using Eltador.ViewModels.Standalone;
using Eltador.ViewModels.Uploads;
using Eltador.ViewModels.UploadsMigration;
using Eltador.Views.UploadsMigration;

namespace Eltador.Views.Settings.Account
{
    public partial class UploadManagement
    {
        private readonly ILanguagesProvider                                             _languagesProvider;
        private readonly IRendererActiveDocumentObserver                                _rendererActiveDocumentObserver;
        private readonly ICadDocuments                                                  _documents;
        private readonly UploadsMigrationState                                          _migrationState;
        private readonly IUploadsMigrationDataProvider                                  _uploadsMigrationDataProvider;
        private readonly UploadsMigrationController                                     _uploadsMigrationController;
        private readonly IUploadMigrationDialogs                                        _uploadMigrationDialogs;
        /// <summary>
        /// Holds a delegate, not an IProgressInfo, so a progress object is obtained only when the
        /// delegate is called.
        /// </summary>
        private readonly Func<IProgressInfo>                                            _progressInfoFactory;
        private readonly StandaloneExportState                                          _standaloneExportState;
        private readonly ILogger                                                        _logger;
        private readonly IDispatcher                                                    _dispatcher;
        private readonly UploadManagementViewModel                                      _viewModel;
        /// <summary>
        /// Shows a filtered subset of the UploadManagementProjectViewModel items.
        /// </summary>
        private readonly FilteredObservableCollectionView<UploadManagementProjectViewModel> _filteredProjects;
        private readonly DataTemplate                                                   _migrationModalOperationTemplate;

        /// <summary>
        /// Declared nullable because it stays null while nothing is subscribed, so raising it needs
        /// a null check.
        /// </summary>
        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>The tool tip of the toolbar's "migrate all uploads" button.</summary>
        public string MigrateAllUploadsHelpText { get; }
    }
}
