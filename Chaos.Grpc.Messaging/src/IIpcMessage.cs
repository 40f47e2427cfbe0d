/*
 * Base of the messages that travel as the content of an IpcMessage. It is a class rather than an
 * interface so that IpcClient can apply ?. to a TResponse constrained by it.
 */
using Google.Protobuf;

namespace Chaos.Grpc.Messaging;

public abstract class IIpcMessage<T>
    where T : IIpcMessage<T>
{
}

public static class IpcMessageExtensions
{
    public static ByteString ToByteString<T>(this IIpcMessage<T> message)
        where T : IIpcMessage<T>
        => ((IMessage)message).ToByteString();

    public static T Deserialize<T>(this ByteString content)
        where T : IIpcMessage<T>
        => (T)Parsers<T>.Parser.ParseFrom(content);

    /// <summary>
    /// The generated static Parser property of T, looked up once per message type.
    /// </summary>
    private static class Parsers<T>
    {
        public static readonly MessageParser Parser =
            (MessageParser)typeof(T).GetProperty("Parser", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static)!.GetValue(null)!;
    }
}
