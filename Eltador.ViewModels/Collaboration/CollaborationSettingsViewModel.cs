/*
 * Lets the user choose where the active document's issues come from and writes that choice into
 * the document's collaboration data. The constructor reads the stored choice; it falls back to
 * Embedded when the stored choice is BIM-Track but there is no BIM-Track client, and it preselects
 * the stored project. IsValid follows the source, the sign-in and the selected project, and
 * ApplySettings throws unless it is true. ReadSettings is the static reader that the panel also
 * uses to choose its provider.
 */
using System.Text.Json;
using Eltador.Cad.Documents;
using Eltador.Cad.EmbeddedData;
using Eltador.ViewModels.BimTrack;

namespace Eltador.ViewModels.Collaboration;

/// <summary>
/// Where the active document's issues come from: kept in the document (Embedded) or on BIM-Track,
/// with its sign-in and project. The choice is kept with the document (scope "Settings" of its
/// collaboration data). BIM-Track is offered only when its client is there.
/// </summary>
public class CollaborationSettingsViewModel : ObservableObject
{
    public const string SettingsScope = "Settings";
    /// <summary>
    /// The same identifier is used for every write and read, so ReadSettings finds what
    /// ApplySettings wrote for that document.
    /// </summary>
    private static readonly Guid SettingsId = new("6c2f5a8e-5d1b-4b7e-9a51-2f0c3e7d9b14");

    private readonly ICadEmbeddedData _embeddedData;
    private readonly IBimTrackClient? _bimTrack;
    private CollaborationIssuesSource _issuesSource;

    public CollaborationSettingsViewModel(ICadDocuments documents, ICadEmbeddedData embeddedData, IBimTrackClient? bimTrack = null)
    {
        _embeddedData = embeddedData;
        _bimTrack = bimTrack;
        // Throws without an active document, and below for a closed one.
        Document = documents.ActiveDocument ?? throw new InvalidOperationException("No document is open.");
        if (Document.IsClosed)
        {
            throw new DocumentClosedException(Document);
        }

        var stored = ReadSettings(embeddedData, Document);
        // Example: stored BIM-Track with no client gives Embedded, while the stored ids are left
        // unused.
        _issuesSource = stored.Source == CollaborationIssuesSource.BimTrack && bimTrack == null ? CollaborationIssuesSource.Embedded : stored.Source;
        AvailableSources = bimTrack == null ? [CollaborationIssuesSource.Embedded] : [CollaborationIssuesSource.Embedded, CollaborationIssuesSource.BimTrack];
        if (bimTrack != null)
        {
            // The project list is made only when a client exists; it is given the starting source.
            ProjectSelect = new ProjectSelectViewModel(bimTrack, _issuesSource);
            if (stored is { HubId: { } hubId, ProjectId: { } projectId })
            {
                // Preselected only when both ids were stored.
                ProjectSelect.InitialProject = (hubId, projectId);
            }
            // Any change in the project list may change validity, so IsValid is raised for each
            // one.
            ProjectSelect.PropertyChanged += (_, _) => RaisePropertyChanged(nameof(IsValid));
        }
    }

    public ICadDocument Document { get; }

    public IReadOnlyList<CollaborationIssuesSource> AvailableSources { get; }

    public bool IsBimTrackAvailable => _bimTrack != null;

    /// <summary>The BIM-Track project list, null without BIM-Track.</summary>
    public ProjectSelectViewModel? ProjectSelect { get; }

    public CollaborationIssuesSource IssuesSource
    {
        get => _issuesSource;
        set
        {
            if (SetProperty(ref _issuesSource, value))
            {
                RaisePropertyChanged(nameof(IsValid));
            }
        }
    }

    public bool IsAuthenticated => _bimTrack?.IsAuthenticated ?? false;

    /// <summary>
    /// Embedded needs an open document that supports embedded data; BIM-Track needs a sign-in and a
    /// selected project. Any other source is never valid.
    /// </summary>
    public bool IsValid => IssuesSource switch
    {
        CollaborationIssuesSource.Embedded => !Document.IsClosed && Document.SupportsEmbeddedData,
        CollaborationIssuesSource.BimTrack => IsAuthenticated && ProjectSelect?.SelectedProject?.Project != null,
        _ => false,
    };

    /// <summary>
    /// Both properties are raised whether or not the sign-in succeeded.
    /// </summary>
    public async Task<bool> AuthenticateAsync(CancellationToken cancellationToken)
    {
        var bimTrack = _bimTrack ?? throw new InvalidOperationException("BIM-Track is not available.");
        var authenticated = await bimTrack.AuthenticateAsync(cancellationToken);
        RaisePropertyChanged(nameof(IsAuthenticated));
        RaisePropertyChanged(nameof(IsValid));
        return authenticated;
    }

    /// <summary>
    /// Without a client nothing is retracted, but the properties are still raised.
    /// </summary>
    public void RetractAuthentication()
    {
        _bimTrack?.RetractAuthentication();
        RaisePropertyChanged(nameof(IsAuthenticated));
        RaisePropertyChanged(nameof(IsValid));
    }

    /// <summary>Keeps the chosen source (and BIM-Track project) with the document.</summary>
    public void ApplySettings()
    {
        if (!IsValid)
        {
            throw new InvalidOperationException("The collaboration settings are not complete.");
        }
        // Only BIM-Track stores a project, so Embedded is written with null ids and names.
        var project = IssuesSource == CollaborationIssuesSource.BimTrack ? ProjectSelect?.SelectedProject : null;
        var settings = new StoredSettings(IssuesSource, project?.Hub.Id, project?.Project.Id, project?.Hub.Name, project?.Project.Name);
        // The settings go in as JSON under the fixed identifier and scope.
        var dataObject = new DataObject(new DataObjectIdentifier(SettingsId, SettingsScope), JsonSerializer.Serialize(settings));
        // The host writes on its own thread; waiting off the UI thread keeps the two from waiting on each other.
        Task.Run(() => _embeddedData.CollaborationIssues.ExecuteOperationsAsync(Document, [new SetEmbeddedDataOperation(dataObject)])).GetAwaiter().GetResult();
    }

    /// <summary>The settings kept with a document; Embedded when none are.</summary>
    public static StoredSettings ReadSettings(ICadEmbeddedData embeddedData, ICadDocument document)
    {
        // No stored object, or JSON that reads as null, gives Embedded with no project; JSON that
        // cannot be read throws.
        var data = embeddedData.CollaborationIssues.GetStoredData(document, new DataObjectIdentifier(SettingsId, SettingsScope));
        return data == null
            ? new StoredSettings(CollaborationIssuesSource.Embedded, null, null, null, null)
            : JsonSerializer.Deserialize<StoredSettings>(data.Data) ?? new StoredSettings(CollaborationIssuesSource.Embedded, null, null, null, null);
    }

    /// <summary>
    /// Serialised by property name, so renaming a property stops older stored settings from reading
    /// back into it.
    /// </summary>
    public record StoredSettings(CollaborationIssuesSource Source, long? HubId, long? ProjectId, string? HubName, string? ProjectName);
}
