/*
 * Adapts one BIM-Track project, given by hub and project id, to the collaboration provider
 * interfaces through the client. A load fetches the project's metadata and the first page of up to
 * 100 issues. It keeps the metadata, so later reads and saves can turn value ids into value
 * objects and back. Until the first successful load the metadata lists are empty: new issues then
 * get no custom attributes, and no id resolves. Snapshot PNG bytes are cached by image id, filled
 * both on upload and on download. A 401 response signs the user out; any other HTTP failure marks
 * the source unavailable.
 */
using System.Collections.Concurrent;
using System.Net;
using System.Security.Authentication;
using Eltador.Cad.Documents;
using Eltador.ViewModels.BimTrack;
using Eltador.ViewModels.BimTrack.DTOs;
using GlmSharp;
using SkiaSharp;

namespace Eltador.ViewModels.Collaboration.BimTrack;

/// <summary>
/// The issues of the BIM-Track project the document's collaboration settings name, read and written
/// through the BIM-Track service; the screenshots are kept there as the project's snapshots. Every
/// load pulls the first page of issues and the project's lists again.
/// </summary>
public class BimTrackIssuesProvider(IBimTrackClient client, ICadDocument document, long hubId, long projectId)
    : IEmbeddedCollaborationIssuesProvider, IExternalCollaborationIssuesProvider, ICollaborationAuthenticator
{
    /// <summary>
    /// Keeps bytes rather than bitmaps, so each GetImageAsync call decodes a new bitmap for its
    /// caller.
    /// </summary>
    private readonly ConcurrentDictionary<Guid, byte[]> _snapshots = new();
    /// <summary>
    /// Nine empty lists until the first load replaces them.
    /// </summary>
    private BimTrackProjectMetadata _metadata = new([], [], [], [], [], [], [], [], []);

    public CollaborationIssuesSource Source => CollaborationIssuesSource.BimTrack;

    public ICadDocument Document { get; } = document;

    public (long HubId, long ProjectId) Project { get; } = (hubId, projectId);

    /// <summary>The project's lists the editor offers, as of the last load.</summary>
    public CollaborationSnapshotData SnapshotData { get; private set; } = new();

    public bool? SourceAvailability { get; set; }

    /// <summary>
    /// Starts true; only a successful load clears it.
    /// </summary>
    public bool ForceSyncPullOfIssues { get; set; } = true;

    /// <summary>
    /// The server's total count, which can exceed the single page a load returns.
    /// </summary>
    public int PotentialTotalIssues { get; private set; }

    public int PageSize => 100;

    public bool IsAuthenticated => client.IsAuthenticated;

    public Task<bool> AuthenticateAsync(CancellationToken cancellationToken) => client.AuthenticateAsync(cancellationToken);

    public void RetractAuthentication() => client.RetractAuthentication();

    public async Task<IReadOnlyList<ICollaborationIssue>> LoadIssuesAsync(CollaborationIssuesScope scope, CancellationToken cancellationToken)
    {
        // Fails before any request when the user is not signed in.
        if (!client.IsAuthenticated)
        {
            throw new AuthenticationException("Not signed in to BIM-Track.");
        }
        try
        {
            // Both requests finish before any state changes, so if either throws, the metadata and
            // snapshot data from the last load stay in place.
            var metadata = await client.GetProjectMetadataAsync(hubId, projectId, cancellationToken).ConfigureAwait(false);
            var page = await client.GetIssuesAsync(hubId, projectId, scope == CollaborationIssuesScope.All, PageSize, cancellationToken).ConfigureAwait(false);
            _metadata = metadata;
            SnapshotData = new CollaborationSnapshotData
            {
                IssueTypes = metadata.Types,
                Priorities = metadata.Priorities,
                Disciplines = metadata.Disciplines,
                Zones = metadata.Zones,
                Phases = metadata.Phases,
                AssignableUsers = metadata.Users,
                IssueGroups = metadata.Groups,
                Teams = metadata.Teams,
                AvailableUsersToNotify = metadata.Users,
            };
            PotentialTotalIssues = page.Total;
            SourceAvailability = true;
            ForceSyncPullOfIssues = false;
            // Read runs after _metadata is assigned, so ids resolve against the lists from this
            // same load.
            return page.Issues.Select(Read).ToArray();
        }
        catch (HttpRequestException ex) when (ex.StatusCode == HttpStatusCode.Unauthorized)
        {
            client.RetractAuthentication();
            throw new AuthenticationException(ex.Message, ex);
        }
        catch (HttpRequestException)
        {
            SourceAvailability = false;
            throw;
        }
    }

    public ICollaborationIssue CreateIssue()
    {
        var issue = new BimTrackIssue(Guid.NewGuid(), DateTime.UtcNow);
        // With no stored values, the issue gets one blank attribute for each custom attribute
        // defined in the project.
        AddCustomAttributes(issue, []);
        return issue;
    }

    public async Task SaveIssueAsync(ICollaborationIssue issue, CancellationToken cancellationToken)
    {
        // Only BIM-Track issues can be saved; the cast throws for any other type.
        var bimTrackIssue = (BimTrackIssue)issue;
        var viewport = issue.DefaultViewport;
        // The camera is flattened into nine numbers (position, direction, up) and the position
        // into three, the layout Read splits back. Picks that are not value objects are dropped by
        // IdOf and IdsOf.
        var data = new BimTrackIssueData((long)issue.Id, bimTrackIssue.StorageId, issue.Title, issue.Description, issue.State.Name,
            bimTrackIssue.IsArchived, bimTrackIssue.IsRestricted, issue.CreationDate, issue.LastModifiedDate, viewport.Image,
            viewport.Position is { } p ? ToArray(p) : null,
            viewport.CameraPosition is { } c ? [.. ToArray(c.Position), .. ToArray(c.Direction), .. ToArray(c.Up)] : null,
            IdOf(bimTrackIssue.Type), IdOf(bimTrackIssue.Priority), IdsOf(bimTrackIssue.Disciplines), IdOf(bimTrackIssue.Zone), IdOf(bimTrackIssue.Phase),
            IdOf(bimTrackIssue.AssignedTo), bimTrackIssue.DueDate, bimTrackIssue.Group, IdsOf(bimTrackIssue.Confidentiality), IdsOf(bimTrackIssue.UsersToNotify),
            bimTrackIssue.CustomAttributes.Select(ToAttributeValue).OfType<BimTrackAttributeValue>().ToArray());
        var stored = await client.SaveIssueAsync(hubId, projectId, data, cancellationToken).ConfigureAwait(false);
        // The server's issue number becomes the Id, and its modified date replaces the local one.
        bimTrackIssue.Id = (ulong)stored.Number;
        bimTrackIssue.LastModifiedDate = stored.LastModifiedDate;
    }

    public Task DeleteIssueAsync(ICollaborationIssue issue, CancellationToken cancellationToken) =>
        client.DeleteIssueAsync(hubId, projectId, (long)issue.Id, cancellationToken);

    public bool CanDeleteIssue(ICollaborationIssue issue) => issue is IBimTrackIssue && client.IsAuthenticated;

    public bool CanArchiveIssue(IArchivableCollaborationIssue issue) => !issue.IsArchived && client.IsAuthenticated;

    public bool CanRestoreIssue(IArchivableCollaborationIssue issue) => issue.IsArchived && client.IsAuthenticated;

    /// <summary>Drops the issue's screenshot fetched for its editing.</summary>
    public void ClearIssueResources(ICollaborationIssue issue) => _snapshots.TryRemove(issue.DefaultViewport.Image, out _);

    public async Task<Guid> StoreImageAsync(SKBitmap image)
    {
        byte[] png;
        // Encodes once; the same bytes go to the upload and into the cache.
        using (var data = image.Encode(SKEncodedImageFormat.Png, 100))
        {
            png = data.ToArray();
        }
        var id = await client.UploadSnapshotAsync(hubId, projectId, png, CancellationToken.None).ConfigureAwait(false);
        // Cached under the id the server returns, so showing the image right away needs no
        // download.
        _snapshots[id] = png;
        return id;
    }

    public async Task<SKBitmap?> GetImageAsync(Guid image, CancellationToken cancellationToken)
    {
        if (!_snapshots.TryGetValue(image, out var png))
        {
            // On a cache miss the download is stored for later calls; the bytes decode to null
            // when they are not an image.
            png = _snapshots[image] = await client.GetSnapshotAsync(hubId, projectId, image, cancellationToken).ConfigureAwait(false);
        }
        return SKBitmap.Decode(png);
    }

    private BimTrackIssue Read(BimTrackIssueData data)
    {
        // An id missing from the current metadata, or a null id, resolves to null.
        var issue = new BimTrackIssue(data.Guid, data.CreationDate)
        {
            Id = (ulong)data.Number,
            Title = data.Title,
            Description = data.Description,
            State = CollaborationIssueState.FromName(data.State),
            IsArchived = data.IsArchived,
            IsRestricted = data.IsRestricted,
            Type = Find(_metadata.Types, data.TypeId),
            Priority = Find(_metadata.Priorities, data.PriorityId),
            Zone = Find(_metadata.Zones, data.ZoneId),
            Phase = Find(_metadata.Phases, data.PhaseId),
            AssignedTo = Find(_metadata.Users, data.AssignedToId),
            DueDate = data.DueDate,
            Group = data.Group,
            LastModifiedDate = data.LastModifiedDate,
        };
        AddAll(issue.Disciplines, _metadata.Disciplines, data.DisciplineIds);
        AddAll(issue.Confidentiality, _metadata.Teams, data.TeamIds);
        AddAll(issue.UsersToNotify, _metadata.Users, data.UsersToNotifyIds);
        AddCustomAttributes(issue, data.CustomAttributes ?? []);
        issue.DefaultViewport.Image = data.Snapshot;
        // Only a three-value position and a nine-value camera are taken; any other length leaves
        // them null. A camera of [0,0,10, 0,0,-1, 0,1,0] gives position (0,0,10), direction
        // (0,0,-1) and up (0,1,0).
        issue.DefaultViewport.Position = data.Position is { Length: 3 } p ? ToVector(p, 0) : null;
        issue.DefaultViewport.CameraPosition = data.Camera is { Length: 9 } c ? new IssueCamera(ToVector(c, 0), ToVector(c, 3), ToVector(c, 6)) : null;
        return issue;
    }

    private void AddCustomAttributes(BimTrackIssue issue, BimTrackAttributeValue[] values)
    {
        // Attributes follow the project's definition order. A definition with set values becomes a
        // predefined attribute whose choice is matched by name to the stored text (no match gives
        // null); any other definition becomes a text attribute.
        foreach (var definition in _metadata.CustomAttributes)
        {
            var value = values.FirstOrDefault(v => v.Id == definition.Id)?.Value;
            issue.CustomAttributes.Add(definition.Values is { } choices
                ? new BimTrackCustomPredefinedAttribute(definition.Name, choices) { SelectedValue = choices.FirstOrDefault(v => v.Name == value) }
                : new BimTrackCustomTextAttribute(definition.Name) { TextValue = value });
        }
    }

    /// <summary>
    /// Maps an attribute back to its definition by name. A chosen value is written as its name and
    /// empty text as null; an attribute without a matching definition gives null, and the caller's
    /// OfType drops it.
    /// </summary>
    private BimTrackAttributeValue? ToAttributeValue(object attribute)
    {
        var name = attribute switch { BimTrackCustomPredefinedAttribute p => p.Name, BimTrackCustomTextAttribute t => t.Name, _ => null };
        var value = BimTrackIssue.ValueOf(attribute);
        return _metadata.CustomAttributes.FirstOrDefault(d => d.Name == name) is { } definition
            ? new BimTrackAttributeValue(definition.Id, (value as BimTrackValue)?.Name ?? value as string)
            : null;
    }

    private static BimTrackValue? Find(BimTrackValue[] values, long? id) => values.FirstOrDefault(v => v.Id == id);

    private static void AddAll(ICollection<object> target, BimTrackValue[] values, long[]? ids)
    {
        // Keeps the metadata order rather than the order of the ids; unknown ids are skipped, and
        // null ids add nothing.
        foreach (var value in values.Where(v => ids?.Contains(v.Id) == true))
        {
            target.Add(value);
        }
    }

    private static long? IdOf(object? value) => (value as BimTrackValue)?.Id;

    private static long[] IdsOf(IEnumerable<object> values) => values.OfType<BimTrackValue>().Select(v => v.Id).ToArray();

    private static double[] ToArray(dvec3 v) => [v.x, v.y, v.z];

    /// <summary>
    /// Reads three values starting at the given index; Read checks the array lengths before calling
    /// it.
    /// </summary>
    private static dvec3 ToVector(double[] v, int start) => new(v[start], v[start + 1], v[start + 2]);
}
