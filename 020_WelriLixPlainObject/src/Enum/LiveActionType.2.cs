using System;

namespace WelriLix.PlainObject.Enum
{
	public enum LiveActionType
	{
		/// <summary>
		/// The numbers are protocol codes and do not follow declaration order. For example, Edit is
		/// 21, ReadySpeakEnd is 18, and 16 and 19 are unused.
		/// </summary>
		Create = 1,		// 添加会议
		Edit = 21,     //修改会议
		Cancel = 2,		// 取消会议
		Start = 3,		//开始会议
		Stop = 4,		//结束会议
		UserEnter = 5,  //用户进入会议
		UserLeave = 6,  //用户离开会议
		[Obsolete("主持人切换相关功能暂时屏蔽")]
        InvitePresenter = 7,    //邀请用户成为主持人
        [Obsolete("主持人切换相关功能暂时屏蔽")]
        AcceptInvitePresenter = 8,  //接受邀请做为主持人
        [Obsolete("主持人切换相关功能暂时屏蔽")]
        PresenterChange = 9,    //未使用
        [Obsolete("主持人切换相关功能暂时屏蔽")]
        RefuseInvitePresenter = 10, //拒绝邀请
        [Obsolete("取消暂停会议")]
        Pause = 11,     //会议暂停             
		HandAsk = 12,       //人员申请发言
		SpeakStart = 13,    //开始发言
		InviteSpeak = 14,   //邀请发言
		AcceptInviteSpeak = 15, //接受邀请发言
		RefuseInviteSpeak = 17, //拒绝被邀请发言
        InviteSpeakCancel = 20, //取消发言
		StartPrevious = 22,     //会议预开
		SpeakClose = 23,        //关闭发言
		Continue = 24,      //会议继续
        [Obsolete("主持人切换相关功能暂时屏蔽")]
        InvitePresenterCancel = 25,//会议进行中发送取消主持人
		HandAskCancel = 26,         //会议进行中发送取消举手人员
		SpeakFail = 27,     //开始发言失败
		AgreeSpeak = 28,    //同屏应用同屏。（会议发起人允许他人发言的时候通知所有参会人）
		UpdateStreams = 29,     //修改会议配置
        /// <summary>
        /// Declared out of numeric order. The value 18 comes from the protocol.
        /// </summary>
        ReadySpeakEnd = 18,     //防止举手和开始发言bug
        AddUser = 30,       //开始会议中增加发言人员
        #region 投票
        //创建投票
        SetVoice = 22312, 

        UserLoadCompleted = 22313
        #endregion
    }
}
