using System.Management;

namespace FDD_emu
{
    /// <summary>
    /// Třída reprezentuje Floppy disk
    /// </summary>
    class FD
    {
        /// <summary>
        /// A plain data holder. The fields are filled in by the code that creates it.
        /// </summary>
        public string deviceID;
        public string caption;
        public string name;
    }
}
