namespace Eltador.Views.Materials
{
    public partial class MaterialPreview
    {
        /// <summary>The log area of the preview's messages and of the renderer's messages it forwards.</summary>
        private const string Area = nameof(MaterialPreview);

        /// <summary>The memory a preview renderer instance takes on macOS (its unified memory).</summary>
        private const uint MacOsInstanceMemoryBytes = 256u * 1024 * 1024;

        /// <summary>The video memory a preview renderer instance takes on Windows.</summary>
        private const uint WindowsInstanceMemoryBytes = 512u * 1024 * 1024;
    }
}
