using System;
using Xunit;

namespace FDD_emu
{
    /// <summary>
    /// LineIO a FsIO_RS232 proti zastupci zarizeni na portu FDD_EMU_PORT (test.sh)
    /// </summary>
    public class LineTests
    {
        internal static LineIO linka = new LineIO(Environment.GetEnvironmentVariable("FDD_EMU_PORT"), 115200);

        internal static byte[] vzorek(int seminko)
        {
            byte[] data = new byte[512];
            new Random(seminko).NextBytes(data);
            return data;
        }

        [Fact]
        public void PingRaisesPong()
        {
            bool pong = false;
            EventHandler handler = (s, e) => pong = true;
            linka.PongReceived += handler;
            linka.sendPing();
            linka.PongReceived -= handler;
            Assert.True(pong);
        }

        [Fact]
        public void WrittenSectorReadsBack()
        {
            byte[] precteno = new byte[512];
            linka.writeSector(vzorek(1), 5000);
            linka.readSector(precteno, 5000);
            Assert.Equal(vzorek(1), precteno);
        }

        [Fact]
        public void CopySectorsCopiesToSectorOffset()
        {
            linka.writeSector(vzorek(2), 6000);
            linka.writeSector(vzorek(3), 6001);
            FsIO_RS232 fsIO = new FsIO_RS232();
            fsIO.LineIo = linka;
            fsIO.SectorOffset = 7000;
            fsIO.copySectors(6000, 2);

            byte[] precteno = new byte[512];
            linka.readSector(precteno, 7000);
            Assert.Equal(vzorek(2), precteno);
            linka.readSector(precteno, 7001);
            Assert.Equal(vzorek(3), precteno);
        }

        [Fact]
        public void CommandWithoutDeviceTimesOut()
        {
            LineIO mrtva = new LineIO(Environment.GetEnvironmentVariable("FDD_EMU_DEADPORT"), 115200);
            Exception chyba = Assert.Throws<Exception>(() => mrtva.sendCmd(LineIO.CMD_PING, null));
            Assert.Equal("Čtení ze zařízení vytimeoutovalo", chyba.Message);
        }
    }
}
