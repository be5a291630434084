namespace WelriLix.mvc.ViewModel
{
    /// <summary>
    /// 由视图显示提示框：isReturn 为 true 时询问并返回用户是否确认
    /// </summary>
    public delegate bool ShowDialogHandel(string message, bool isReturn);
}
