using System;
using System.Windows.Forms;
using System.Management;
using System.Xml.Serialization;
using System.Net.NetworkInformation;

namespace PactClient
{
    public static class Utility
    {

        /// <summary>
        /// Prikazuje formu za aktivaciju
        /// </summary>
        public static Licence ShowActivationDialog(ref Licence lic)
        {
            // The dialog stores the licence reference when it is built. The returned f.lic is the
            // licence after any activation, which may differ from the one passed in.
            fActivation f = new fActivation(ref lic);
            f.ShowDialog();

            return f.lic;
        }

        /// <summary>
        /// Prikazuje formu za aktivaciju s vlastnikom
        /// </summary>
        public static Licence ShowActivationDialog(ref Licence lic, IWin32Window owner)
        {
            fActivation f = new fActivation(ref lic);
            f.ShowDialog(owner);
            return f.lic;
        }

        /// <summary>
        /// Utvrđuje da li postoji aktivna Internet konekcija
        /// </summary>
        public static bool ConnectionExists()
        {
            bool b = false;

            try
            {
                Ping myPing = new Ping();
                PingReply reply = myPing.Send("www.google.com", 1000);
                b = (reply.Status == IPStatus.Success);
            }
            catch
            {
                b = false;
            }
            
            return b;
        }

    }

    /// <summary>
    /// Klasa izuzetka za licence
    /// </summary>
    public class LicenceException : Exception
    {
        public LicenceException(string message)
            : base(message)
        {
        }
    }
}
