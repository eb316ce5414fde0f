using System;
using System.Management;
using System.Security.Cryptography;
using System.Text;

namespace PactClient
{
    /// <summary>
    /// Creates the user key that ties a licence to this computer.
    /// </summary>
    public class KeyGenerator
    {
        #region Methods

        /// <summary>
        /// Gets serial number of the system disk.
        /// </summary>
        /// <returns>Volume serial number read through WMI</returns>
        public string DiskSerialNumber()
        {
            ManagementObject disk = new ManagementObject("win32_logicaldisk.deviceid=\"c:\"");
            disk.Get();
            return disk["VolumeSerialNumber"].ToString();
        }

        /// <summary>
        /// Creates user key from disk serial number and machine name.
        /// </summary>
        /// <param name="diskSerial">Serial number of the system disk.</param>
        /// <param name="machineName">Name of the computer.</param>
        /// <returns>User key, ten hexadecimal pairs</returns>
        public string CreateGenericKey(string diskSerial, string machineName)
        {
            byte[] hash;
            using (SHA256 sha = SHA256.Create())
            {
                hash = sha.ComputeHash(Encoding.UTF8.GetBytes(diskSerial + "|" + machineName.ToUpper()));
            }

            return BitConverter.ToString(hash, 0, 10);
        }
        #endregion
    }
}
