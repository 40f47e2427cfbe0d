namespace Eltador.ViewModels;

public partial interface IProjectSettings
{
    /// <summary>The address of the Veras web app the Veras window loads.</summary>
    string VerasEndpoint { get; }
}
