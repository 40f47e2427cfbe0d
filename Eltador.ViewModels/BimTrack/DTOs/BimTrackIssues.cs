namespace Eltador.ViewModels.BimTrack.DTOs;

/// <summary>An entry of one of a project's lists (issue types, priorities, disciplines, zones, phases, users, teams).</summary>
public record BimTrackValue(long Id, string Name, int Order);

/// <summary>A project's own issue attribute: a choice among <see cref="Values"/>, or free text when it has none.</summary>
public record BimTrackAttribute(long Id, string Name, BimTrackValue[]? Values);

/// <summary>What a project's issues choose from.</summary>
public record BimTrackProjectMetadata(BimTrackValue[] Types, BimTrackValue[] Priorities, BimTrackValue[] Disciplines, BimTrackValue[] Zones,
    BimTrackValue[] Phases, BimTrackValue[] Users, string[] Groups, BimTrackValue[] Teams, BimTrackAttribute[] CustomAttributes);

/// <summary>The value of an issue's attribute (a choice by its name, or the text).</summary>
public record BimTrackAttributeValue(long Id, string? Value);

/// <summary>
/// An issue as the service keeps it; <see cref="Number"/> is 0 until the service stores it. The list
/// fields hold the ids of the project's entries.
/// </summary>
public record BimTrackIssueData(long Number, Guid Guid, string Title, string Description, string State, bool IsArchived, bool IsRestricted,
    DateTime CreationDate, DateTime LastModifiedDate, Guid Snapshot, double[]? Position, double[]? Camera, long? TypeId, long? PriorityId,
    long[] DisciplineIds, long? ZoneId, long? PhaseId, long? AssignedToId, DateTimeOffset? DueDate, string? Group, long[] TeamIds,
    long[] UsersToNotifyIds, BimTrackAttributeValue[] CustomAttributes);

/// <summary>The first page of a project's issues, and how many there are.</summary>
public record BimTrackIssuePage(int Total, BimTrackIssueData[] Issues);
