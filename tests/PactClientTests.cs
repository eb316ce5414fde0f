using System;
using System.Configuration;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using PactClient;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Starts the licence server's stand-in and points the client at it. Mono's settings provider reads
    /// only the entry assembly's config, which the test host has none of, so the setting that a calling
    /// program's App.config gives is set here.
    /// </summary>
    public class LicenceServerFixture : IDisposable
    {
        /// <summary>
        /// The server starts listening as soon as the fixture is constructed; Dispose stops it by
        /// closing its listener.
        /// </summary>
        private readonly Stubs.LicenceServer server = new Stubs.LicenceServer(Stubs.LicenceServer.DefaultPrefix);

        public LicenceServerFixture()
        {
            // The Settings instance is reached by reflection through its type name, and the
            // indexer key has to match the setting's name exactly.
            ApplicationSettingsBase settings = (ApplicationSettingsBase)typeof(Licence).Assembly
                .GetType("PactClient.Properties.Settings").GetProperty("Default").GetValue(null);
            settings["PactClient_PLSvc_ProductLicenceSvc"] = Stubs.LicenceServer.DefaultPrefix + "ProductLicenceSvc.asmx";
        }

        public void Dispose()
        {
            server.Stop();
        }
    }

    public class PactClientTests : IDisposable, IClassFixture<LicenceServerFixture>
    {
        public PactClientTests()
        {
            Licence.ProductName = "SecurityTests" + Guid.NewGuid().ToString("N");
        }

        public void Dispose()
        {
            // Removes the folder holding the licence file, and with it everything else written
            // under this product name.
            Directory.Delete(Path.GetDirectoryName(Licence.LicencePath), true);
        }

        private static string MachineKey()
        {
            KeyGenerator kg = new KeyGenerator();
            // Gives the same key the client computes for this machine, so rows that carry it count
            // as authentic.
            return kg.CreateGenericKey(kg.DiskSerialNumber(), Environment.MachineName);
        }

        [Fact]
        public void LoadCreatesTrialLicenceAndReadsItBack()
        {
            // On first run Load writes a new trial licence file with 21 days.
            Assert.False(File.Exists(Licence.LicencePath));
            Licence lic = Licence.Load();
            Assert.True(File.Exists(Licence.LicencePath));
            Assert.True(lic.IsTrial);
            Assert.Equal(21, lic.TrialDaysLeft);
            Assert.False(lic.IsTrialExpired);
            Assert.True(lic.IsAuthentic);

            // A second Load reads that file back instead of creating a new one, so the key and
            // install date stay the same.
            Licence again = Licence.Load();
            Assert.Equal(lic.UserKey, again.UserKey);
            Assert.Equal(lic.DateInstalled, again.DateInstalled);
            Assert.True(again.IsAuthentic);
        }

        private static DataSet LicenceRow(DateTime? activated, DateTime? expiration, string userKey)
        {
            DataSet ds = new DataSet();
            DataTable t = ds.Tables.Add("Licence");
            t.Columns.Add("ActivationKey");
            t.Columns.Add("UserKey");
            t.Columns.Add("DateActivated", typeof(DateTime));
            t.Columns.Add("LicenceExpiration", typeof(DateTime));
            t.Columns.Add("Limitation", typeof(byte));
            // Casting to object makes a null DateTime? fall through ?? to DBNull.Value; a present
            // date is stored boxed.
            t.Rows.Add("ABCDEFGHIJKLMNOPQRSTUVWXY", userKey, (object)activated ?? DBNull.Value, (object)expiration ?? DBNull.Value, (byte)3);
            return ds;
        }

        [Fact]
        public void FromDataSetReadsActivationExpiryAndMachine()
        {
            // Activated yesterday, with no expiry and this machine's key, so the licence is valid
            // and not a trial.
            Licence valid = Licence.FromDataSet(LicenceRow(DateTime.Now.AddDays(-1), null, MachineKey()));
            Assert.True(valid.IsActivated);
            Assert.False(valid.IsTrial);
            Assert.False(valid.IsExpired);
            Assert.True(valid.IsValid);
            Assert.True(valid.IsAuthentic);
            Assert.Equal(3, valid.Limitation);
            Assert.Equal("ABCDEFGHIJKLMNOPQRSTUVWXY", valid.ActivationKey);

            // An expiry of yesterday makes the licence expired and so not valid.
            Licence expired = Licence.FromDataSet(LicenceRow(DateTime.Now.AddDays(-9), DateTime.Now.AddDays(-1), MachineKey()));
            Assert.True(expired.IsExpired);
            Assert.False(expired.IsValid);

            // The dates would pass, but a key from another machine makes the licence inauthentic
            // and so not valid.
            Licence otherMachine = Licence.FromDataSet(LicenceRow(DateTime.Now.AddDays(-1), DateTime.Now.AddDays(30), "00-11-22"));
            Assert.False(otherMachine.IsValid);
            Assert.False(otherMachine.IsAuthentic);

            // With no activation date the row is read as a trial.
            Assert.True(Licence.FromDataSet(LicenceRow(null, null, MachineKey())).IsTrial);
        }

        [Fact]
        public void KeyGeneratorKeyFollowsDiskAndMachine()
        {
            KeyGenerator kg = new KeyGenerator();
            string serial = kg.DiskSerialNumber();
            Assert.False(string.IsNullOrEmpty(serial));
            // The key depends only on its inputs, so it changes when either the machine name or
            // the serial changes.
            Assert.Equal(kg.CreateGenericKey(serial, "PC1"), new KeyGenerator().CreateGenericKey(serial, "PC1"));
            Assert.NotEqual(kg.CreateGenericKey(serial, "PC1"), kg.CreateGenericKey(serial, "PC2"));
            Assert.NotEqual(kg.CreateGenericKey(serial, "PC1"), kg.CreateGenericKey(serial + "0", "PC1"));
        }

        [Fact]
        public void LicenceWindowShowsLicence()
        {
            Licence lic = Licence.Load();
            using (fLicence f = new fLicence(lic))
            {
                f.Show();
                Application.DoEvents();
                ListView info = Ui.Find<ListView>(f, "lvInfo");
                // SubItems[1] holds the value column of each row.
                string[] values = info.Items.Cast<ListViewItem>().Select(i => i.SubItems[1].Text).ToArray();
                Assert.Contains(lic.UserKey, values);
                Assert.Contains("21", values);
                Assert.Equal("Informacije o licenci", f.Text);
            }
        }

        [Fact]
        public void OnlineCheckRefusesUnknownKeyAndActivationLeavesFile()
        {
            Licence lic = Licence.Load();
            byte[] stored = File.ReadAllBytes(Licence.LicencePath);
            LicenceException ex = Assert.Throws<LicenceException>(() => Licence.CheckLicence(ref lic));
            Assert.Equal("Aktivacijski ključ je neispravan!", ex.Message);
            Assert.False(lic.ActivateLicence());
            // The licence file is unchanged byte for byte after the refused activation.
            Assert.Equal(stored, File.ReadAllBytes(Licence.LicencePath));
        }

        /// <summary>Shows the dialog through Utility and runs the script on it inside its modal loop.</summary>
        private static Licence DriveDialog(Licence lic, Action<Form, Label> script)
        {
            // ShowActivationDialog blocks in a modal loop, and that loop's messages drive this
            // timer. It polls every 50 ms until the fActivation form exists, stops itself, runs
            // the script and then closes the form. A failed assertion is captured so that it is
            // rethrown with its original stack trace on the test thread once the dialog returns.
            ExceptionDispatchInfo failure = null;
            using (Timer t = new Timer { Interval = 50 })
            {
                t.Tick += (s, e) =>
                {
                    Form f = Application.OpenForms.OfType<fActivation>().SingleOrDefault();
                    if (f == null) return;
                    t.Stop();
                    try { script(f, Ui.Find<Label>(f, "lblInfo")); }
                    catch (Exception ex) { failure = ExceptionDispatchInfo.Capture(ex); }
                    f.Close();
                };
                t.Start();
                lic = Utility.ShowActivationDialog(ref lic);
            }
            if (failure != null) failure.Throw();
            return lic;
        }

        [Fact]
        public void ActivationDialogRefusesKeysAndTogglesOptions()
        {
            Licence lic = DriveDialog(Licence.Load(), (f, info) =>
            {
                Assert.Equal("Program nije registriran! Preostalo je 21 dana probnog korištenja", info.Text);
                TextBox key = Ui.Find<TextBox>(f, "txtKey");
                Button ok = Ui.Find<Button>(f, "btnOK");
                // Four groups of five letters are refused locally because the key is too short.
                key.Text = "ABCDE-FGHIJ-KLMNO-PQRST";
                ok.PerformClick();
                Ui.WaitFor(() => info.Text == "Aktivacijski ključ je neispravno upisan!", "the length check");
                // Lower case and a space still pass the format check and reach the server, which
                // refuses the key.
                key.Text = "abcde-fghij-klmno pqrst-uvwxy";
                ok.PerformClick();
                Ui.WaitFor(() => info.Text == "Aktivacijski ključ je neispravan, kontaktirajte nabavljača!", "the server's refusal");

                Panel options = Ui.Find<Panel>(f, "pnlOpt");
                CheckBox toggle = Ui.Find<CheckBox>(f, "chkOpt");
                // Checking the option box shows pnlOpt and makes the form taller by exactly the
                // panel's height; unchecking reverses both.
                int height = f.Height;
                Assert.False(options.Visible);
                toggle.Checked = true;
                Assert.True(options.Visible);
                Assert.Equal(height + options.Height, f.Height);
                toggle.Checked = false;
                Assert.False(options.Visible);
                Assert.Equal(height, f.Height);
            });
            // The entered key is kept in upper case with separators removed: "abcde-fghij-klmno
            // pqrst-uvwxy" becomes "ABCDEFGHIJKLMNOPQRSTUVWXY".
            Assert.Equal("ABCDEFGHIJKLMNOPQRSTUVWXY", lic.ActivationKey);
        }

        [Fact]
        public void ActivationDialogWithoutLicenceAsksForActivation()
        {
            // With no licence at all the dialog asks for activation.
            DriveDialog(null, (f, info) =>
                Assert.Equal("Licenca je oštećena ili neispravna! Aktivirajte proizvod.", info.Text));
        }

        [Fact]
        public void ConnectionCheckIsFalseWithoutInternet()
        {
            Assert.False(Utility.ConnectionExists());
        }
    }
}
