/*
 * Type holds a BubbleType value as a plain int, so callers cast it and any int passes unchecked.
 */
namespace WelriLix.PlainObject.MvcModel.Bubble
{
    /// <summary>
    /// 气泡提示消息：Type 是提示样式，ActiveTime 是显示的毫秒数（负数表示一直显示，直到隐藏）
    /// </summary>
    public class BubbleMsg
    {
        public string Text { get; set; }

        public int Type { get; set; }

        public int ActiveTime { get; set; }
    }
}
