namespace Chaos.CloudClient.Adapter.Dto;

/// <summary>What the app tells: an export is requested, the upload is being cancelled or was, it completed or failed.</summary>
public enum EventType
{
    Requested,
    Cancelling,
    Cancelled,
    Completed,
    Failed,
}

public enum SceneErrorSeverity
{
    Warning,
    Fatal,
}

/// <summary>An event of the app with its payload (as the app sent it).</summary>
public record EventResponse(EventType Type, string? Payload);

/// <summary>The name the uploaded scene gets.</summary>
public record SceneSettingsRequest(string SceneName);

/// <summary>How far the export is, in percent, with an optional message.</summary>
public record SceneProgressRequest(int Percent, string Message);

/// <summary>The folder holding the exported scene, ready to be uploaded.</summary>
public record SceneExportReadyRequest(string OutputDirectory);

/// <summary>An export error and whether the upload can go on.</summary>
public record SceneErrorRequest(string Message, SceneErrorSeverity Severity);
