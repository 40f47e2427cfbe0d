namespace Eltador.ViewModels.BimTrack.DTOs;

/// <summary>A BIM-Track hub (a company's account), the projects of which the user can see.</summary>
public record BimTrackHub(long Id, string Name, BimTrackImage? Image);

/// <summary>A BIM-Track project of a hub.</summary>
public record BimTrackProject(long Id, string Name, BimTrackImage? Image, BimTrackUser? Author, DateTime CreationDate);

/// <summary>A BIM-Track user.</summary>
public record BimTrackUser(string FirstName, string LastName, string Email);
