namespace Eltador.License.Services;

/// <summary>An operation that needs a valid licence session was asked for while there is none.</summary>
public partial class InactiveLicenseException(string message = "The licence session is not active.") : Exception(message);
