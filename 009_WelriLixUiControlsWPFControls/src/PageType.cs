/*
 * Picks a paging navigation step as one of four fixed positions.
 */
using System.Windows;
using System.Windows.Controls;

namespace WelriLix.Ui.Controls.WPF.Controls
{
    public enum PageType
    {
        First,  //首页
        Previous,  //前一页
        Next,    //下一页
        Last,    //尾页
    }
}
