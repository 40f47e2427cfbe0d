/*
 * Stores a document's issues and screenshots as embedded data objects through the CAD host.
 * Loading reads every issue object, turns each back into a new issue instance, filters out
 * archived ones unless all are wanted, and sorts by Id. Saving gives an issue with id 0 the next
 * free id and writes it under its storage id, so later saves overwrite the same object. Cameras
 * are flattened to nine numbers on save and read back only when exactly nine are there.
 */
using System.Text.Json;
using Eltador.Cad.Documents;
using Eltador.Cad.EmbeddedData;
using GlmSharp;
using SkiaSharp;

namespace Eltador.ViewModels.Collaboration;

/// <summary>
/// The issues of a document kept in its embedded data: one JSON object an issue (scope "Issue") and
/// one base64 PNG a screenshot (scope "IssueImage"), written through the CAD host.
/// </summary>
public class EmbeddedCollaborationIssuesProvider(ICadEmbeddedData embeddedData, ICadDocument document) : IEmbeddedCollaborationIssuesProvider
{
    /// <summary>
    /// Scope of the issue objects; loading and id assignment only look at objects in this scope.
    /// </summary>
    public const string IssueScope = "Issue";
    /// <summary>
    /// Scope of the screenshots, each keyed by the id that StoreImageAsync returns.
    /// </summary>
    public const string ImageScope = "IssueImage";

    private ICadEmbeddedDataObjects Store => embeddedData.CollaborationIssues;

    public CollaborationIssuesSource Source => CollaborationIssuesSource.Embedded;

    public ICadDocument Document { get; } = document;

    /// <summary>
    /// Runs synchronously and returns a completed task. Each call makes new issue objects, so they
    /// never equal earlier ones by reference.
    /// </summary>
    public Task<IReadOnlyList<ICollaborationIssue>> LoadIssuesAsync(CollaborationIssuesScope scope, CancellationToken cancellationToken)
    {
        IReadOnlyList<ICollaborationIssue> issues = Store.GetAllStoredData(Document)
            .Where(d => d.Identifier.Scope == IssueScope)
            .Select(Read)
            .Where(i => scope == CollaborationIssuesScope.All || !i.IsArchived)
            .OrderBy(i => i.Id)
            .ToArray();
        return Task.FromResult(issues);
    }

    /// <summary>
    /// A new issue has id 0, a fresh storage id and the current UTC time as both its creation and
    /// modification date.
    /// </summary>
    public ICollaborationIssue CreateIssue() => new EmbeddedCollaborationIssue(Guid.NewGuid(), DateTime.UtcNow);

    public async Task SaveIssueAsync(ICollaborationIssue issue, CancellationToken cancellationToken)
    {
        var embeddedIssue = (EmbeddedCollaborationIssue)issue;
        // Example: stored ids 3 and 7 give 8; no stored issues give 1. Every stored issue is read
        // each time.
        if (embeddedIssue.Id == 0)
        {
            var ids = Store.GetAllStoredData(Document).Where(d => d.Identifier.Scope == IssueScope).Select(d => Read(d).Id);
            embeddedIssue.Id = ids.DefaultIfEmpty(0UL).Max() + 1;
        }
        // Set before serialising, so the stored date matches this save.
        embeddedIssue.LastModifiedDate = DateTime.UtcNow;
        // The state is stored by its name. The camera becomes nine numbers, in the order position,
        // direction, up, which is the layout Read expects.
        var data = new StoredIssue(embeddedIssue.Id, embeddedIssue.Title, embeddedIssue.Description, embeddedIssue.State.Name, embeddedIssue.IsArchived,
            embeddedIssue.CreationDate, embeddedIssue.LastModifiedDate, embeddedIssue.DefaultViewport.Image,
            ToArray(embeddedIssue.DefaultViewport.Position), embeddedIssue.DefaultViewport.CameraPosition is { } camera
                ? [.. ToArray(camera.Position)!, .. ToArray(camera.Direction)!, .. ToArray(camera.Up)!]
                : null);
        // Keyed by the storage id, so saving the same issue again replaces its object.
        var dataObject = new DataObject(new DataObjectIdentifier(embeddedIssue.StorageId, IssueScope), JsonSerializer.Serialize(data));
        await Store.ExecuteOperationsAsync(Document, [new SetEmbeddedDataOperation(dataObject)]).ConfigureAwait(false);
    }

    public async Task DeleteIssueAsync(ICollaborationIssue issue, CancellationToken cancellationToken)
    {
        var embeddedIssue = (IEmbeddedCollaborationIssue)issue;
        var operations = new List<CadEmbeddedDataOperation> { new DeleteEmbeddedDataOperation(new DataObjectIdentifier(embeddedIssue.StorageId, IssueScope)) };
        // An issue's screenshot is deleted with it in the same call, unless its image id is empty.
        if (issue.DefaultViewport.Image != Guid.Empty)
        {
            operations.Add(new DeleteEmbeddedDataOperation(new DataObjectIdentifier(issue.DefaultViewport.Image, ImageScope)));
        }
        await Store.ExecuteOperationsAsync(Document, operations.ToArray()).ConfigureAwait(false);
    }

    /// <summary>
    /// Only issues kept in embedded data, and only while the document is open.
    /// </summary>
    public bool CanDeleteIssue(ICollaborationIssue issue) => issue is IEmbeddedCollaborationIssue && !Document.IsClosed;

    public bool CanArchiveIssue(IArchivableCollaborationIssue issue) => !issue.IsArchived && !Document.IsClosed;

    public bool CanRestoreIssue(IArchivableCollaborationIssue issue) => issue.IsArchived && !Document.IsClosed;

    public void ClearIssueResources(ICollaborationIssue issue)
    {
    }

    /// <summary>
    /// Encoded as PNG, turned into base64 text and stored under a new id on every call.
    /// </summary>
    public async Task<Guid> StoreImageAsync(SKBitmap image)
    {
        using var data = image.Encode(SKEncodedImageFormat.Png, 100);
        var id = Guid.NewGuid();
        var dataObject = new DataObject(new DataObjectIdentifier(id, ImageScope), Convert.ToBase64String(data.ToArray()));
        await Store.ExecuteOperationsAsync(Document, [new SetEmbeddedDataOperation(dataObject)]).ConfigureAwait(false);
        return id;
    }

    /// <summary>
    /// A missing object gives null, and so does a decode that fails.
    /// </summary>
    public Task<SKBitmap?> GetImageAsync(Guid image, CancellationToken cancellationToken)
    {
        var data = Store.GetStoredData(Document, new DataObjectIdentifier(image, ImageScope));
        return Task.FromResult(data == null ? null : SKBitmap.Decode(Convert.FromBase64String(data.Data)));
    }

    private static EmbeddedCollaborationIssue Read(DataObject dataObject)
    {
        var data = JsonSerializer.Deserialize<StoredIssue>(dataObject.Data)!;
        // The issue's storage id is the object's id, which keeps later saves on the same object.
        var issue = new EmbeddedCollaborationIssue(dataObject.Identifier.Id, data.CreationDate)
        {
            IsModelFromCache = true,
            Id = data.Id,
            Title = data.Title,
            Description = data.Description,
            State = CollaborationIssueState.FromName(data.State),
            IsArchived = data.IsArchived,
        };
        issue.DefaultViewport.Image = data.Image;
        // A missing or too short position array leaves the position null.
        issue.DefaultViewport.Position = ToVector(data.Position, 0);
        // Any length other than nine leaves the camera unset.
        if (data.Camera is { Length: 9 } camera)
        {
            issue.DefaultViewport.CameraPosition = new IssueCamera(ToVector(camera, 0)!.Value, ToVector(camera, 3)!.Value, ToVector(camera, 6)!.Value);
        }
        // Set after the constructor, which started it at the creation date.
        issue.LastModifiedDate = data.LastModifiedDate;
        return issue;
    }

    private static double[]? ToArray(dvec3? vector) => vector is { } v ? [v.x, v.y, v.z] : null;

    /// <summary>
    /// Example: start 3 needs at least six values and reads those at 3, 4 and 5; fewer give null.
    /// </summary>
    private static dvec3? ToVector(double[]? values, int start) =>
        values is { } v && v.Length >= start + 3 ? new dvec3(v[start], v[start + 1], v[start + 2]) : null;

    /// <summary>
    /// The JSON shape of each issue object; renaming a property stops stored issues from reading
    /// back into it.
    /// </summary>
    private record StoredIssue(ulong Id, string Title, string Description, string State, bool IsArchived, DateTime CreationDate,
        DateTime LastModifiedDate, Guid Image, double[]? Position, double[]? Camera);
}
