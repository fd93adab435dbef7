/*
 * Starts the Windows Forms app: it sets visual styles and text rendering, calls
 * PCNmESFVnmqAJo7rq9.sKZa6HEzFJGxf, then runs frmLauncherMain with the command-line arguments
 * until that window closes.
 */
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using jwks5tGmv3m97JI9x8;
using SyvoTor;

namespace SyvoTor.Startup
{
    static class Program
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            // SetCompatibleTextRenderingDefault must run before any window exists or WinForms
            // throws, so this check stays ahead of form creation.
            if (!SkipTextRenderingDefault())
            {
                Application.SetCompatibleTextRenderingDefault(false);
            }
            PCNmESFVnmqAJo7rq9.sKZa6HEzFJGxf();
  
            // Application.Run blocks until the form closes and passes args through unchanged.
            Application.Run(new frmLauncherMain(args));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsSupported()
        {
            return true;
        }

        /// <summary>
        /// Returning true here would skip the text-rendering call in Main and keep the WinForms
        /// default.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool SkipTextRenderingDefault()
        {
            return false;
        }
    }
}
