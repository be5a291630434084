using UpdateDetection.Model;

namespace UpdateDetection.View
{
    /// <summary>
    /// The update window as UpdateDetectionHelper holds it, so that the helper's check loads
    /// where WPF is absent (its tests under Mono); WinUpdate implements it.
    /// </summary>
    internal interface IWinUpdate
    {
        UpdateDetectionHelper Helper { get; set; }

        void ShowWindow(JsonUpdateResult result);

        void ShowNoRefresh();

        void ShowMessage(string message, string caption);

        bool Activate();
    }
}
