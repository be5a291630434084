namespace CenterMeetingLibrary
{
    /// <summary>
    /// IsCancel is set by a route to stop the routes that follow it for the current stanza.
    /// </summary>
    public abstract class RouteBase<T>
    {
        protected readonly XmppClient _xmppClient;

        /// <summary> 处理数据，具体实现类重写该方法 </summary>
        /// <param name="t"></param>
        public abstract void Invoke(T t);

        /// <summary> 构造 </summary>
        /// <param name="xmppClient"></param>
        public RouteBase(XmppClient xmppClient)
        {
            _xmppClient = xmppClient;
        }

        /// <summary> 是否截取（True:当前Route处理完之后，后续Route不处理，False：继续执行后续Route）</summary>
        public bool IsCancel { get; set; }
    }
}
