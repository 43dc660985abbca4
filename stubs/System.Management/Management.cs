using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace System.Management
{
    /// <summary>
    /// Stand-in for Windows' WMI, used where the OS is not Windows: the types and members that
    /// FlashDisk calls, evaluating its WQL against a plain-text description of the machine's
    /// disks in the file that FDD_EMU_WMI names. One object a line, tab-separated: the class,
    /// then Property=Value pairs; a property named after another class links the object to the
    /// object of that class whose DeviceID it holds (a partition to its disk drive, a logical
    /// disk to its partition), as ASSOCIATORS OF follows it. Lines starting with # are skipped.
    /// </summary>
    public class ManagementObjectSearcher
    {
        private string dotaz;

        public ManagementObjectSearcher(string queryString)
        {
            this.dotaz = queryString;
        }

        public ManagementObjectCollection Get()
        {
            string soubor = Environment.GetEnvironmentVariable("FDD_EMU_WMI");
            List<ManagementObject> objekty = (soubor != null && File.Exists(soubor) ? File.ReadAllLines(soubor) : new string[0])
                .Where(r => r.Trim().Length > 0 && !r.StartsWith("#"))
                .Select(r => new ManagementObject(r.Split('\t'))).ToList();

            // SELECT ... FROM Trida WHERE Vlastnost='hodnota'
            Match m = Regex.Match(dotaz, @"^SELECT .+ FROM (\w+) WHERE (\w+)\s*=\s*'(.*)'$");
            if (m.Success)
                return new ManagementObjectCollection(objekty.Where(o => o.Trida == m.Groups[1].Value && (string)o[m.Groups[2].Value] == m.Groups[3].Value));

            // ASSOCIATORS OF {Trida.Vlastnost='hodnota'} WHERE AssocClass = ...
            m = Regex.Match(dotaz, @"^ASSOCIATORS OF \{(\w+)\.(\w+)='(.*)'\}");
            if (m.Success)
                return new ManagementObjectCollection(objekty.Where(o => (string)o[m.Groups[1].Value] == m.Groups[3].Value));

            throw new NotSupportedException("Dotaz neni podporovan: " + dotaz);
        }
    }

    public class ManagementObjectCollection : IEnumerable
    {
        private List<ManagementObject> objekty;

        internal ManagementObjectCollection(IEnumerable<ManagementObject> objekty)
        {
            this.objekty = objekty.ToList();
        }

        public int Count
        {
            get { return objekty.Count; }
        }

        public IEnumerator GetEnumerator()
        {
            return objekty.GetEnumerator();
        }
    }

    public class ManagementObject
    {
        internal string Trida;
        private Dictionary<string, string> vlastnosti = new Dictionary<string, string>();

        internal ManagementObject(string[] pole)
        {
            Trida = pole[0];
            foreach (string p in pole.Skip(1))
            {
                int i = p.IndexOf('=');
                vlastnosti[p.Substring(0, i)] = p.Substring(i + 1);
            }
        }

        public object this[string propertyName]
        {
            get
            {
                string hodnota;
                return vlastnosti.TryGetValue(propertyName, out hodnota) ? hodnota : null;
            }
        }
    }
}
