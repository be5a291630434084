/*
 * Declares the main view model, an MVVM Light ViewModelBase subclass with no members of its own.
 */
using GalaSoft.MvvmLight;

namespace ExamQueCollect.ServiceClient.ViewModel
{
    public class MainViewModel : ViewModelBase
    {
    }
}
