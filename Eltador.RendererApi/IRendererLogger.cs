namespace Eltador.RendererApi;

/// <summary>The levels of the messages the renderer logs.</summary>
public enum RendererLogLevel
{
    Verbose,
    Info,
    Warning,
    Error,
}

/// <summary>Takes the renderer's log messages and the scopes it opens around its longer work.</summary>
public interface IRendererLogger
{
    /// <summary>Logs <paramref name="textBegin"/> now and <paramref name="textEnd"/> when the scope is disposed.</summary>
    IDisposable BeginScope(string textBegin, string textEnd);

    void Log(RendererLogLevel level, string text);
}
