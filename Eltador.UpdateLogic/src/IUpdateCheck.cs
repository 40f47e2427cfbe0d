namespace Eltador.UpdateLogic
{
    /// <summary>
    /// Logic to check if the current Eltador plug-in installation is up to date with the latest update information.
    /// </summary>
    public interface IUpdateCheck
    {
        /// <summary>
        /// Warns if the components are outdated.
        /// </summary>
        void WarnComponentsOutdated();

        /// <summary>
        /// Checks if the Eltador installation is up to date.
        /// </summary>
        /// <param name="request"></param>
        UpdateCheckResult CheckUpToDate(ComponentUpdateCheckRequest request);
    }
}
