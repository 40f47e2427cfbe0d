namespace Chaos.FileSystem;

public interface IFileSystemProvider
{
    bool Exists(string path);

    string ReadAllText(string path);

    void WriteAllText(string path, string contents);
}
