namespace WelriLix.mvc.Common.Update
{
    public class UpdateProgram
    {
        /// <summary>
        /// 更新状态代理
        /// </summary>
        /// <param name="temPath"></param>
        /// <param name="status"></param>
        public delegate void UpdateProgramCompletedHandel(string temPath,string status);
        /// <summary>
        /// Handlers receive the temporary path and a status string.
        /// </summary>
        public event UpdateProgramCompletedHandel UpdateProgramCompleted;
        
        /// <summary>
        /// 开始更新
        /// </summary>
        /// <param name="address"></param>
        public void StartUpdate(string address)
        {
        }
  }
}
