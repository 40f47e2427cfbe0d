using Eltador.WebStandalone.Dto;

namespace Eltador.ViewModels.Uploads;

/// <summary>A web export of the account: its project, when it was made and its link.</summary>
public sealed class WebStandaloneViewModel(PackageDetails details) : ObservableObject
{
    public Guid Id { get; } = details.Id;

    public string ProjectName { get; } = details.ProjectName;

    public DateTime CreateTime { get; } = details.CreateTime;

    public string ViewLink { get; } = details.ViewLink;

    public bool IsHostedInCollaboration { get; } = details.IsHostedInCollaboration;

    public override bool Equals(object? obj) => obj is WebStandaloneViewModel other && other.Id == Id;

    public override int GetHashCode() => Id.GetHashCode();
}
