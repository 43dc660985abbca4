/*
 * Runs LineIO and FsIO_RS232 against serial ports named in environment variables. Most tests share
 * one LineIO to a device that stores sectors, one test plays the device itself on a second port,
 * and one uses a port where nothing answers. Each test writes its own sectors (5000, 6000 to 7001,
 * 8000 to 8001), so data stored by one test does not disturb another.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace FDD_emu
{
    /// <summary>
    /// LineIO a FsIO_RS232 proti zastupci zarizeni na portu FDD_EMU_PORT (test.sh)
    /// </summary>
    public class LineTests
    {
        /// <summary>
        /// Opened once for the class at 115200 baud, so every test that uses it talks through the
        /// same port.
        /// </summary>
        internal static LineIO linka = new LineIO(Environment.GetEnvironmentVariable("FDD_EMU_PORT"), 115200);

        /// <summary>
        /// The same seed always gives the same 512 bytes, so a test can rebuild the expected sector
        /// instead of keeping a copy.
        /// </summary>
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
            // The handler is kept in a variable so it can be removed from the shared LineIO. The
            // assertion right after sendPing expects PongReceived to have fired before sendPing
            // returned.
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
            // The reads below expect sector 6000 at 7000 and 6001 at 7001, so the source is
            // absolute and the destination is SectorOffset plus the index.
            fsIO.copySectors(6000, 2);

            byte[] precteno = new byte[512];
            linka.readSector(precteno, 7000);
            Assert.Equal(vzorek(2), precteno);
            linka.readSector(precteno, 7001);
            Assert.Equal(vzorek(3), precteno);
        }

        [Fact]
        public void RawDataSpansConsecutiveSectors()
        {
            FsIO_RS232 fsIO = new FsIO_RS232();
            fsIO.LineIo = linka;
            fsIO.SectorOffset = 8000;
            byte[] data = vzorek(5).Concat(vzorek(6)).ToArray();
            fsIO.writeRawData(data);

            byte[] precteno = new byte[512];
            // Reading 8001 straight through LineIO checks that the second 512 bytes went to the
            // next sector, apart from readRawData.
            linka.readSector(precteno, 8001);
            Assert.Equal(vzorek(6), precteno);
            byte[] zpet = new byte[1024];
            fsIO.readRawData(zpet);
            Assert.Equal(data, zpet);
        }

        [Fact]
        public void LateReplyIsNotTakenForNextAnswer()
        {
            // Zarizeni na druhem konci FDD_EMU_LATEPORT hraje test
            LineIO pozdni = new LineIO(Environment.GetEnvironmentVariable("FDD_EMU_LATEPORT"), 115200);
            // A buffer size of 1 turns off FileStream buffering, so each reply reaches the line as
            // soon as it is written.
            FileStream zarizeni = new FileStream(Environment.GetEnvironmentVariable("FDD_EMU_LATEFAR"), FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite, 1);
            Action prijmi = () => { byte[] r = new byte[32]; for (int n = 0; n < 32; ) n += zarizeni.Read(r, n, 32 - n); };
            Action<int> odpovez = kod => { byte[] r = new byte[32]; r[2] = (byte)kod; zarizeni.Write(r, 0, 32); zarizeni.Flush(); };
            Thread vlakno = new Thread(() =>
            {
                // Prvni ramec potvrdi az po vyprseni cekani, to potvrzeni vezme opakovany ramec
                prijmi();
                // The first reply comes after LineIO has given up and resent the frame. The reply
                // to the second read then sits in the line with nobody waiting for it.
                Thread.Sleep(1500);
                odpovez(LineIO.REPLY_OK | LineIO.REPLY_CRCOK);
                // Potvrzeni opakovaneho ramce uz nikdo neceka
                prijmi();
                odpovez(LineIO.REPLY_OK | LineIO.REPLY_CRCOK);
                prijmi();
                odpovez(LineIO.REPLY_OK | LineIO.REPLY_CRCOK);
                odpovez(LineIO.REPLY_OK);
            }) { IsBackground = true };
            vlakno.Start();

            pozdni.sendCmd(LineIO.CMD_LED0_TOGGLE, null);
            // Lets that unawaited reply arrive before the ping goes out, so the ping must get past
            // it for pong to be raised.
            Thread.Sleep(300);
            bool pong = false;
            pozdni.PongReceived += (s, e) => pong = true;
            pozdni.sendPing();
            pozdni.sp.Close();
            zarizeni.Dispose();
            Assert.True(pong);
        }

        [Fact]
        public void CommandWithoutDeviceTimesOut()
        {
            LineIO mrtva = new LineIO(Environment.GetEnvironmentVariable("FDD_EMU_DEADPORT"), 115200);
            // Assert.Throws accepts only the exact type Exception, not a subclass, and the message
            // is compared in full.
            Exception chyba = Assert.Throws<Exception>(() => mrtva.sendCmd(LineIO.CMD_PING, null));
            Assert.Equal("Čtení ze zařízení vytimeoutovalo", chyba.Message);
        }
    }
}
