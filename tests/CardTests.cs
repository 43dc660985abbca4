/*
 * Checks the card layout end to end. Each test formats disk images through DriveFactory and
 * FsIO_RS232 over the LineIO shared from LineTests, wired as Form1 wires them, then reads sectors
 * back over the line to check what landed where. xUnit makes a new instance per test, so fsIO and
 * driveFactory are fresh while the line is shared. Each test formats first and does not rely on
 * earlier card contents.
 */
using System;
using System.Linq;
using Xunit;

namespace FDD_emu
{
    /// <summary>
    /// Rozlozeni karty: DriveFactory, FsIO_RS232 a LineIO spojene jako ve Form1, proti zastupci zarizeni
    /// </summary>
    public class CardTests
    {
        private LineIO linka = LineTests.linka;
        private FsIO_RS232 fsIO = new FsIO_RS232();
        private DriveFactory driveFactory = new DriveFactory();

        public CardTests()
        {
            fsIO.LineIo = linka;
            driveFactory.FsIO = fsIO;
        }

        /// <summary>
        /// Same steps as Form1's format button, without the progress bar.
        /// </summary>
        private void naformatuj(int pocet)
        {
            Floppy[] diskety = new Floppy[pocet];
            for (int i = 0; i < pocet; i++)
            {
                diskety[i] = new Floppy();
                diskety[i].CisloDiskety = i;
                diskety[i].TypDiskety = (int)DriveFactory.FLOPPY_2880;
                diskety[i].Fat = new FAT12();
            }
            driveFactory.SeznamDisket = diskety;
            driveFactory.makeDrive(pocet);
        }

        private byte[] sektor(uint adresa)
        {
            byte[] buf = new byte[512];
            linka.readSector(buf, adresa);
            return buf;
        }

        [Fact]
        public void FormatThenReadList()
        {
            naformatuj(3);
            Floppy[] seznam = driveFactory.readSeznamDisket();
            for (int i = 0; i < 3; i++)
            {
                // Formatting gives disk i the serial 1000+i and this fixed label.
                Assert.Equal((uint)(1000 + i), seznam[i].Fat.VolumeSerialNum);
                Assert.Equal("FDD emulat.", seznam[i].Fat.VolumeLabel);
                Assert.Equal((int)DriveFactory.FLOPPY_2880, seznam[i].TypDiskety);
            }
            byte[] cfg = sektor(DriveFactory.DRIVE_CFG_SECTOR_NUMBER);
            // Only bytes 0, 1 and 3 of the configuration sector are checked.
            Assert.Equal(new byte[] { 170, 170, 1 }, new[] { cfg[0], cfg[1], cfg[3] });
        }

        [Fact]
        public void ActivateThenSaveBack()
        {
            naformatuj(3);
            driveFactory.makeDriveActive(driveFactory.SeznamDisket[1]);
            // Activation copies disk 1 into slot 0. Offset 39 of a FAT12 boot sector holds the
            // volume serial, so 1001 is read there.
            Assert.Equal(1001, BitConverter.ToInt32(sektor(0), 39));

            linka.writeSector(LineTests.vzorek(4), 100);
            driveFactory.saveDrive(driveFactory.SeznamDisket[2]);
            // Saving writes the active slot into disk 2's slot, (2+1)*0xb40 sectors in, so sector
            // 100 of slot 0 lands at 3*0xb40+100.
            Assert.Equal(LineTests.vzorek(4), sektor(3 * 0xb40 + 100));
        }

        private static void nastavFat12(byte[] fat, int n, int hodnota)
        {
            // FAT12 packs two 12-bit entries into three bytes. For n=2 and value 3, i=3, so
            // fat[3]=0x03 and the low nibble of fat[4] becomes 0. For n=3 and 0xFFF, the high
            // nibble of fat[4] becomes F and fat[5]=0xFF.
            int i = n * 3 / 2;
            if ((n & 1) == 0)
            {
                fat[i] = (byte)hodnota;
                fat[i + 1] = (byte)((fat[i + 1] & 0xF0) | (hodnota >> 8));
            }
            else
            {
                fat[i] = (byte)((fat[i] & 0x0F) | (hodnota << 4));
                fat[i + 1] = (byte)(hodnota >> 4);
            }
        }

        /// <summary>
        /// Builds a 32-byte entry with space-padded 8.3 name parts and copies it into directory
        /// slot index.
        /// </summary>
        private static void zaznam(byte[] buf, int index, string jmeno, string pripona, byte atributy, ushort cluster, uint delka)
        {
            FATDirEntry f = new FATDirEntry();
            f.FileName = jmeno.PadRight(8);
            f.Extension = pripona.PadRight(3);
            f.Atributy = atributy;
            f.PrvniCluster = cluster;
            f.DelkaSouboruVBajtech = delka;
            byte[] ent = new byte[32];
            f.makeDirectoryEntry(ent);
            ent.CopyTo(buf, index * 32);
        }

        [Fact]
        public void ShowFilesOfImage()
        {
            naformatuj(1);
            // Disk 0's layout as the test uses it: FAT at slot+6, root after two 9-sector FATs,
            // data 32 sectors after the root. Cluster n sits at data+n-2.
            uint slot = 0xb40, root = slot + 6 + 2 * 9, data = root + 32;

            // SOUBOR.TXT: clustery 2 a 3, dlouhy soubor: cluster 4, ADRESAR: cluster 5, VNITRNI.TXT: cluster 6
            byte[] fat = new FAT12().makeFatTable();
            nastavFat12(fat, 2, 3);
            foreach (int n in new[] { 3, 4, 5, 6 }) nastavFat12(fat, n, 0xFFF);
            // The first FAT sector is enough to hold clusters 2 to 6.
            linka.writeSector(fat.Take(512).ToArray(), slot + 6);

            byte[] rootDir = new byte[512];
            zaznam(rootDir, 1, "SOUBOR", "TXT", 0x20, 2, 600);
            string dlouhe = "Dlouhy soubor";
            int[] pozice = { 1, 3, 5, 7, 9, 14, 16, 18, 20, 22, 24, 28, 30 };
            // VFAT long-name entry in slot 2. 0x41 is sequence 1 with the last-entry flag,
            // attribute 0x0F marks it, and pozice are the offsets of the low bytes of its 13
            // UTF-16 characters.
            rootDir[64] = 0x41;
            rootDir[64 + 11] = 0x0F;
            for (int i = 0; i < 13; i++) rootDir[64 + pozice[i]] = (byte)dlouhe[i];
            // The short entry after the long-name entry, which the expected list shows by its long
            // name.
            zaznam(rootDir, 3, "DLOUHY~1", "", 0x20, 4, 5);
            zaznam(rootDir, 4, "ADRESAR", "", 0x10, 5, 0);
            linka.writeSector(rootDir, root);

            // Bytes 0 to 255 repeated. SOUBOR.TXT spans clusters 2 and 3, chained in the FAT, so
            // it reads back as the first 600 bytes.
            byte[] obsah = Enumerable.Range(0, 1024).Select(i => (byte)i).ToArray();
            linka.writeSector(obsah.Take(512).ToArray(), data);
            linka.writeSector(obsah.Skip(512).ToArray(), data + 1);
            linka.writeSector(obsah.Take(512).ToArray(), data + 2);
            byte[] podadresar = new byte[512];
            zaznam(podadresar, 0, "VNITRNI", "TXT", 0x20, 6, 10);
            linka.writeSector(podadresar, data + 3);
            linka.writeSector(obsah.Take(512).ToArray(), data + 4);

            // readFloppy supplies the disk's Fat. The rest repeats Form1's Files button with the
            // slot offset set directly.
            Floppy disketa = driveFactory.readFloppy(0);
            fsIO.Fat = disketa.Fat;
            fsIO.SectorOffset = slot;
            Fat12DirFactory dirFactory = new Fat12DirFactory();
            dirFactory.FATClustery = fsIO.readFatSectors();
            dirFactory.RootDirClustery = fsIO.readRootDirSectors();
            dirFactory.DataClustery = fsIO.readDataSectors();
            dirFactory.getListFromByteField();

            FATDirEntry[] polozky = dirFactory.DirEntry.Podadresare;
            // Directories come out with a "[DIR]" prefix, in directory order.
            Assert.Equal(new[] { "SOUBOR.TXT", "Dlouhy soubor", "[DIR]ADRESAR" }, polozky.Select(p => p.ToString()));
            Assert.Equal(obsah.Take(600), polozky[0].ObsahSouboru);
            Assert.Equal("VNITRNI.TXT", polozky[2].Podadresare.Single().ToString());
            Assert.Equal(obsah.Take(10), polozky[2].Podadresare.Single().ObsahSouboru);
        }
    }
}
