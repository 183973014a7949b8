using System;
using System.Windows.Forms;

// The tests drive the navigator's file operations without their file dialogs.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("EvlaFen.Tests")]

namespace EvlaFen.Fori
{
    static class Program
    {
        /// <summary>
        /// Entry point: runs the main window.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Run(new Form1());
        }

        /// <summary>
        /// Runs the main window. Unregistered, its Load closes it, and Mono's run loop, which goes
        /// on showing the window after Load, then finds it disposed: the program has simply ended.
        /// </summary>
        internal static void Run(Form1 form)
        {
            try
            {
                Application.Run(form);
            }
            catch (ObjectDisposedException) when (form.IsDisposed)
            {
            }
        }
    }
}
