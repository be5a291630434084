/*
 * Declares an UpdateProgramCompleted event and a StartUpdate method that takes an address.
 */
namespace WelriLix.mvc.Common.Update
{
    public class UpdateProgram
    {
        public event UpdateProgramCompletedHandel UpdateProgramCompleted;

        public void StartUpdate(string address)
        {
        }
    }
}
