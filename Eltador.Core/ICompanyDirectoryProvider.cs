namespace Eltador.IO;

public interface ICompanyDirectoryProvider
{
    /// <summary>The company's folder under the given base folder.</summary>
    string GetCompanyDirectory(string baseDirectory);
}
