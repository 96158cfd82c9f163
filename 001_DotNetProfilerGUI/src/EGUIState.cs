namespace DotNetProfilerGUI
{
    /// <summary>
    /// The GUI's states, as SessionSettings moves between them.
    /// </summary>
    internal enum EGUIState
    {
        eInitial,
        eFileOpened,
        eSessionCreated,
        eSessionWorks,
        eSessionPaused,
        eSessionFinished
    }
}
