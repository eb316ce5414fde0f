using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using PactClient;
using Xunit;

namespace Tests
{
    public class PactClientTests : IDisposable
    {
        public PactClientTests()
        {
            Licence.ProductName = "SecurityTests" + Guid.NewGuid().ToString("N");
        }

        public void Dispose()
        {
            Directory.Delete(Path.GetDirectoryName(Licence.LicencePath), true);
        }

        private static string MachineKey()
        {
            KeyGenerator kg = new KeyGenerator();
            return kg.CreateGenericKey(kg.DiskSerialNumber(), Environment.MachineName);
        }

        [Fact]
        public void LoadCreatesTrialLicenceAndReadsItBack()
        {
            Assert.False(File.Exists(Licence.LicencePath));
            Licence lic = Licence.Load();
            Assert.True(File.Exists(Licence.LicencePath));
            Assert.True(lic.IsTrial);
            Assert.Equal(21, lic.TrialDaysLeft);
            Assert.False(lic.IsTrialExpired);
            Assert.True(lic.IsAuthentic);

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
            t.Rows.Add("ABCDEFGHIJKLMNOPQRSTUVWXY", userKey, (object)activated ?? DBNull.Value, (object)expiration ?? DBNull.Value, (byte)3);
            return ds;
        }

        [Fact]
        public void FromDataSetReadsActivationExpiryAndMachine()
        {
            Licence valid = Licence.FromDataSet(LicenceRow(DateTime.Now.AddDays(-1), null, MachineKey()));
            Assert.True(valid.IsActivated);
            Assert.False(valid.IsTrial);
            Assert.False(valid.IsExpired);
            Assert.True(valid.IsValid);
            Assert.True(valid.IsAuthentic);
            Assert.Equal(3, valid.Limitation);
            Assert.Equal("ABCDEFGHIJKLMNOPQRSTUVWXY", valid.ActivationKey);

            Licence expired = Licence.FromDataSet(LicenceRow(DateTime.Now.AddDays(-9), DateTime.Now.AddDays(-1), MachineKey()));
            Assert.True(expired.IsExpired);
            Assert.False(expired.IsValid);

            Licence otherMachine = Licence.FromDataSet(LicenceRow(DateTime.Now.AddDays(-1), DateTime.Now.AddDays(30), "00-11-22"));
            Assert.False(otherMachine.IsValid);
            Assert.False(otherMachine.IsAuthentic);

            Assert.True(Licence.FromDataSet(LicenceRow(null, null, MachineKey())).IsTrial);
        }

        [Fact]
        public void KeyGeneratorKeyFollowsDiskAndMachine()
        {
            KeyGenerator kg = new KeyGenerator();
            string serial = kg.DiskSerialNumber();
            Assert.False(string.IsNullOrEmpty(serial));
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
                string[] values = info.Items.Cast<ListViewItem>().Select(i => i.SubItems[1].Text).ToArray();
                Assert.Contains(lic.UserKey, values);
                Assert.Contains("21", values);
                Assert.Equal("Informacije o licenci", f.Text);
            }
        }
    }
}
