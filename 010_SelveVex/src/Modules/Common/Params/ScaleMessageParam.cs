namespace SelveVex.Modules.Common.Params
{
    /// <summary>
    /// 缩放提示
    /// </summary>
    public class ScaleMessageParam
    {
        /// <summary>
        /// 缩放比例，如 "150%"
        /// </summary>
        public string ScaleStr { get; set; }

        public bool IsShowScale { get; set; }
    }
}
