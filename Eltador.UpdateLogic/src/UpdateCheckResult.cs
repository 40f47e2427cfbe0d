namespace Eltador.UpdateLogic
{
    /// <summary>
    /// The result from checking if Eltador is up to date.
    /// </summary>
    public enum UpdateCheckResult
    {
        /// <summary>
        /// Failure covers timeouts, exceptions and native failure results alike.
        /// </summary>
        Success,
        Failure,
    }
}
