/*
 * An ILogger that writes one line a message to a text writer (standard error unless given one),
 * leaving out the levels below the minimum.
 */
namespace Eltador.Core.Logging;

public class TextWriterLogger(TextWriter? writer = null, LogLevel minimumLevel = LogLevel.Information) : ILogger
{
    private readonly TextWriter _writer = writer ?? Console.Error;

    public void Log(LogLevel level, string message)
    {
        if (level < minimumLevel)
        {
            return;
        }
        lock (_writer)
        {
            _writer.WriteLine($"{DateTime.Now:HH:mm:ss.fff} [{level}] {message}");
        }
    }
}
