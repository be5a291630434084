namespace ExamQueCollect.Model.Enum
{
    /// <summary>
    /// Messenger的消息标识。
    /// Senders and listeners name some messages in two ways; those names are aliases of one
    /// value, so the two sides meet.
    /// </summary>
    public enum MessageTokenEnum
    {
        /// <summary>显示气泡提示</summary>
        ShowBubbleTip,
        /// <summary>题型改变</summary>
        QuestionTypeChanged,
        /// <summary>请求修改章节（打开章节选择窗口）</summary>
        ChangeChapter,
        /// <summary>章节已修改</summary>
        ChapterChanged,
        /// <summary>显示对话框</summary>
        ShowDialogView,
        ShowDialog = ShowDialogView,
        /// <summary>设置编辑框内容</summary>
        SetQuestionText,
        /// <summary>读取编辑框内容</summary>
        GetQuestionText,
        /// <summary>清空编辑框内容</summary>
        ClearQuestionText,
        DeleteQuestionTitleHtml = ClearQuestionText,
        /// <summary>添加子题</summary>
        AddChildQuestion,
        /// <summary>子题添加完成</summary>
        AddChildQuestionCompleted,
        /// <summary>设置试题属性</summary>
        SettingProperty,
        设置试题属性 = SettingProperty,
        /// <summary>注销批量控件</summary>
        注消批量控件,
        /// <summary>主窗口提醒消息</summary>
        ShowMainHint,
        提醒消息 = ShowMainHint,
        /// <summary>批量采集题目</summary>
        批量采集题目,
        /// <summary>批量采集页面属性控件显示隐藏</summary>
        ShowBatchPropertyControl,
        批量采集页面设置属性控件显示隐藏 = ShowBatchPropertyControl,
        /// <summary>批量采集用户控件打开</summary>
        批量采集用户控件打开,
        /// <summary>读取批量题干</summary>
        GetBatchTitle,
        批量采集控件请求批量自动保存的题干 = GetBatchTitle,
        /// <summary>加载批量自动保存的题干</summary>
        SetBatchTitle,
        批量采集控件加载批量自动保存的题干 = SetBatchTitle,
        /// <summary>保存批量题干</summary>
        SaveBatchRegionData,
        批量用户控件保存批量题干 = SaveBatchRegionData,
        /// <summary>显示已上传试题提示窗口</summary>
        ShowUploadedQuestionView,
        /// <summary>预览试题</summary>
        ShowPreview,
        ItemPreview = ShowPreview,
        /// <summary>上传试题</summary>
        QuestionUpload,
        /// <summary>列表项上传</summary>
        QuestionItemUplaod,
        /// <summary>列表项编辑</summary>
        QuestionItemUpdate,
        /// <summary>列表项删除</summary>
        QuestionItemDelete,
        /// <summary>列表项选中</summary>
        QuestionItemChecked,
        /// <summary>打开文件</summary>
        OpenSourceFile,
        MsgExamFileOpen = OpenSourceFile,
        /// <summary>添加附件</summary>
        AddAttach,
        ExamStudentAddAttach = AddAttach,
        /// <summary>主窗口关闭</summary>
        ClosingMainView
    }
}
