namespace DorraRo.View
{
    /// <summary>
    /// The check MessageForm runs on the mail being written.
    /// </summary>
    public enum EmailCheckingMsgType
    {
        Unsubscribe,
        SpamCompliant
    }
}
