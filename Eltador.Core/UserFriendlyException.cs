namespace Eltador;

/// <summary>
/// An error whose message is meant for the user; the failure behind it (a refused sign-in, a lost
/// connection) is its inner exception.
/// </summary>
public partial class UserFriendlyException(string message, Exception? innerException = null) : Exception(message, innerException);
