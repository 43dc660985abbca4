using System;

namespace FDD_emu
{
    /// <summary>
    /// Přístup k sektorům obrazu diskety na kartě; DriveFactory pracuje jen přes tuto třídu
    /// </summary>
    abstract class VirtualFsIO
    {
        public abstract uint SectorOffset { get; set; }
        public abstract object Fat { get; set; }

        public abstract void writeBootSect();
        public abstract Byte[] readBootSect();
        public abstract void writeFatTable();
        public abstract void writeRootDirectories();
        public abstract void copySectors(int odkud, int kolik);
        public abstract byte[] readFatSectors();
        public abstract byte[] readRootDirSectors();
        public abstract byte[] readDataSectors();
        public abstract void writeRawData(Byte[] buf);
        public abstract void readRawData(byte[] buf);
    }
}
