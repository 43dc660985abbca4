/*
 * Starts the main form only when the process runs as administrator; otherwise it relaunches itself
 * through the elevation prompt and lets this instance end.
 */
namespace FDD_emu
{
    using System;
    using System.Diagnostics;
    using System.Security.Principal;
    using System.Windows.Forms;

    internal static class Program
    {
        /// <summary>
        /// Returns false when Process.Start throws, as when the user declines the prompt; Main does
        /// not check the result, so the unelevated instance ends either way.
        /// </summary>
        private static bool RunElevated(string fileName)
        {
            ProcessStartInfo info = new ProcessStartInfo {
                Verb = "runas",
                FileName = fileName
            };
            try
            {
                Process.Start(info);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        [STAThread]
        private static void Main()
        {
            if (!new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator))
            {
                RunElevated(Application.ExecutablePath);
                Application.Exit();
            }
            else
            {
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                Application.Run(new Form1());
            }
        }
    }
}
