/*
 * Gives the login background path, and checks and updates it asynchronously, returning a bool.
 */
using System.Threading.Tasks;

namespace WelriLix.Services.IService
{
    public interface ILoginBackgroundService
    {
        string GetLoginBackgroundPath();
        Task<bool> CheckAndUpdateLoginBackgroundPath();
    }
}
