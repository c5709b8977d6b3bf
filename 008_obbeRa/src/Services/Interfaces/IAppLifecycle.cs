namespace obbeRa.Services.Interfaces
{
    /// <summary>
    /// Defines ability to report on app's life cycle state.
    /// </summary>
    public interface IAppLifecycle
    {
        /// <summary>
        /// Whether the app is currently in process of completely finishing its life cycle.
        /// </summary>
        bool IsFinishing();
    }
}
