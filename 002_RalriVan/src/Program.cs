/*
 * Starts a single-instance Windows Forms application whose main form is owned by the running Tekla
 * Structures window. Main connects to Tekla Structures first and shows a message if that fails.
 * Disconnect runs once Run returns or throws. A second launch while one is running is routed to
 * the existing instance, which is brought to the foreground.
 */
using System;
using System.Windows;
using Microsoft.VisualBasic.ApplicationServices;
using Tekla.Structures;

namespace RalriVan
{
    public class Program : WindowsFormsApplicationBase
    {
        public Program()
        {
            IsSingleInstance = true;
            EnableVisualStyles = true;
        }

        protected override void OnCreateMainForm()
        {
            MainForm = new RalriVanForm();
            // Passing the Tekla main window as owner keeps the form above that window.
            MainForm.Show(TeklaStructures.MainWindow);
        }

        protected override void OnStartupNextInstance(StartupNextInstanceEventArgs eventArgs)
        {
            eventArgs.BringToForeground = true;
            // Setting BringToForeground before calling the base makes the first instance activate
            // its form.
            base.OnStartupNextInstance(eventArgs);
        }

        [STAThread]
        private static void Main(string[] args)
        {
            if (TeklaStructures.Connect() && TeklaStructures.IsRunning)
            {
                try
                {
                    Program p = new Program();
                    p.Run(args);
                }
                finally
                {
                    TeklaStructures.Disconnect();
                }
            }
            else
            {
                System.Windows.MessageBox.Show("Tekla Structures is not running!", "PridaNix Tool");
            }
        }

    }
}
