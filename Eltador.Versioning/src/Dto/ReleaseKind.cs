namespace Eltador.Versioning.Dto
{
    /// <summary>
    /// Member names reach the URL path and JSON as text, so renaming one breaks matching with the
    /// service.
    /// </summary>
    public enum ReleaseKind
    {
        Alpha,
        Release,
        /// <summary>The views' name of an alpha release.</summary>
        Preview = Alpha,
    }
}
