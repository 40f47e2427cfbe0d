namespace Eltador.Events;

/// <summary>
/// Arguments of a request event raised with InvokeAsync; the request's handlers run before the
/// raising task completes.
/// </summary>
public class AsyncEventArgs : EventArgs
{
}
