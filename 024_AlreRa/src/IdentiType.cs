namespace AlreRa
{
    /// <summary>
    /// 身份类型
    /// </summary>
    public enum IdentiType
    {
        Teacher = 1,
        Student = 2,
    }
}
