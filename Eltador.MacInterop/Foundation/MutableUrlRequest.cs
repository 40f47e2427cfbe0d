using Eltador.MacInterop.ObjectiveC;

namespace Eltador.MacInterop.Foundation;

/// <summary>A URL request whose header fields can be added to (NSMutableURLRequest).</summary>
public sealed class MutableUrlRequest : ObjectiveC.Object
{
    public MutableUrlRequest(Uri url)
        : base(Send(Send(Class("NSMutableURLRequest"), "alloc"), "initWithURL:", Send(Class("NSURL"), "URLWithString:", String(url.AbsoluteUri))), true)
    {
    }

    /// <summary>Adds a value to a header field ([NSMutableURLRequest addValue:forHTTPHeaderField:]).</summary>
    public void AddValue(string name, string value) =>
        objc_msgSend(Handle, Selector("addValue:forHTTPHeaderField:"), String(value), String(name));
}
