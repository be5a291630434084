namespace WelriLix
{
    public enum HeaderColor
    {
        Blue, Green
    }
}
