namespace AlreRa
{
    /// <summary>
    /// 产品线
    /// </summary>
    public enum ProductLine
    {
        Client,
    }
}
