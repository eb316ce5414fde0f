// Stand-in for WMI: Mono's System.Management throws NotImplementedException on every query.
// Only the members that PactClient.KeyGenerator calls. It answers the logical disk's
// VolumeSerialNumber from this machine's root file system id (statvfs f_fsid).
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace System.Management
{
    public class ManagementObject
    {
        private readonly string path;
        private readonly Dictionary<string, object> properties = new Dictionary<string, object>();

        public ManagementObject(string path)
        {
            this.path = path;
        }

        public object this[string propertyName]
        {
            get { return this.properties[propertyName]; }
        }

        public void Get()
        {
            if (!this.path.StartsWith("win32_logicaldisk", StringComparison.OrdinalIgnoreCase))
                throw new NotSupportedException(this.path);

            ulong[] buf = new ulong[14];
            if (statvfs("/", buf) != 0)
                throw new InvalidOperationException("statvfs / failed: " + Marshal.GetLastWin32Error());
            // f_fsid is the ninth field of struct statvfs on 64-bit Linux.
            this.properties["VolumeSerialNumber"] = ((uint)(buf[8] ^ (buf[8] >> 32))).ToString("X8");
        }

        [DllImport("libc", SetLastError = true)]
        private static extern int statvfs(string path, [Out] ulong[] buf);
    }
}
