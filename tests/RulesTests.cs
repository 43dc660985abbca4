using System;
using System.IO;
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
            Assert.EndsWith("\tzprava do logu" + Environment.NewLine, textBox.Text);
            Assert.Equal("zprava do logu", label.Text);

            string soubor = Path.GetTempFileName();
            Logger.setFileName(soubor);
            Logger.logToFile("prvni");
            Logger.logToFile("druhy");
            Assert.Equal(new[] { "prvni", "druhy" }, File.ReadAllLines(soubor));
        }

        [Fact]
        public void BootSectorFieldsForFat16AndFat12()
        {
            byte[] boot16 = new FAT16().makeHlavniBootSector();
            Assert.Equal(0, boot16[19] | boot16[20]);
            Assert.Equal(306033, BitConverter.ToInt32(boot16, 32));

            byte[] boot12 = new FAT12().makeHlavniBootSector();
            Assert.Equal(2880, boot12[19] | boot12[20] << 8);
            Assert.Equal(0, BitConverter.ToInt32(boot12, 32));
            Assert.Equal(0x55, boot12[510]);
            Assert.Equal(0xAA, boot12[511]);
        }

        [Fact]
        public void BootSectorRefusesLabelNotElevenCharacters()
        {
            FAT12 fat = new FAT12();
            fat.VolumeLabel = "KRATKY";
            Assert.Throws<Exception>(() => fat.makeHlavniBootSector());
        }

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
            Array.Copy(adresarSeZaznamem(0x10, 2, 0, null).RootDirClustery, 0, data, 2 * 512, 32);
            Exception smycka = Assert.Throws<Exception>(() => adresarSeZaznamem(0x10, 2, 0, data).getListFromByteField());
            Assert.Contains("jiz nacteny adresar", smycka.Message);

            Exception delka = Assert.Throws<Exception>(() => adresarSeZaznamem(0x20, 2, 4 * 512 + 1, data).getListFromByteField());
            Assert.Contains("chybná délka souboru", delka.Message);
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
