/*
 * Serves LineIO's 32-byte command frames on a pty and keeps the card as a sector image file,
 * extended sparsely on start. A frame whose CRC7 does not match gets only REPLY_OK. Otherwise byte
 * 2 selects one of four actions: ping; a CRC16-checked write of one sector; a one-sector read; or
 * a multi-sector copy with little-endian fields. Each valid frame is acknowledged with
 * REPLY_OK|REPLY_CRCOK. Read and write addresses are big-endian, and the process exits when the
 * line returns no data.
 */
using System;
using System.IO;

namespace FDD_emu
{
    /// <summary>
    /// Stand-in for the emulator's firmware: answers LineIO's frames on one end of a pty pair and
    /// keeps the SD/MMC card as a sector image file. Usage: DeviceStub.exe PTY CARD_IMAGE
    /// </summary>
    class DeviceStub
    {
        const byte REPLY_OK = 1;
        const byte REPLY_CRCOK = 4;

        static FileStream linka;
        static FileStream karta;
        static Crc7 crc7 = new Crc7();
        static Crc16Ccitt crc16 = new Crc16Ccitt(Crc16Ccitt.InitialCrcValue.Zeros);

        static void Main(string[] args)
        {
            linka = new FileStream(args[0], FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite, 1);
            karta = new FileStream(args[1], FileMode.OpenOrCreate, FileAccess.ReadWrite);
            // Karta musi obsahnout konfiguracni sektor 0x47b80; soubor zustava ridky
            if (karta.Length < (0x47b80 + 1) * 512L) karta.SetLength((0x47b80 + 1) * 512L);

            while (true)
            {
                byte[] ramec = precti(32);
                if (crc7.CRC7_get(ramec, 31) != ramec[31])
                {
                    odpovez(REPLY_OK);
                    continue;
                }
                switch (ramec[2])
                {
                    case 2: // CMD_PING
                        odpovez(REPLY_OK | REPLY_CRCOK);
                        odpovez(REPLY_OK);
                        break;
                    case 3: // CMD_WRITE_SECTOR
                        odpovez(REPLY_OK | REPLY_CRCOK);
                        byte[] blok = precti(512 + 2);
                        byte[] data = new byte[512];
                        Array.Copy(blok, data, 512);
                        if (crc16.ComputeChecksum(data) == (blok[512] << 8 | blok[513]))
                        {
                            zapisSektory(adresaBE(ramec, 4), data);
                            odpovez(REPLY_CRCOK);
                        }
                        else
                        {
                            odpovez(REPLY_OK);
                        }
                        break;
                    case 4: // CMD_READ_SECTOR
                        odpovez(REPLY_OK | REPLY_CRCOK);
                        byte[] sektor = ctiSektory(adresaBE(ramec, 4), 1);
                        ushort crc = crc16.ComputeChecksum(sektor);
                        linka.Write(sektor, 0, 512);
                        linka.Write(new byte[] { (byte)(crc >> 8), (byte)crc }, 0, 2);
                        linka.Flush();
                        break;
                    case 5: // CMD_COPY_SECTORS: zdroj [4..7], cil [9..12], pocet [14..17], little-endian
                        uint kolik = BitConverter.ToUInt32(ramec, 14);
                        zapisSektory(BitConverter.ToUInt32(ramec, 9), ctiSektory(BitConverter.ToUInt32(ramec, 4), kolik));
                        odpovez(REPLY_OK | REPLY_CRCOK);
                        break;
                    default:
                        odpovez(REPLY_OK | REPLY_CRCOK);
                        break;
                }
            }
        }

        static byte[] precti(int delka)
        {
            byte[] buf = new byte[delka];
            for (int n = 0; n < delka; )
            {
                int prectenych = linka.Read(buf, n, delka - n);
                if (prectenych <= 0) Environment.Exit(0);
                n += prectenych;
            }
            return buf;
        }

        static void odpovez(int kod)
        {
            byte[] ramec = new byte[32];
            ramec[0] = (byte)'R';
            ramec[2] = (byte)kod;
            ramec[31] = crc7.CRC7_get(ramec, 31);
            linka.Write(ramec, 0, 32);
            linka.Flush();
        }

        static uint adresaBE(byte[] ramec, int i)
        {
            return (uint)(ramec[i] << 24 | ramec[i + 1] << 16 | ramec[i + 2] << 8 | ramec[i + 3]);
        }

        static byte[] ctiSektory(uint adresa, uint pocet)
        {
            byte[] data = new byte[pocet * 512];
            karta.Seek(adresa * 512L, SeekOrigin.Begin);
            for (int n = 0; n < data.Length; )
            {
                int prectenych = karta.Read(data, n, data.Length - n);
                if (prectenych <= 0) break;
                n += prectenych;
            }
            return data;
        }

        static void zapisSektory(uint adresa, byte[] data)
        {
            karta.Seek(adresa * 512L, SeekOrigin.Begin);
            karta.Write(data, 0, data.Length);
            karta.Flush();
        }
    }
}
