using System.Collections.ObjectModel;
using Eltador.ViewModels.BimTrack;
using Eltador.ViewModels.BimTrack.DTOs;

namespace Eltador.ViewModels.Collaboration;

/// <summary>A BIM-Track project in the project list, or its hub's header when <see cref="Project"/> is null.</summary>
public class ProjectViewModel(BimTrackHub hub, BimTrackProject? project)
{
    public BimTrackHub Hub { get; } = hub;

    public BimTrackProject Project { get; } = project!;
}

/// <summary>The BIM-Track projects of every hub of the signed-in user, one of which is chosen.</summary>
public class ProjectSelectViewModel(IBimTrackClient client, CollaborationIssuesSource currentIssuesSource) : ObservableObject
{
    private ProjectViewModel? _selectedProject;

    public ObservableCollection<ProjectViewModel> Projects { get; } = [];

    /// <summary>The source the document's issues come from now (the list tells when choosing a project changes it).</summary>
    public CollaborationIssuesSource CurrentIssuesSource { get; } = currentIssuesSource;

    public ProjectViewModel? SelectedProject
    {
        get => _selectedProject;
        // A hub's header is not a project to choose.
        set => SetProperty(ref _selectedProject, value is { Project: null } ? _selectedProject : value);
    }

    /// <summary>The project to choose first (the one stored with the document), by hub and project id.</summary>
    public (long HubId, long ProjectId)? InitialProject { get; set; }

    public async Task RefreshProjectsAsync(CancellationToken cancellationToken)
    {
        var projects = new List<ProjectViewModel>();
        foreach (var hub in await client.GetHubsAsync(cancellationToken))
        {
            foreach (var project in await client.GetProjectsAsync(hub, cancellationToken))
            {
                projects.Add(new ProjectViewModel(hub, project));
            }
        }
        cancellationToken.ThrowIfCancellationRequested();
        var selected = SelectedProject is { } current ? (current.Hub.Id, current.Project.Id) : InitialProject;
        Projects.Clear();
        foreach (var project in projects)
        {
            Projects.Add(project);
        }
        SelectedProject = projects.FirstOrDefault(p => (p.Hub.Id, p.Project.Id) == selected);
    }
}
