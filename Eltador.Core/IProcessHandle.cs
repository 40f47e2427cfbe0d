namespace Eltador.Execution;

/// <summary>A program started by <see cref="IProcessProvider"/>, as the caller watches it.</summary>
public partial interface IProcessHandle
{
    bool EnableRaisingEvents { get; set; }

    IntPtr MainWindowHandle { get; }

    event EventHandler? Exited;

    /// <summary>Releases the handle; the program keeps running.</summary>
    void Close();
}
