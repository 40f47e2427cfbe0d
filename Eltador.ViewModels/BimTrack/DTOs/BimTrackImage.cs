namespace Eltador.ViewModels.BimTrack.DTOs;

/// <summary>A picture the BIM-Track service keeps (a project's or a user's): its full size and thumbnail addresses.</summary>
public record BimTrackImage(Uri? Url, Uri? ThumbnailUrl);
