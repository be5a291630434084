/*
 * Starts the application on an STA thread and runs MainForm until it closes.
 */
using System;
using System.Windows.Forms;

namespace Reloader
{
    static class Program
    {
        /// <summary>
        /// 应用程序的主入口点。
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.Run(new MainForm(args));
        }
    }
}
