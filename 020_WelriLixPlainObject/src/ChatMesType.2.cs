namespace WelriLix.PlainObject
{
    /// <summary>
    /// 聊天消息类型
    /// </summary>
    public enum ChatMesType
    {
        /// <summary> 开始加载加载
        None = 0,
        /// <summary>接收消息
        ReceiveMeg = 1,
        /// <summary>发送消息
        SendMeg = 2,
        /// <summary>操作日志
        ErrorMeg = 3,
        /// <summary>系统消息
        SystemMeg = 4,
        /// <summary>广播消息
        BroadcastMeg = 5,
        /// <summary>文件消息
        FileMeg = 6,
        /// <summary>成功消息
        SuccessMeg = 7,
        /// <summary>控制人员变更
        ConsoleMeg = 8,
        /// <summary>发送失败失败
        FailMeg = 9
    }
}
