/*
 * The product's own log levels; Info and Information are one level. ILogSource maps them onto the
 * Microsoft levels it writes with.
 */
namespace Chaos.Diagnostics;

public enum LogLevel
{
    Trace,
    Debug,
    Info,
    Information = Info,
    Warning,
    Error,
    Critical
}
