/*
 * Runs the DataBaseUpgrade form with the parsed arguments until it closes, then returns the exit
 * code that SetExitValue last stored, or 0 if none was set.
 */
using System;
using System.Windows.Forms;
using Database_upgrade.Options;

namespace Database_upgrade
{
    internal static class Program
    {
        /// <summary>
        /// Shared with SetExitValue; Main reads it only after Application.Run returns.
        /// </summary>
        private static int exitCode;

        [STAThread]
        private static int Main(string[] args)
        {
            var arguments = global::Options.ProgArguments.Parse(args);
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new DataBaseUpgrade(arguments));
            return exitCode;
        }

        /// <summary>
        /// The code the program ends with; the last one set wins.
        /// </summary>
        internal static void SetExitValue(ExitCodes code, global::Options.ProgArguments arguments)
        {
            exitCode = (int)code;
        }
    }
}
