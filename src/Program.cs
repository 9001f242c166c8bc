/*
 * Starts the program by running Form1 as its main window on a single-threaded apartment thread.
 */
using System;
using System.Windows.Forms;

namespace LordaTo.Update.Client
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.Run(new Form1());
        }
    }
}
