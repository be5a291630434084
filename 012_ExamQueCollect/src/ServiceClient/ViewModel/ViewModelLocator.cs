/*
 * Wires CommonServiceLocator to the SimpleIoc default container and exposes the registered
 * MainViewModel for binding.
 */
using ExamQueCollect.ServiceClient.ViewModel;
using GalaSoft.MvvmLight.Ioc;
using CommonServiceLocator;

namespace ExamQueCollect.ServiceClient.ViewModel
{
    /// <summary>
    ///后台全局访问接口
    /// </summary>
    public class ViewModelLocator
    {
        public ViewModelLocator()
        {
            // 新建服务注册器
            ServiceLocator.SetLocatorProvider(() => SimpleIoc.Default);
            // 注册主体界面的"数据处理对象"
            SimpleIoc.Default.Register<MainViewModel>();
        }
        

        public MainViewModel Main
        {
            get
            {
                // Resolves through CommonServiceLocator, which the constructor points at
                // SimpleIoc.Default, so a ViewModelLocator must be constructed before Main is
                // read.
                return ServiceLocator.Current.GetInstance<MainViewModel>();
            }
        }

        public static void Cleanup()
        {

        }
    }
}
