/*
 * Implements VirtualFsIO over a LineIO link by moving boot sector, FAT, root directory and data
 * areas as 512-byte sector transfers. Sector numbers are counted from SectorOffset. The area sizes
 * and positions come from the object held in Fat, which is cast to FAT1x for writes and to FAT12
 * for reads. Reads assume the layout reserved sectors, then two FAT copies, then a 32-sector root
 * directory, then data.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace FDD_emu
{
    class FsIO_RS232 : VirtualFsIO
    {
        private LineIO lineIo;
        public LineIO LineIo
        {
            get { 
                if(lineIo == null) throw new Exception("emuio neni nastaven");
                return lineIo; 
            }
            set { lineIo = value; }
        }
        private uint sectorOffset;
        public override uint SectorOffset
        {
            get { return sectorOffset; }
            set { sectorOffset = value; }
        }

        private Object fat;
        public override object Fat
        {
            get { return fat; }
            set { fat = value; }
        }

        public override void writeBootSect()
        {
            byte[] out_buf = ((FAT1x)Fat).makeHlavniBootSector();
            lineIo.writeSector(out_buf, SectorOffset);
        }

        public override Byte[] readBootSect()
        {
            byte[] buff = new byte[512];
            lineIo.readSector(buff, SectorOffset);
            return buff;
        }

        public override void writeFatTable()
        {
            // The table is written to consecutive sectors starting at SectorOffset itself, with no
            // reserved-sector term as in readFatSectors.
            byte[] out_buf = ((FAT1x)Fat).makeFatTable();          
            byte[] shortbuf = new byte[512];

            for (uint i = 0; i < ((FAT1x)Fat).PocetSektoruProFAT; i++)
            {
                for (int j = 0; j < 512; j++)
                    shortbuf[j] = out_buf[j + (i * 512)];

                lineIo.writeSector(shortbuf, SectorOffset + i);
            }
        }

        public override void writeRootDirectories()
        {
            byte[] out_buf = ((FAT1x)Fat).makeRootDirectories();

            byte[] shortbuf = new byte[512];

            // 32 sectors hold 512 root entries of 32 bytes each.
            for (uint i = 0; i < 32; i++)
            {
                for (int j = 0; j < 512; j++)
                    shortbuf[j] = out_buf[j + (i * 512)];

                lineIo.writeSector(shortbuf, SectorOffset + i);
            }
        }

        public override void copySectors(int odkud, int kolik)
        {
            byte[] bsrc = BitConverter.GetBytes(odkud);
            byte[] blen = BitConverter.GetBytes(kolik);
            byte[] bdes = BitConverter.GetBytes(SectorOffset);

            // The payload is 14 bytes: source at 0-3, the marker 32 at 4, the destination
            // (SectorOffset) at 5-8, the marker at 9 and the count at 10-13. All values use the
            // machine byte order given by BitConverter.
            byte[] buff = new byte[14];

            for (int i = 0; i < 4; i++)
            {
                buff[i] = bsrc[i];
                buff[i + 5] = bdes[i];
                buff[i + 10] = blen[i];
            }

            buff[4] = 32; /* hodnota velikosti cisla */
            buff[9] = 32;

            lineIo.sendCmd(LineIO.CMD_COPY_SECTORS, buff);
        }

        public override byte[] readFatSectors()
        {
            uint delkaFatTable = ((FAT12)Fat).PocetSektoruProFAT;

            byte[] out_buf = new byte[delkaFatTable * 512];
            byte[] buff = new byte[512];

            for (int i = 0; i < delkaFatTable; i++)
            {
                lineIo.readSector(buff, ((FAT12)Fat).PocetRezervovanychSektoruPredFat + (uint)i + SectorOffset);
                for (int j = 0; j < 512; j++)
                    out_buf[(i * 512) + j] = buff[j];
            }

            return out_buf;
        }

        public override byte[] readRootDirSectors()
        {
            uint delkaRootPole = 32;
            byte[] out_buf = new byte[delkaRootPole * 512];
            byte[] buff = new byte[512];

            for (int i = 0; i < delkaRootPole; i++)
            {
                // The root directory starts after the reserved sectors and both FAT copies.
                lineIo.readSector(buff, (uint)i + ((FAT12)Fat).PocetRezervovanychSektoruPredFat + (2 * ((FAT12)Fat).PocetSektoruProFAT) + SectorOffset);
                for (int j = 0; j < 512; j++)
                    out_buf[(i * 512) + j] = buff[j];
            }

            return out_buf;
        }

        public override byte[] readDataSectors()
        {
            uint delkaData = ((FAT12)Fat).PocetSektoruProData;
            byte[] out_buf = new byte[delkaData * 512];
            byte[] buff = new byte[512];

            for (int i = 0; i < delkaData; i++)
            {
                // The -2 shifts the start two sectors back so that cluster n, numbered from 2 as
                // in FAT, lands at byte n*512 of the returned buffer.
                lineIo.readSector(buff, (uint)(i + ((FAT12)Fat).PocetRezervovanychSektoruPredFat + (2 * ((FAT12)Fat).PocetSektoruProFAT) + 32 + SectorOffset - 2));
                for (int j = 0; j < 512; j++)
                {
                    out_buf[(i * 512) + j] = buff[j];
                }
            }

            return out_buf;
        }

        public override void writeRawData(Byte[] buf)
        {
            // Only whole sectors are written; for example, 1000 bytes write one sector and the
            // last 488 bytes are ignored.
            int delka = buf.Length / 512;

            byte[] buff = new byte[512];

            for (int i = 0; i < delka; i++)
            {
                for (int j = 0; j < 512; j++)
                {
                    buff[j] = buf[(i * 512) + j];
                }
                lineIo.writeSector(buff, SectorOffset + (uint)i);
            }

        }

        public override void readRawData(byte[] buf)
        {
            // Any tail shorter than 512 bytes is left unchanged in buf.
            int delka = buf.Length / 512;

            byte[] buff = new byte[512];

            for (int i = 0; i < delka; i++)
            {
                lineIo.readSector(buff, SectorOffset + (uint)i);
                buff.CopyTo(buf, i * 512);
            }
        }

    }

}
