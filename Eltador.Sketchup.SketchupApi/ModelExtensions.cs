/*
 * Undo steps around plug-in code: the host's operation is started, the code runs, and the
 * operation is committed, or aborted when the code throws. A transparent operation joins the
 * previous undo step.
 */
namespace Eltador.Sketchup.SketchupApi.Sketchup;

public static class ModelExtensions
{
    public static T RunOperation<T>(this IModel model, string name, Func<T> func) => Run(model, name, false, func);

    public static void RunOperation(this IModel model, string name, Action action) => Run(model, name, false, () => { action(); return 0; });

    public static T RunTransparentOperation<T>(this IModel model, Func<T> func) => Run(model, string.Empty, true, func);

    public static void RunTransparentOperation(this IModel model, Action action) => Run(model, string.Empty, true, () => { action(); return 0; });

    private static T Run<T>(IModel model, string name, bool transparent, Func<T> func)
    {
        model.StartOperation(name, transparent);
        try
        {
            var result = func();
            model.CommitOperation();
            return result;
        }
        catch
        {
            model.AbortOperation();
            throw;
        }
    }
}
