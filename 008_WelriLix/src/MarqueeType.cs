namespace WelriLix
{
    /// <summary>
    /// 滚动方向
    /// </summary>
    public enum MarqueeType
    {
        Up,
        Down,
        Left,
        Right
    }
}
