/*
 * Holds the shared state of CollaborationPanel that its other parts read and write: binding path
 * names, the Avalonia property fields, injected services, timers, and state for sorting,
 * filtering, editing, saving and import or export. The property fields are assigned by the static
 * constructor in the import part, and the element fields are filled when InitializeComponent runs
 * from the constructor. Until both have run, these fields hold null.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Threading;
using Eltador.AvaloniaTheme;
using Eltador.Collections;
using Eltador.Core;
using Eltador.Renderer;
using Eltador.ViewModels.Collaboration;
using Eltador.ViewModels.Collaboration.Bcf;

namespace Eltador.Views.Collaboration
{
    // The fields, properties and named elements of CollaborationPanel its parts use and do not declare
    // (its InitializeComponent, in CollaborationPanel.Import.cs, sets the named elements).
    public partial class CollaborationPanel
    {
        /// <summary>
        /// These names come from nameof, so renaming Id, Title or State on CollaborationIssue
        /// changes the strings. CreateIssueTitleHeader uses the Id and Title names as binding
        /// paths, which resolve against the DataContext at runtime.
        /// </summary>
        public const string IssueIdPropertyName = nameof(CollaborationIssue.Id);
        public const string IssueTitlePropertyName = nameof(CollaborationIssue.Title);
        public const string IssueStatePropertyName = nameof(CollaborationIssue.State);

        /// <summary>
        /// The static constructor registers each of these with a getter only, so bindings can read
        /// them but not set them.
        /// </summary>
        public static readonly DirectProperty<CollaborationPanel, SortedObservableCollectionView<ICollaborationIssue>?> IssuesProperty;
        public static readonly DirectProperty<CollaborationPanel, string> RefreshButtonHelpTextProperty;
        public static readonly DirectProperty<CollaborationPanel, CollaborationIssueViewModel?> EditingIssueProperty;
        public static readonly DirectProperty<CollaborationPanel, ModalOperation?> ModalOperationProperty;
        /// <summary>Set on an issue list container once it has the panel's click and key handlers.</summary>
        public static readonly AttachedProperty<bool> SubscribedProperty;

        private readonly IRendererIssuesManager _rendererIssuesManager;
        private readonly Func<CollaborationSettingsViewModel> _settingsViewModelFactory;
        private readonly ICollaborationIssueCameraAdapter _collaborationIssueCameraAdapter;
        private readonly IRendererActiveDocumentObserver _rendererActiveDocumentObserver;
        private readonly IBcfImporterExporter _bcfImporterExporter;
        private readonly CollaborationPanelViewModel _viewModel;
        private readonly IShutdownManager _shutdownManager;
        /// <summary>
        /// The logger is resolved from AvaloniaContext.Current while each instance is being
        /// created, so that context must already resolve ILogger before any panel is constructed.
        /// </summary>
        private readonly ILogger _logger = AvaloniaContext.Current.Resolve<ILogger>();
        private readonly IssueComparer _issueComparer;
        private readonly Dictionary<IViewport, WeakSubscriptionLifetime> _defaultViewportLifetimes;
        private readonly WeakSubscriptionLifetime _subscriptionLifetime;
        private readonly DispatcherTimer _updateIssueAgeTimer;
        private readonly DispatcherTimer _annotationTooltipTimer;
        private readonly DispatcherTimer _externalSyncTimer;
        private readonly Stopwatch _externalSyncStopwatch;
        private readonly TimeSpan _externalSyncInterval;
        private WeakSubscriptionLifetime? _editingIssuePropertyChangedLifetime;
        private ListSortDescription _currentSorting;
        private SortedObservableCollectionView<ICollaborationIssue>? _issues;
        private FilteredObservableCollectionView<ICollaborationIssue>? _filteredIssues;
        private CollaborationIssueViewModel? _editingIssue;
        private ModalOperation? _modalOperation;
        private string _refreshButtonHelpText;
        private CancellationTokenSource? _positionSelectCancel;
        private Task<ICollaborationIssue>? _pendingCreateNewIssueTask;
        private bool _saveIsPending;
        private bool _importExportIsPending;
        private CollaborationSettingsWindow? _collaborationSettingsWindow;

        /// <summary>
        /// Each field starts as null! and is assigned only by InitializeComponent. If the name
        /// scope or the named element is not found, Find gives null and the field keeps a null
        /// value despite its non-nullable type.
        /// </summary>
        internal UserControl CollaborationPanelHost = null!;
        internal ToolTip AnnotationTooltip = null!;
        internal Button IdSortButton = null!;
        internal Button TitleSortButton = null!;
        internal Button StateSortButton = null!;
        internal ToggleSwitch ShowAllIssues = null!;
        internal SearchBox IssuesSearch = null!;
        internal ListBox IssuesList = null!;
        internal ContentControl SingleIssue = null!;
        internal ModalOperationPresenter OperationOverlay = null!;

        /// <summary>
        /// Forwards to ShowDocumentClosedErrorAsync, which puts the document name into the
        /// localized message, uses the untitled name when it is null, and shows the message under
        /// the settings title.
        /// </summary>
        private Task ShowDocumentClosedMessageBoxAsync(string? documentName) => ShowDocumentClosedErrorAsync(documentName);
    }
}
