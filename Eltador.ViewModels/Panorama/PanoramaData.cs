namespace Eltador.ViewModels.Panorama;

/// <summary>One panorama of a project: its project, when it was made and whether it is stereo.</summary>
public class PanoramaData
{
    public string ProjectName { get; set; } = "";

    public DateTime TimeOfCreation { get; set; }

    public bool IsStereo { get; set; }
}
