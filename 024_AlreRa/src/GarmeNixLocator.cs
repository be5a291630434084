/*
 * Holds one process-wide GarmeNix; Current is null until SetCurrent is called.
 */
namespace AlreRa
{
    /// <summary>
    /// 程序当前使用的 GarmeNix
    /// </summary>
    public static class GarmeNixLocator
    {
        public static GarmeNix Current { get; private set; }

        public static void SetCurrent(GarmeNix garmeNix)
        {
            Current = garmeNix;
        }
    }
}
