/*
 * Registers the services that the view models resolve from SimpleIoc's default container, mapping
 * each interface to its implementation and reusing the login service instance passed in.
 */
using ExamQueCollect.Extension;
using ExamQueCollect.IService;
using ExamQueCollect.ServiceClient;
using GalaSoft.MvvmLight.Ioc;

namespace ExamQueCollect.Service
{
    /// <summary>
    /// 在SimpleIoc中注册视图模型使用的服务（在LoginService.Init和创建用户数据库之后调用）
    /// </summary>
    public static class ServiceRegister
    {
        public static void Register(LoginService loginService)
        {
            SimpleIoc.Default.Register<ILoginService>(() => loginService);
            SimpleIoc.Default.Register<ISourceService, SourceService>();
            SimpleIoc.Default.Register<IQuestionService, QuestionService>();
            SimpleIoc.Default.Register<IBatchMemoryService, BatchMemoryService>();
            SimpleIoc.Default.Register<IMainService, MainService>();
            // The factory lambda captures loginService and reads the address, user number and
            // LongToken only when SimpleIoc invokes it, not during this call.
            SimpleIoc.Default.Register<AbstractService>(() => new ServiceClient.ServiceClient(CommonConst.ServiceAddress, CommonConst.UserNo, loginService.LongToken));
        }
    }
}
