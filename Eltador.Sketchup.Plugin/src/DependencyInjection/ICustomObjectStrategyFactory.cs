/*
 * Creates the custom-object strategy that matches a given custom-object data instance.
 */
using Eltador.Cad.CustomObjects;
using Eltador.Sketchup.Plugin.CustomObjects.Tools;

namespace Eltador.Sketchup.Plugin.DependencyInjection
{
    public interface ICustomObjectStrategyFactory
    {
        ICustomObjectStrategy CreateStrategy(CustomObject data);
    }
}
