/*
 * Builds renderer and startup components by hand on small in-memory documents and a logger that
 * keeps the first information message. The first test checks that the last rendered document
 * reports a change only for a new path. The second checks that building the container with the
 * integration module logs the account, licence and login states it reads.
 */
using Autofac;
using EmptyLogSource = Chaos.Diagnostics.EmptyLogSource;
using ILogSource = Chaos.Diagnostics.ILogSource;
using Eltador.Cad.Documents;
using Eltador.Core.Logging;
using Eltador.Renderer;

namespace Eltador.Integration.Tests;

public class IntegrationTests
{
    /// <summary>
    /// Value equality of the record makes two documents with the same path equal.
    /// </summary>
    private sealed record Document(string Filepath) : ICadDocument
    {
        public string? Name => Path.GetFileName(Filepath);
        public bool IsClosed => false;
        public bool SupportsEmbeddedData => true;
        public bool IsAccessible => true;
    }

    /// <summary>
    /// Keeps a single active document; Activate sets it and raises ActiveDocumentChanged, the only
    /// event raised here.
    /// </summary>
    private sealed class Documents : ICadDocuments
    {
        public ICadDocument? ActiveDocument { get; private set; }
        public ICadDocument[] GetAllDocuments() => ActiveDocument is null ? [] : [ActiveDocument];
        public event EventHandler<ActiveDocumentChangedEventArgs>? ActiveDocumentChanged;
        public event EventHandler<DocumentOpenedEventArgs>? DocumentOpened;
        public event EventHandler<DocumentClosedEventArgs>? DocumentClosed;
        public event EventHandler<DocumentRenamedEventArgs>? DocumentRenamed;
        public event EventHandler<DocumentAccessChangedEventArgs>? DocumentAccessChanged;

        public void Activate(ICadDocument document)
        {
            ActiveDocument = document;
            ActiveDocumentChanged?.Invoke(this, new() { ActiveDocument = document });
        }
    }

    private sealed class Logger : ILogger
    {
        public TaskCompletionSource<string> Information { get; } = new();
        public void Log(LogLevel level, string message)
        {
            if (level == LogLevel.Information)
            {
                // TrySetResult keeps the first information message and ignores later ones, so the
                // test sees the first one logged.
                Information.TrySetResult(message);
            }
        }
    }

    [Fact]
    public void LastRenderedDocumentFollowsTheRenderersDocument()
    {
        var documents = new Documents();
        documents.Activate(new Document("/models/a.skp"));
        var viewport = new ViewportContextProvider(new RendererActiveDocumentObserver(documents));
        var lastRendered = new LastRenderedDocumentProvider(viewport);
        var changes = new List<string>();
        // Subscribing after a is active means the first activation is not reported.
        lastRendered.FilePathChanged += (_, e) => changes.Add(e.FilePath);

        documents.Activate(new Document("/models/b.skp"));
        viewport.AspectRatio = 1.5;
        // Neither the aspect ratio change nor a second document with the same path adds an entry,
        // so changes holds b once.
        documents.Activate(new Document("/models/b.skp"));

        Assert.Equal("/models/b.skp", lastRendered.FilePath);
        Assert.Equal(["/models/b.skp"], changes);
    }

    [Fact]
    public async Task StartupLogsTheAccountAndLicenceStatesItReads()
    {
        // No account agent's files under the user's data: the agent counts as not installed.
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateTempSubdirectory().FullName);
        var logger = new Logger();
        var builder = new ContainerBuilder();
        builder.RegisterModule<IntegrationModule>();
        builder.RegisterInstance(logger).As<ILogger>();
        builder.RegisterType<EmptyLogSource>().As<ILogSource>();
        builder.RegisterType<Chaos.FileSystem.NativeFileSystemProvider>().As<Chaos.FileSystem.IFileSystemProvider>();

        using var container = builder.Build();
        // Nothing is resolved after Build, so the message must come from work started while
        // building; WaitAsync throws TimeoutException after 10 seconds.
        var message = await logger.Information.Task.WaitAsync(TimeSpan.FromSeconds(10));

        Assert.Contains("CgAuth Status: Running / Running", message);
        // With no licence server settings, the log shows the label, a line break and null.
        Assert.Contains("LicenseServer Settings: " + Environment.NewLine + "null", message);
        Assert.Contains("Ula Status: NotInstalled", message);
    }
}
