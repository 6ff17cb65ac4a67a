/// <summary>
/// Called on game interactions and input handlers to automatically disable and
/// enable them along with lockouts.
/// </summary>
public interface ILockoutWatcher
{
    /// <summary>
    /// Called when a lockout has appeared - should end input handling.
    /// </summary>
    void OnLockoutEnable();

    /// <summary>
    /// Called when a lockout has disappeared - should begin input handling again.
    /// </summary>
    void OnLockoutDisable();
}
