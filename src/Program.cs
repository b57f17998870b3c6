using System;
using System.Windows.Forms;

namespace MP2LanguageConverter
{
    static class Program
    {
        /// <summary>
        /// The main entry point. The arguments are the form's: an optional settings file path,
        /// then PROCESS for an unattended run.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MP2LanguageConverterSetup(args));
        }
    }
}
