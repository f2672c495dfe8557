/*
 * Checks for a newer release at the update path from settings before the main window opens. If one
 * exists and the user agrees, it runs the update, starts the update file, and skips MainForm.
 */
using System;
using System.Windows.Forms;

namespace MadPlan
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // MainForm runs only when NewVersion reports that no update was started.
            if (!NewVersion())
                Application.Run(new MainForm());
        }

        /// <summary>
        /// Returns true only after the user says Yes and the update process has been started. It
        /// returns false when no newer version exists or the user declines.
        /// </summary>
        public static bool NewVersion()
        {
            var unc = Properties.Settings.Default.OpdateringsSti;
            var updatestarted = false;
            var currversion = Application.ProductVersion;
            if (Tools.AutoUpdate.IsNewVersionAvailable(currversion, unc, true, "MadPlan"))
            {
                var querystr = "Ønsker du at opgradere til nyeste version ?";
                var caption = "Ny version tilgængelig...";
                var buttons = MessageBoxButtons.YesNo;
                var result = MessageBox.Show(null, querystr, caption, buttons, MessageBoxIcon.Question,
                    MessageBoxDefaultButton.Button1);

                if (result == DialogResult.Yes)
                {
                    Tools.AutoUpdate.Execute(currversion, unc, true, "MadPlan"); // dl og copy (men ikke execute)
                    var thefile = Tools.AutoUpdate.GetUpdateFile(unc, "MadPlan");
                    // Launches the fetched update file as a separate process, after which Main
                    // returns without a window.
                    var procstarter = new System.Diagnostics.Process {StartInfo = {FileName = thefile}};
                    procstarter.Start();
                    updatestarted = true;
                }
            }
            return updatestarted;
        }

        /// <summary>
        /// Ends in a backslash so file names can be appended directly. DagForm passes it to DagTag
        /// and MadTag.
        /// </summary>
        public static string datapath = Application.StartupPath + @"\";
 }
}
