using System.Windows.Controls;

namespace ExamQueCollect.Controls
{
    /// <summary>
    /// 试题录入区域（题干、答案、解析等输入框和子题列表）的基类
    /// </summary>
    public class QuestionGroup : UserControl
    {
    }
}
