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
            Application.Run(new Form1());
        }
    }
}
