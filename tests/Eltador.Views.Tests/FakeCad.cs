using System.Reflection;
using Eltador.Cad;
using Eltador.Cad.RenderingSync;
using Eltador.Events;

namespace Eltador.Views.Tests;

/// <summary>
/// The CAD host as the plug-in hands it to the views: each interface keeps the handlers of its events
/// (so a test raises a request as the plug-in does) and answers its properties from a table (a method's
/// answer may be a function of its arguments).
/// </summary>
public class FakeCad : DispatchProxy
{
    private readonly Dictionary<string, Delegate?> _events = [];
    private Dictionary<string, object?> _properties = [];

    public static T Create<T>(Dictionary<string, object?>? properties = null) where T : class
    {
        var proxy = DispatchProxy.Create<T, FakeCad>();
        ((FakeCad)(object)proxy)._properties = properties ?? [];
        return proxy;
    }

    public static ICad Cad(ICadEnvironment environment, Cad.Documents.ICadDocuments documents) => Create<ICad>(new()
    {
        ["Environment"] = environment,
        ["Documents"] = documents,
        ["AboutDialog"] = Create<ICadAboutDialog>(),
        ["FeedbackDialog"] = Create<ICadFeedbackDialog>(),
        ["RenderingSync"] = Create<ICadRenderingSync>(new() { ["ExportAndStartLiveSyncAsync"] = Task.FromResult(Create<ICadRenderingSession>()) }),
        ["License"] = Create<ICadLicense>(),
        ["Settings"] = Create<ICadSettings>(),
        ["Assets"] = Create<Eltador.Cad.Assets.ICadAssets>(),
        ["UploadManagement"] = Create<ICadUploadManagement>(),
        ["Materials"] = Create<Eltador.Cad.Materials.ICadMaterials>(),
    });

    /// <summary>Raises an event of the given interface object, as the plug-in does.</summary>
    public static void Raise(object target, string eventName) =>
        ((FakeCad)target)._events.GetValueOrDefault(eventName)?.DynamicInvoke(target, new AsyncEventArgs());

    protected override object? Invoke(MethodInfo? method, object?[]? args)
    {
        var name = method!.Name;
        if (name.StartsWith("add_"))
        {
            _events[name[4..]] = Delegate.Combine(_events.GetValueOrDefault(name[4..]), (Delegate)args![0]!);
            return null;
        }
        if (name.StartsWith("remove_"))
        {
            _events[name[7..]] = Delegate.Remove(_events.GetValueOrDefault(name[7..]), (Delegate)args![0]!);
            return null;
        }
        if (_properties.TryGetValue(name.StartsWith("get_") ? name[4..] : name, out var value))
        {
            return value is Func<object?[]?, object?> answer ? answer(args) : value;
        }
        throw new NotSupportedException(name);
    }
}
