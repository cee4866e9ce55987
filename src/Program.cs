using System;
using System.Windows.Forms;

namespace HPAppUpdate
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            // Logging is configured first, so anything MainForm logs while starting is written.
            log4net.Config.XmlConfigurator.Configure();
            Application.Run(new MainForm(args));
        }
    }
}
