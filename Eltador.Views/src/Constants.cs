/*
 * Holds shared message strings telling callers not to call designer-only methods or construct
 * Autofac-resolved types directly.
 */
namespace Eltador.Views
{
    public static class Constants
    {
        public const string AvaloniaDesignerMethod = "This method is required by the Avalonia designer and must not be called directly.";

        public const string ResolveWithAutofac = "Do not construct this object directly. Resolve it from an AutoFac container instead.";
    }
}
