using UpdateDetection.Model;

namespace UpdateDetection
{
    /// <summary>
    /// 更新检测完成，sender 为 UpdateDetectionHelper
    /// </summary>
    public delegate void UpdateDetectionCompletedHandel(object sender, UpdateArgs e);
}
