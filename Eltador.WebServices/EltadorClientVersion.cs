namespace Eltador.WebServices;

/// <summary>
/// The version of the client program asking, written as its version string ("26.1.0").
/// </summary>
public class EltadorClientVersion : IComparable<EltadorClientVersion>
{
    public EltadorClientVersion(Version version)
    {
        Version = version;
    }

    public Version Version { get; }

    public static EltadorClientVersion Parse(string text) => new(System.Version.Parse(text));

    public int CompareTo(EltadorClientVersion? other) => Version.CompareTo(other?.Version);

    public override string ToString() => Version.ToString();
}
