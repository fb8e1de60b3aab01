/*
 * Runs the watcher test form as the application's main window on an STA thread.
 */
using System;
using System.Windows.Forms;

namespace FileSystemWatcherTest
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.Run(new FileSystemWatcherTestForm());
        }
    }
}
