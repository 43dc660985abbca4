/*
 * Keeps many FAT12 floppy images on one drive in fixed 2880-sector slots after an active slot 0,
 * and reads them back, all through one VirtualFsIO whose SectorOffset each step sets before
 * reading or writing. makeDrive formats the listed images with writeFloppy and then marks a config
 * sector; readSeznamDisket rebuilds the list from each slot's boot sector. makeDriveActive and
 * saveDrive copy a whole slot to and from slot 0. Both properties throw when read before being
 * set, so FsIO must be assigned before any call.
 */
namespace FDD_emu
{
    using System;

    /// <summary>
    /// Carries the zero-based number of the image that an event reports.
    /// </summary>
    public class DriveFactoryEventArgs : EventArgs
    {
        private uint cisloDiskety;

        public DriveFactoryEventArgs(uint cisloDiskety)
        {
            this.CisloDiskety = cisloDiskety;
        }

        public uint CisloDiskety
        {
            get
            {
                return this.cisloDiskety;
            }
            set
            {
                this.cisloDiskety = value;
            }
        }
    }

    internal class DriveFactory
    {
        public static uint FLOPPY_1440 = 0;
        public static uint FLOPPY_1440_CELKEM_SEKTORU = 0x5a0;
        public static uint FLOPPY_1440_SEKTORU_TRACK = 9;
        public static uint FLOPPY_2880 = 1;
        public static uint FLOPPY_2880_CELKEM_SEKTORU = 0xb40;
        public static uint FLOPPY_2880_SEKTORU_TRACK = 0x12;
        public static uint DRIVE_CFG_SECTOR_NUMBER = 0x47b80;
        public static uint DRIVE_MARK_EMU = 170;
        public static uint DRIVE_MARK_ONE = 0;
        public static uint DRIVE_MARK_TWO = 1;
        public static uint DRIVE_LAST_FLOPPY = 2;
        public static uint DRIVE_IS_CARD_FORMATTED = 3;
        private Floppy[] seznamDisket = null;
        private VirtualFsIO fsIO = null;

        public Floppy[] SeznamDisket
        {
            get
            {
                if (this.seznamDisket == null)
                {
                    throw new Exception("Chybi pole seznamDisket[]");
                }
                return this.seznamDisket;
            }
            set
            {
                this.seznamDisket = value;
            }
        }

        public VirtualFsIO FsIO
        {
            get
            {
                if (this.fsIO == null)
                {
                    throw new Exception("chybi fatFactory");
                }
                return this.fsIO;
            }
            set
            {
                this.fsIO = value;
            }
        }

        public event DfEventHandler FloppyFormatted;

        public event DfEventHandler FormatDone;

        public event DfEventHandler DisketaPrectena;

        public void makeDrive(int nFloppies)
        {
            // SeznamDisket must hold at least nFloppies entries; each image gets serial number
            // 1000 plus its index, so image 5 gets 1005, and FloppyFormatted fires once its slot
            // is written.
            for (uint i = 0; i < nFloppies; i++)
            {
                this.SeznamDisket[i].Fat.VolumeSerialNum = i + 0x3e8;
                this.writeFloppy(this.SeznamDisket[i]);
                if (this.FloppyFormatted != null)
                {
                    this.FloppyFormatted(this, new DriveFactoryEventArgs(i));
                }
            }
            // The config sector is marked only after every image is written, and FormatDone then
            // fires with null arguments.
            this.markDriveAsFormatted();
            if (this.FormatDone != null)
            {
                this.FormatDone(this, null);
            }
        }

        public void writeFloppy(Floppy disketa)
        {
            // Setting FsIO.Fat first gives the three write calls this image's geometry;
            // SectorOffset is shared state, so it is set again before each write.
            this.FsIO.Fat = disketa.Fat;
            // Each image slot is 0xb40 (2880) sectors, the 2.88 MB size, even for 1.44 MB images;
            // slot 0 is the active image, so image 3 lives in slot 4 and starts at sector 11520.
            uint zacatekSlotu = (uint) ((disketa.CisloDiskety + 1) * FLOPPY_2880_CELKEM_SEKTORU);
            this.FsIO.SectorOffset = zacatekSlotu;
            this.FsIO.writeBootSect();
            for (int i = 0; i < disketa.Fat.PocetFatTabulek; i++)
            {
                // FAT copy i follows the reserved sectors; with 6 reserved sectors and 9 per FAT,
                // copy 1 starts 15 sectors into the slot.
                this.FsIO.SectorOffset = zacatekSlotu + (uint) i * disketa.Fat.PocetSektoruProFAT + disketa.Fat.PocetRezervovanychSektoruPredFat;
                this.FsIO.writeFatTable();
            }
            // The root directory follows the last FAT copy: 6 + 2 * 9 = 24 sectors into the slot.
            this.FsIO.SectorOffset = zacatekSlotu + disketa.Fat.PocetRezervovanychSektoruPredFat + disketa.Fat.PocetFatTabulek * disketa.Fat.PocetSektoruProFAT;
            this.FsIO.writeRootDirectories();
        }

        public Floppy[] readSeznamDisket()
        {
            // Always reads 100 slots, replacing any previous list, and raises DisketaPrectena
            // after each one.
            this.seznamDisket = new Floppy[100];
            for (uint i = 0; i < 100; i++)
            {
                this.seznamDisket[i] = this.readFloppy(i);
                if (this.DisketaPrectena != null)
                {
                    this.DisketaPrectena(this, new DriveFactoryEventArgs(i));
                }
            }
            return this.seznamDisket;
        }

        public Floppy readFloppy(uint n)
        {
            Floppy floppy = new Floppy();
            this.FsIO.SectorOffset = FLOPPY_2880_CELKEM_SEKTORU * (n + 1);
            byte[] buf = this.FsIO.readBootSect();
            FAT12 fat = new FAT12();
            // Fields follow the standard FAT boot sector and are little-endian: 2-byte values at
            // 0x0E (reserved), 0x13 (total) and 0x16 (per FAT), and a 4-byte hidden-sector count
            // at 0x1C.
            fat.PocetRezervovanychSektoruPredFat = buf[14] | ((uint) buf[15] << 8);
            fat.PocetSektoruCelkem = buf[0x13] | ((uint) buf[20] << 8);
            fat.PocetSektoruProFAT = buf[0x16] | ((uint) buf[0x17] << 8);
            fat.PocetSektoruPredBootSect = buf[0x1c] | ((uint) buf[0x1d] << 8) | ((uint) buf[30] << 0x10) | ((uint) buf[0x1f] << 0x18);
            // The data area takes the total less the reserved sectors, hidden sectors, two FATs
            // and a 0x20-sector root; 2880 - 6 - 0 - 18 - 32 = 2824.
            fat.PocetSektoruProData = fat.PocetSektoruCelkem - fat.PocetRezervovanychSektoruPredFat - fat.PocetSektoruPredBootSect - 2 * fat.PocetSektoruProFAT - 0x20;
            fat.PocetFatTabulek = buf[0x10];
            // The serial number is 4 bytes at 0x27 and the root entry count 2 bytes at 0x11; the
            // label (11 bytes at 0x2B) and file system type (8 bytes at 0x36) are copied byte for
            // byte into chars, padding included.
            fat.VolumeSerialNum = buf[0x27] | ((uint) buf[40] << 8) | ((uint) buf[0x29] << 0x10) | ((uint) buf[0x2a] << 0x18);
            fat.PocetRootZaznamu = ((uint) buf[0x12] << 8) | buf[0x11];
            fat.TypMedia = buf[0x15];
            fat.PocetHlavicek = buf[0x1a];
            char[] chArray = new char[11];
            for (uint i = 0; i < 11; i++)
            {
                chArray[i] = (char) buf[0x2b + i];
            }
            fat.VolumeLabel = new string(chArray);
            chArray = new char[8];
            for (uint j = 0; j < 8; j++)
            {
                chArray[j] = (char) buf[0x36 + j];
            }
            fat.TypFS = new string(chArray);
            floppy.Fat = fat;
            floppy.CisloDiskety = (int) n;
            // Any total other than 2880 sectors, including a blank slot, is reported as a 1.44 MB
            // image.
            floppy.TypDiskety = fat.PocetSektoruCelkem == FLOPPY_2880_CELKEM_SEKTORU ? ((int) FLOPPY_2880) : ((int) FLOPPY_1440);
            return floppy;
        }

        public void makeDriveActive(Floppy disketa)
        {
            // makeDriveActive and saveDrive differ only in which position goes into SectorOffset
            // and which is passed to copySectors; both copy a full 2880-sector slot, even for a
            // 1.44 MB image.
            this.FsIO.SectorOffset = 0;
            this.FsIO.copySectors((int) ((disketa.CisloDiskety + 1) * FLOPPY_2880_CELKEM_SEKTORU), (int) FLOPPY_2880_CELKEM_SEKTORU);
        }

        public void saveDrive(Floppy disketa)
        {
            this.FsIO.SectorOffset = (uint) ((disketa.CisloDiskety + 1) * FLOPPY_2880_CELKEM_SEKTORU);
            this.FsIO.copySectors(0, (int) FLOPPY_2880_CELKEM_SEKTORU);
        }

        private void markDriveAsFormatted()
        {
            // The 512-byte config sector is read first so that only bytes 0, 1 and 3 change: bytes
            // 0 and 1 get 170 and byte 3 gets 1.
            byte[] buffer = new byte[0x200];
            this.FsIO.SectorOffset = DRIVE_CFG_SECTOR_NUMBER;
            this.FsIO.readRawData(buffer);
            buffer[DRIVE_MARK_ONE] = (byte) DRIVE_MARK_EMU;
            buffer[DRIVE_MARK_TWO] = (byte) DRIVE_MARK_EMU;
            buffer[DRIVE_IS_CARD_FORMATTED] = 1;
            this.FsIO.writeRawData(buffer);
        }
    }
}
