using System;
using System.IO;
using System.Data;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Runtime.Serialization;
using System.Reflection;

namespace PactClient
{
    /// <summary>
    /// Licence of application
    /// </summary>
    [Serializable]
    public class Licence
    {
         #region Helper methods

        /// <summary>
        /// Gets licence from dataset.
        /// </summary>
        /// <param name="ds">Licence dataset.</param>
        /// <returns>Licence object</returns>
        public static Licence FromDataSet(DataSet ds)
        {
            // Get first licence row
            DataRow tbl = null;
            // Only the first row of the first table is read, and the DataSet must hold at least
            // one table. With no rows, the defaults of a fresh instance are returned, bound to
            // this machine's key.
            if (ds.Tables[0].Rows.Count > 0) 
                tbl = ds.Tables[0].Rows[0];

            Licence lc = new Licence();
            
            if (tbl != null)
            {
                lc.ActivationKey = tbl["ActivationKey"].ToString();
                if (!tbl.IsNull("DateActivated"))
                {
                    lc.DateActivated = DateTime.Parse(tbl["DateActivated"].ToString());
                }

                if (!tbl.IsNull("LicenceExpiration"))
                    lc.LicenceExpiration = DateTime.Parse(tbl["LicenceExpiration"].ToString());

                // Activation is judged only by the presence of DateActivated. An activation key
                // alone does not count.
                lc.IsActivated = lc.dateActivated.HasValue;

                // A licence with no expiration date never expires.
                if (!lc.LicenceExpiration.HasValue)
                    lc.IsExpired = false;
                else
                    lc.IsExpired = lc.LicenceExpiration.HasValue && lc.LicenceExpiration.Value < DateTime.Now;

                lc.UserKey = tbl["UserKey"].ToString();
                KeyGenerator kg = new KeyGenerator();
                string userKeyMain = kg.CreateGenericKey(kg.DiskSerialNumber(), Environment.MachineName);
                // A row for another machine's key is invalid even when unexpired. The key is
                // rebuilt here from the disk serial number and machine name.
                lc.IsValid = !lc.IsExpired && lc.UserKey == userKeyMain;
                // Limitation must hold a whole number from 0 to 255, or byte.Parse throws.
                lc.Limitation = byte.Parse(tbl["Limitation"].ToString());
            }
            return lc;
        }
        #endregion 
        #region Private fields
        private DateTime? licenceExpiration;
        /// <summary>
        /// Trial length in days for a licence that was never loaded with another value.
        /// </summary>
        private int trialDaysAvailable = 21;
        private string activationKey = null;
        private string userKey = null;
        private byte limitation;
        private DateTime? dateActivated = null;
        private DateTime dateInstalled;
        private bool isValid = false;
        private bool isActivated = false;
        private bool isExpired = false;
        #endregion 
        #region Hidden constructor

        /// <summary>
        /// DataContractSerializer does not run this constructor, so a loaded licence keeps its
        /// saved DateInstalled and UserKey. Only newly built instances are stamped with the current
        /// time and this machine's key.
        /// </summary>
        private Licence()
        {
            dateInstalled = DateTime.Now;
            KeyGenerator kg = new KeyGenerator();
            string userKeyMain = kg.CreateGenericKey(kg.DiskSerialNumber(), Environment.MachineName);
            userKey = userKeyMain;
        }
        #endregion // Hidden constructor

        #region Public fields

        #region Trial
        /// <summary>
        /// Gets or sets number of trial days available.
        /// </summary>
        public int TrialDaysAvailable
        {
            get { return trialDaysAvailable; }
            set { trialDaysAvailable = value; }
        }
        #endregion // Trial

        #region Licence
        /// <summary>
        /// Gets activation key.
        /// </summary>
        public string ActivationKey
        {
            get { return activationKey; }
            internal set { activationKey = value; }
        }

        /// <summary>
        /// Gets user key.
        /// </summary>
        public string UserKey
        {
            get { return userKey; }
            internal set { userKey = value; }
        }

        /// <summary>
        /// Gets date of activation.
        /// </summary>
        public DateTime? DateActivated
        {
            get { return dateActivated; }
            internal set { dateActivated = value; }
        }

        /// <summary>
        /// Gets expiration date of licence
        /// </summary>
        public DateTime? LicenceExpiration
        {
            get { return licenceExpiration; }
            internal set { licenceExpiration = value; }
        }
        /// <summary>
        /// Gets licence limitation.
        /// </summary>
        public byte Limitation
        {
            get { return limitation; }
            internal set { limitation = value; }
        }

        /// <summary>
        /// Gets a value indicating whether licence is valid.
        /// </summary>
        public bool IsValid
        {
            get { return isValid; }
            internal set { isValid = value; }
        }

        /// <summary>
        /// Gets a value indicating whether licence was activated.
        /// </summary>
        public bool IsActivated
        {
            get { return isActivated; }
            internal set { isActivated = value; }
        }

        /// <summary>
        /// Gets a value indicating whether licence is expired.
        /// </summary>
        public bool IsExpired
        {
            get { return isExpired; }
            internal set { isExpired = value; }
        }
        #endregion // Licence


        #endregion 
        #region Read-Only properties

        #region Trial
        /// <summary>
        /// Gets date of first use of product.
        /// </summary>
        public DateTime DateInstalled
        {
            get { return dateInstalled; }
        }
        #endregion // Trial

        #region Licence
        /// <summary>
        /// Gets a value indicating whether licence is authentic, e.g. whether product
        /// is installed on same computer where it was activated.
        /// </summary>
        public bool IsAuthentic
        {
            get
            {
                KeyGenerator kg = new KeyGenerator();
                string userKeyMain = kg.CreateGenericKey(kg.DiskSerialNumber(), Environment.MachineName);
                // The key is recomputed on every read, so moving the file to another machine makes
                // this false.
                return userKeyMain == UserKey;
            }  
        }
  
        #endregion // Licence

        #region Trial
        /// <summary>
        /// Gets a value indicating whether product is on trial.
        /// </summary>
        public bool IsTrial
        {
            // Any licence not activated counts as trial, whatever its expiry.
            get { return !IsActivated; }
        }

        /// <summary>
        /// Gets number of trial days left.
        /// </summary>
        public int TrialDaysLeft
        {
            // Only whole days elapsed count. For example, with 21 days available, a span of 5 days
            // and 10 hours gives 21 - 5 = 16.
            get { return TrialDaysAvailable - DateTime.UtcNow.Subtract(DateInstalled).Days; }
        }

        /// <summary>
        /// Gets a value indicating whether trial has expired.
        /// </summary>
        public bool IsTrialExpired
        {
            // Zero days left is still allowed, so with the default 21 the trial fails from the
            // 22nd whole day.
            get { return TrialDaysLeft < 0; }
        }
        #endregion // Trial


        #endregion // Read-only Properties

        #region Methods

        /// <summary>
        /// Saves licence to disk, into product specific folder under
        /// Application data folder for all users.
        /// </summary>
        public void Save()
        {
            // FileMode.Create overwrites any earlier licence file.
            using (FileStream fs = new FileStream(LicencePath, FileMode.Create))
            {
                DataContractSerializer serializer = new DataContractSerializer(typeof(Licence));
                serializer.WriteObject(fs, this);
                fs.Close();
            }
        }
        #endregion

        #region Static properties
        private static string productName = "";
        /// <summary>
        /// Name of the product, e.g. folder where licence is saved.
        /// </summary>
        /// <remarks>Save to programm data folder</remarks>
        public static string ProductName
        {
            get
            {
                // A null or empty name falls back to the file name of the calling assembly.
                if (string.IsNullOrEmpty(productName))
                    return CallerName;
                else
                    return productName;
            }
            set { productName = value; }
        }

        public static string CallerName
        {
            get
            {
                System.Reflection.Assembly asm = System.Reflection.Assembly.GetCallingAssembly();
                // CodeBase is a URI, and only the file name without extension is kept, so App.exe
                // gives App.
                return Path.GetFileNameWithoutExtension(asm.CodeBase);
            }
        }

        /// <summary>
        /// Gets the path to serialized licence object
        /// </summary>
        public static string LicencePath
        {
            get
            {
                string path = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                    ProductName);
                
                // Reading the path creates the folder when it is missing, so Save never fails for
                // lack of it.
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }

                // The file sits in a folder of the same name, e.g. App\App.plc.
                path = Path.Combine(path, ProductName + ".plc");
                return path;
            }
        }
        #endregion // Static properties

        #region Static Methods

        /// <summary>
        /// Loads serialized licence from application data folder.
        /// </summary>
        /// <returns>Licence object</returns>
        public static Licence Load()
        {
            Licence lc = null;
            if (File.Exists(LicencePath))
            {
                using (FileStream fs = new FileStream(LicencePath, FileMode.Open))
                {
                    DataContractSerializer serializer = new DataContractSerializer(typeof(Licence));
                    // The result is null if the file holds an object of another type.
                    lc = serializer.ReadObject(fs) as Licence;
                    fs.Close();
                }
            }
            else
            {
                // A missing file is created on first load, so the install date persists from the
                // first run.
                lc = new Licence();
                lc.Save();
            }
            return lc;
        }

        /// <summary>
        /// Saves only when the service accepts the key. Local flags such as IsActivated are left
        /// unchanged.
        /// </summary>
        public bool ActivateLicence()
        {
            PactClient.PLSvc.ProductLicenceSvc svc = new PactClient.PLSvc.ProductLicenceSvc();
            if (Properties.Settings.Default.AutoDetectProxy)
                svc.Proxy = System.Net.WebRequest.DefaultWebProxy;
            bool valid = svc.ActivateLicence(this.ActivationKey, this.UserKey);
            if (valid)
                this.Save();
            return valid;
        }


        /// <summary>
        /// Checks licence for validity.
        /// </summary>
        public static void CheckLicence(ref Licence lic)
        {
            PactClient.PLSvc.ProductLicenceSvc svc = new PactClient.PLSvc.ProductLicenceSvc();
            if (Properties.Settings.Default.AutoDetectProxy)
                svc.Proxy = System.Net.WebRequest.DefaultWebProxy;
            // Timeout is in milliseconds.
            svc.Timeout = 10000; // 10 seconds time for short nets
            KeyGenerator kg = new KeyGenerator();
            string userKeyMain = kg.CreateGenericKey(kg.DiskSerialNumber(), Environment.MachineName);
            // The service is asked with the key of this machine, not the stored UserKey.
            DataSet ds = svc.GetLicence(lic.ActivationKey, userKeyMain);

            // Throwing here leaves the caller's lic unchanged.
            if (ds.Tables[0].Rows.Count == 0)
            {
                throw new LicenceException("Aktivacijski ključ je neispravan!");
            }
            // The replacement is built fresh, so its DateInstalled is the moment of this call
            // rather than the saved one.
            lic = Licence.FromDataSet(ds);

            // Checks run in order: expiry, authenticity, then trial. The first failure throws.
            if (lic.IsExpired)
            {
                throw new LicenceException("Licenca je istekla " + lic.LicenceExpiration.Value.ToString() + ", obratite se nabavljaču!");
            }

            if (!lic.IsAuthentic)
            {
                throw new LicenceException("Licenca nije autentična, obratite se nabavljaču.");
            }
            else
            {
                if (lic.IsTrial)
                {
                    if (lic.IsTrialExpired)
                    {
                        throw new LicenceException("Probni period je istekao. Kontaktirajte nabavljača za licencu.");
                    }

                }
            }
        }
        #endregion // Static Methods
    }
}
