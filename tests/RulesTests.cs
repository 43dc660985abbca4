/*
 * Checks Logger output to a text box, a status label and a file. It also checks the boot sectors
 * built by FAT16 and FAT12, how Fat12DirFactory reads directory entries, refuses loops and
 * overlong files and joins long names, and two CRC routines against known values. The assembly
 * attribute turns off parallel runs for the whole test assembly, so static state such as Logger
 * and the shared serial line is never used by two tests at once.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FDD_emu
{
    public class RulesTests
    {
        [Fact]
        public void LogReachesTextBoxStatusLabelAndFile()
        {
            TextBox textBox = new TextBox();
            ToolStripStatusLabel label = new ToolStripStatusLabel();
            Logger.addTextBox(textBox);
            Logger.setToolStripStatusLabel(label);
            Logger.addMessage("zprava do logu", false);
            // The text box line ends with a tab, the message and a newline, while the status label
            // gets only the bare message.
            Assert.EndsWith("\tzprava do logu" + Environment.NewLine, textBox.Text);
            Assert.Equal("zprava do logu", label.Text);

            string soubor = Path.GetTempFileName();
            Logger.setFileName(soubor);
            Logger.logToFile("prvni");
            Logger.logToFile("druhy");
            // GetTempFileName leaves an empty file, so getting two lines back means logToFile
            // appends rather than overwrites.
            Assert.Equal(new[] { "prvni", "druhy" }, File.ReadAllLines(soubor));
        }

        [Fact]
        public void BootSectorFieldsForFat16AndFat12()
        {
            byte[] boot16 = new FAT16().makeHlavniBootSector();
            // Offsets 19-20 hold the 16-bit total sector count and offset 32 holds the 32-bit one.
            // FAT16 fills only the 32-bit field.
            Assert.Equal(0, boot16[19] | boot16[20]);
            Assert.Equal(306033, BitConverter.ToInt32(boot16, 32));

            byte[] boot12 = new FAT12().makeHlavniBootSector();
            // The 16-bit field is read little-endian. 2880 fits in 16 bits, so FAT12 uses this
            // field and leaves the 32-bit one at 0.
            Assert.Equal(2880, boot12[19] | boot12[20] << 8);
            Assert.Equal(0, BitConverter.ToInt32(boot12, 32));
            Assert.Equal(0x55, boot12[510]);
            Assert.Equal(0xAA, boot12[511]);
        }

        [Fact]
        public void BootSectorRefusesLabelNotElevenCharacters()
        {
            FAT12 fat = new FAT12();
            // Six characters, against the eleven that the volume label field takes.
            fat.VolumeLabel = "KRATKY";
            Assert.Throws<Exception>(() => fat.makeHlavniBootSector());
        }

        /// <summary>
        /// The FAT bytes unpack to FAT12 entries 0xFF0, 0xFFF, 0xFFF and 0x000. Entry 2 marks the
        /// end of a chain, so cluster 2 is a chain of one 512-byte cluster.
        /// </summary>
        private static Fat12DirFactory adresarSeZaznamem(byte atributy, ushort cluster, uint delka, byte[] data)
        {
            FATDirEntry f = new FATDirEntry();
            f.FileName = "ZAZNAM  ";
            f.Extension = "   ";
            f.Atributy = atributy;
            f.PrvniCluster = cluster;
            f.DelkaSouboruVBajtech = delka;
            byte[] root = new byte[512];
            f.makeDirectoryEntry(root);

            Fat12DirFactory dirFactory = new Fat12DirFactory();
            dirFactory.FATClustery = new byte[] { 0xF0, 0xFF, 0xFF, 0xFF, 0x0F, 0x00 };
            dirFactory.RootDirClustery = root;
            dirFactory.DataClustery = data;
            return dirFactory;
        }

        [Fact]
        public void DirFactoryRefusesDirectoryLoopAndTooLongFile()
        {
            // Adresar v clusteru 2 obsahuje adresar, ktery ukazuje zpet na cluster 2
            byte[] data = new byte[4 * 512];
            // Puts the entry of a directory that points at cluster 2 into cluster 2 itself, at
            // byte 2*512, since data is addressed by cluster number. Reading from the root then
            // reaches cluster 2 a second time.
            Array.Copy(adresarSeZaznamem(0x10, 2, 0, null).RootDirClustery, 0, data, 2 * 512, 32);
            Exception smycka = Assert.Throws<Exception>(() => adresarSeZaznamem(0x10, 2, 0, data).getListFromByteField());
            Assert.Contains("jiz nacteny adresar", smycka.Message);

            // A 2049-byte file in a single 512-byte cluster, longer even than the whole 2048-byte
            // data area.
            Exception delka = Assert.Throws<Exception>(() => adresarSeZaznamem(0x20, 2, 4 * 512 + 1, data).getListFromByteField());
            Assert.Contains("chybná délka souboru", delka.Message);
        }

        [Fact]
        public void DirectoryEntryKeepsShortNameDatesAndLongName()
        {
            // Jmeno kratsi nez 8 znaku bez pripony, zmena 17.5.2024 14:37:52
            FATDirEntry f = new FATDirEntry();
            f.FileName = "ZAZNAM";
            f.Extension = "";
            f.Atributy = 0x20;
            f.DatumCasPosledniZmeny = new DateTime(2024, 5, 17, 14, 37, 52);
            byte[] zaznam = new byte[32];
            f.makeDirectoryEntry(zaznam);
            // The FAT time packs hour<<11, minute<<5 and seconds/2, so 52 s is stored as 26.
            Assert.Equal(14 << 11 | 37 << 5 | 26, BitConverter.ToUInt16(zaznam, 22));
            // The FAT date packs (year-1980)<<9, month<<5 and day, so 2024 is stored as 44.
            Assert.Equal(44 << 9 | 5 << 5 | 17, BitConverter.ToUInt16(zaznam, 24));
            // Vytvoreni 1.2.2023 10:20:30,5
            zaznam[13] = 50;
            BitConverter.GetBytes((ushort)(10 << 11 | 20 << 5 | 15)).CopyTo(zaznam, 14);
            BitConverter.GetBytes((ushort)(43 << 9 | 2 << 5 | 1)).CopyTo(zaznam, 16);

            // 59 znaku dlouheho jmena zabere 5 zaznamu, za znakem 0 je vypln 0xFFFF
            string dlouhe = "Velmi dlouhe jmeno souboru, ktery potrebuje pet zaznamu.txt";
            // Five entries hold 13 UTF-16 characters each, 65 in all: the 59 name characters, the
            // 0 terminator and five 0xFFFF fillers.
            byte[] jmeno = Enumerable.Repeat((byte)0xFF, 5 * 26).ToArray();
            Encoding.Unicode.GetBytes(dlouhe + "\0").CopyTo(jmeno, 0);
            // Byte offsets of the 13 character slots inside one long-name entry.
            int[] pozice = { 1, 3, 5, 7, 9, 14, 16, 18, 20, 22, 24, 28, 30 };
            byte[] root = new byte[512];
            for (int k = 0; k < 5; k++)
            {
                // Long-name entries lie in reverse order. The first has sequence 5 with the
                // last-part flag, 0x45, and holds characters 52 to 64. The fifth has 1 and holds
                // characters 0 to 12.
                root[k * 32] = (byte)((5 - k) | (k == 0 ? 0x40 : 0));
                root[k * 32 + 11] = 0x0F;
                for (int c = 0; c < 13; c++)
                {
                    root[k * 32 + pozice[c]] = jmeno[(4 - k) * 26 + 2 * c];
                    root[k * 32 + pozice[c] + 1] = jmeno[(4 - k) * 26 + 2 * c + 1];
                }
            }
            zaznam.CopyTo(root, 5 * 32);

            Fat12DirFactory dirFactory = new Fat12DirFactory();
            dirFactory.RootDirClustery = root;
            dirFactory.getListFromByteField();
            // Single requires the five long-name entries to be folded into one read entry.
            FATDirEntry precteny = dirFactory.DirEntry.Podadresare.Single();
            Assert.Equal(dlouhe, precteny.LongFileName);
            // The time 14:37:52 is expected to be dropped, leaving only the date.
            Assert.Equal(new DateTime(2024, 5, 17), precteny.DatumCasPosledniZmeny);
            Assert.Equal(new DateTime(2023, 2, 1, 10, 20, 30, 500), precteny.DatumCasVytvoreni);
        }

        [Fact]
        public void CrcMatchesKnownValues()
        {
            // CMD0 karty SD: 40 00 00 00 00 ma CRC7 0x4A, CRC-16/CCITT (XMODEM) "123456789" je 0x31C3
            Assert.Equal(0x4A, new Crc7().CRC7_get(new byte[] { 0x40, 0, 0, 0, 0, 0xFF }, 5));
            Crc16Ccitt crc = new Crc16Ccitt(Crc16Ccitt.InitialCrcValue.Zeros);
            Assert.Equal(0x31C3, crc.ComputeChecksum(System.Text.Encoding.ASCII.GetBytes("123456789")));
        }
    }
}
