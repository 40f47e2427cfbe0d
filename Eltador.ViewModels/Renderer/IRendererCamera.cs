using Eltador.ViewModels.Collaboration;

namespace Eltador.ViewModels.Renderer;

/// <summary>The renderer's camera as it stands now.</summary>
public interface IRendererCamera
{
    IssueCamera Current { get; }
}
