/*
 * Hands out log sources named after a component.
 */
namespace Chaos.Diagnostics;

public interface ILogSourceProvider
{
    ILogSource Create(string name);

    ILogSource Create<T>() => Create(typeof(T).FullName ?? typeof(T).Name);
}
