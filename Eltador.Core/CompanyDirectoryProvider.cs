/*
 * Appends the product's folder name to whatever base directory the caller passes.
 */
namespace Eltador.IO;

public class CompanyDirectoryProvider : ICompanyDirectoryProvider
{
    public string GetCompanyDirectory(string baseDirectory) => Path.Combine(baseDirectory, "Eltador");
}
