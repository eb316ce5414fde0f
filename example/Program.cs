// Example: the calling program's part for both parts of Security.
// Usage: Example.exe <project file>. Checks the licence (activation dialog where it is not valid),
// then starts the project's first presentation and runs until its countdown overlay closes.
using System;
using System.Linq;
using System.Windows.Forms;
using PactClient;
using PCLib;

namespace Example
{
    static class Program
    {
        [STAThread]
        static int Main(string[] args)
        {
            Licence lic = Licence.Load();
            if (!lic.IsValid)
                lic = Utility.ShowActivationDialog(ref lic);
            if (lic == null || !(lic.IsValid || (lic.IsTrial && !lic.IsTrialExpired)))
            {
                Console.WriteLine("Licenca nije valjana.");
                return 1;
            }

            PresentationProject project = PresentationProject.Load(args[0]);
            if (project == null)
            {
                Console.WriteLine("Projekt nije pronađen: " + args[0]);
                return 1;
            }
            project.Items[0].StartPresentation();
            Form overlay = Application.OpenForms.OfType<PresentationChanger.fTimer>().SingleOrDefault();
            if (overlay != null)
                Application.Run(overlay);
            return 0;
        }
    }
}
