/*
 * Starts the Windows Forms UI by running MainForm, whether or not arguments are given, and shows
 * any startup failure in a message box instead of letting it end the process.
 */
using System;
using System.Security;
using System.Windows.Forms;

namespace Installatiescherm
{
    internal sealed class Program
    {
        /// <summary>
        /// Windows Forms needs a single-threaded apartment on the UI thread.
        /// </summary>
        [STAThread]
        private static void Main(string[] args)
        {
            try
            {
                // Both settings must be applied before the first form is created.
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                if (args.Length == 0)
                {
                    Application.Run(new MainForm());
                }
                else
                {
                    // Arguments are ignored; only a console note differs from the no-argument
                    // path.
                    Console.WriteLine("Ik doe niet aan argumenten");
                    Application.Run(new MainForm());
                }
            }
            catch (SecurityException)
            {
                MessageBox.Show("Dit programma draait niet vanaf een netwerk vanwege rechtenkwesties in het .net framework (cas).\nZorg dat de  software lokaal draait, of dat de cas policy goed staat.");
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.ToString());
            }
        }
    }
}
