namespace TORBEDOR.Launcher.Contract.Data
{
    /// <summary>
    ///   Statusmeldung einer Dateioperation.
    /// </summary>
    /// <param name="message">Nachricht.</param>
    /// <param name="progress">Fortschritt in Prozent.</param>
    /// <param name="busyMode">Ist der Hintergrundprozess aktiv?</param>
    public delegate void ProgressStatus(
        string message,
        byte progress,
        bool busyMode = false);
} // namespace TORBEDOR.Launcher.Contract.Data
