using Chaos.Accounts.Utils;
using Chaos.Diagnostics;
using Chaos.FileSystem;

namespace Chaos.Accounts.Tests;

public sealed class UlaInfoProviderTests
{
    [Fact]
    public void WithoutAgentFilesTheDefaultPortIsUsed()
    {
        var provider = new UlaInfoProvider(new EmptyFileSystem(), new EmptyLogSource());

        Assert.Equal(30301, provider.Port);
        Assert.Null(provider.Settings);
    }

    private sealed class EmptyFileSystem : IFileSystemProvider
    {
        public bool Exists(string path) => false;

        public string ReadAllText(string path) => throw new FileNotFoundException(null, path);

        public void WriteAllText(string path, string contents) => throw new NotSupportedException();
    }
}
