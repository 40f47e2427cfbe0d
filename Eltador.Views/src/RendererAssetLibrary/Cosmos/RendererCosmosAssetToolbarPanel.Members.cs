using Autofac;
using Eltador.Cad;
using Eltador.ViewModels;

namespace Eltador.Views.RendererAssetLibrary.Cosmos
{
    // The members of RendererCosmosAssetToolbarPanel its code-behind uses and does not declare.
    public partial class RendererCosmosAssetToolbarPanel
    {
        private readonly EltadorScene _scene;
        private readonly ICadEnvironment _cadEnvironment;
        private readonly ILifetimeScope _applicationStateLifetime;
    }
}
