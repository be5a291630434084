namespace WelriLix.ViewModels.Live
{
    /// <summary>
    /// Raised by SpeakTimeOutCheck with the id of the speaker whose check ran out.
    /// </summary>
    public delegate void SpeakTimeOutHandel(string speakerId);
}
