namespace Eltador.License;

/// <summary>The licence does not allow the named feature.</summary>
public partial class EltadorLicenseInvalidException(string feature) : Exception($"{feature} is not licensed.")
{
    public string Feature { get; } = feature;
}
