namespace WelriLix.PlainObject.MessageParam
{
    /// <summary>
    /// The live meeting a Messenger message names (open, go to, set the chat target).
    /// </summary>
    public class LiveMessageParam
    {
        public string MettingId { get; set; }

        public string GroupId { get; set; }
    }
}
