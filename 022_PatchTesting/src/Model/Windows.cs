namespace PatchTesting.Model
{
    /// <summary>
    /// 操作系统版本
    /// </summary>
    public enum Windows
    {
        WindowsXP,
        WindowsVista,
        Windows7,
        /// <summary>
        /// Windows 8
        /// </summary>
        Womdwos8,
        /// <summary>
        /// Windows 8.1
        /// </summary>
        Windows9,
        Windows10,
    }
}
