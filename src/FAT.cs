/*
 * Builds the fixed structures at the start of a FAT volume as byte arrays: a 512-byte boot sector,
 * an empty FAT, and a root directory that holds only the volume-label entry. All three builders
 * read the same parameter properties, so those must be set before any make method is called. The
 * FAT16 subclass fills in a fixed size layout. It can also take boot code, geometry, media type,
 * label and serial number from a FAT12 instance. The arrays are returned to the caller, and
 * nothing is written anywhere here.
 */
using System;

namespace FDD_emu
{
    /// <summary>
    /// Parameter holder and builder for FAT12 and FAT16 volumes. makeFatTable tells the two apart
    /// only by comparing TypFS with FS_FAT16, so any other value, FS_FAT12 included, yields the
    /// 12-bit layout.
    /// </summary>
    class FAT1x
    {
        private byte pocetFatTabulek;
        private byte typMedia;
        /// <summary>
        /// Total sector count. makeHlavniBootSector writes it either to the 16-bit field at offset
        /// 19, when it is below 65536, or to the 32-bit field at offset 32, and zeroes the other
        /// field.
        /// </summary>
        protected UInt32 pocetSektoruCelkem;
        private UInt32 pocetSektoruProData;
        private UInt32 pocetRootZaznamu;
        private UInt32 pocetSektoruProFAT;
        private UInt32 pocetSektoruPredBootSect;
        private UInt32 sektoruNaTrack;
        private UInt32 pocetRezervovanychSektoruPredFat;
        private UInt32 volumeSerialNum;
        private String volumeLabel;
        private String typFS;
        private byte[] bootStrapCode;
        private int pocetHlavicek;

        /// <summary>
        /// Padded with spaces to exactly 8 characters, because makeHlavniBootSector throws on any
        /// other length of TypFS.
        /// </summary>
        public static String FS_FAT16 = "FAT16   ";
        public static String FS_FAT12 = "FAT12   ";
        public const byte MEDIUM_1M44 = 0xF0;
        public const byte MEDIUM_ANYFIXED = 0xF8;
        public const byte MEDIUM_720k = 0xF9;
        public byte[] BootStrapCode { get => bootStrapCode; set => bootStrapCode = value; }
        public byte PocetFatTabulek { get => pocetFatTabulek; set => pocetFatTabulek = value; }
        public byte TypMedia { get => typMedia; set => typMedia = value; }
        public uint PocetSektoruCelkem { get => pocetSektoruCelkem; set => pocetSektoruCelkem = value; }
        public uint PocetRootZaznamu { get => pocetRootZaznamu; set => pocetRootZaznamu = value; }
        public uint PocetSektoruProData { get => pocetSektoruProData; set => pocetSektoruProData = value; }
        public uint PocetSektoruProFAT { get => pocetSektoruProFAT; set => pocetSektoruProFAT = value; }
        public uint PocetSektoruPredBootSect { get => pocetSektoruPredBootSect; set => pocetSektoruPredBootSect = value; }
        public uint PocetRezervovanychSektoruPredFat { get => pocetRezervovanychSektoruPredFat; set => pocetRezervovanychSektoruPredFat = value; }
        public uint SektoruNaTrack { get => sektoruNaTrack; set => sektoruNaTrack = value; }
        public uint VolumeSerialNum { get => volumeSerialNum; set => volumeSerialNum = value; }
        public string VolumeLabel { get => volumeLabel; set => volumeLabel = value; }
        public string TypFS { get => typFS; set => typFS = value; }
        public int PocetHlavicek { get => pocetHlavicek; set => pocetHlavicek = value; }

        //priprava bootsektoru
        public byte[] makeHlavniBootSector()
        {
            byte[] boot = new byte[512];
            boot[0] = 0xEB;
            boot[1] = 0x3E;
            boot[2] = 0x90;
            boot[3] = 0x4D;
            boot[4] = 0x53;
            boot[5] = 0x44;
            boot[6] = 0x4F;
            boot[7] = 0x53;
            boot[8] = 0x35;
            boot[9] = 0x2E;
            boot[10] = 0x30;
            // Offsets 11-12 hold 0x0200, which is 512 bytes per sector in little-endian order and
            // matches the 512-byte sector every buffer in this class assumes. Offset 13 sets one
            // sector per cluster.
            boot[11] = 0x00;
            boot[12] = 0x02;
            boot[13] = 0x01;
            boot[14] = (byte)(PocetRezervovanychSektoruPredFat & 0xff);   //pocet rezervovanych sektoru
            boot[15] = (byte)((PocetRezervovanychSektoruPredFat >> 8) & 0xff);  //pocet rezervovanych sektoru
            boot[16] = PocetFatTabulek;                                                                                       //pocet FAT tabulek
            boot[17] = (byte)(PocetRootZaznamu & 0xff);               //pocet root zaznamu
            boot[18] = (byte)((PocetRootZaznamu >> 8) & 0xff);                //pocet root zaznamu
            if (PocetSektoruCelkem < 65536)
            {
                boot[19] = (byte)(PocetSektoruCelkem & 0xff);               //sektoru dohromady
                boot[20] = (byte)((pocetSektoruCelkem >> 8) & 0xff);               //sektoru dohromady
            }
            else
            {
                boot[19] = 0x00;
                boot[20] = 0x00;
            }
            boot[21] = typMedia;                                                                                            //typ media
            // Sectors per FAT, little-endian. The FAT16 default of 9000 = 0x2328 puts 0x28 at
            // offset 22 and 0x23 at offset 23.
            boot[22] = (byte)(pocetSektoruProFAT & 0xff);                //sektoru na FAT
            boot[23] = (byte)(pocetSektoruProFAT >> 8);                //sektoru na FAT
            // Sectors per track and head count are 16-bit fields, but only the low byte of each
            // value is stored and the high bytes at 25 and 27 are fixed at zero, so values above
            // 255 lose their upper bits.
            boot[24] = (byte)sektoruNaTrack;                                                                                     //sektu na track
            boot[25] = 0x00;
            boot[26] = (byte)pocetHlavicek;                                                                                    //pocet hlav
            boot[27] = 0x00;
            boot[28] = (byte)(pocetSektoruPredBootSect & 0xff);                                                                       //pocet sektoru tomto diskovem oddilu pred boot sectorem
            boot[29] = (byte)(pocetSektoruPredBootSect >> 8);                                                                       //pocet sektoru tomto diskovem oddilu pred boot sectorem
            boot[30] = (byte)(pocetSektoruPredBootSect >> 16);                                                                       //pocet sektoru tomto diskovem oddilu pred boot sectorem
            boot[31] = (byte)(pocetSektoruPredBootSect >> 24);                                                                       //pocet sektoru tomto diskovem oddilu pred boot sectorem

            // Worked example with the FAT16 default of 306033 = 0x0004AB71: offsets 19-20 stay
            // zero, and offsets 32-35 get 0x71, 0xAB, 0x04, 0x00.
            if (PocetSektoruCelkem > 65535)
            {
                boot[32] = (byte)(PocetSektoruCelkem & 0xff);               //sektoru dohromady
                boot[33] = (byte)(PocetSektoruCelkem >> 8);               //sektoru dohromady
                boot[34] = (byte)(PocetSektoruCelkem >> 16);               //sektoru dohromady
                boot[35] = (byte)(PocetSektoruCelkem >> 24);               //sektoru dohromady
            }
            else
            {
                boot[32] = 0x00;
                boot[33] = 0x00;
                boot[34] = 0x00;
                boot[35] = 0x00;
            }
            //drive number
            boot[36] = 0x00;
            boot[37] = 0x00;
            //boot signature
            boot[38] = 0x29;
            //volume serial number
            boot[39] = (byte)(volumeSerialNum);
            boot[40] = (byte)(volumeSerialNum >> 8);
            boot[41] = (byte)(volumeSerialNum >> 16);
            boot[42] = (byte)(volumeSerialNum >> 24);
            // The 0x29 signature at offset 38 marks the serial, label and type fields at 39-61 as
            // present. The label must fill exactly 11 bytes and the type exactly 8. Each character
            // is cast to byte, which keeps only its low 8 bits.
            if (volumeLabel.Length != 11)
            {
                throw new Exception("volumeLabel neni dlouhy 11 Bajtu.");
            }
            for (int i = 0; i < 11; i++)
            {
                boot[i + 43] = (byte)volumeLabel[i];
            }
            if (typFS.Length != 8)
            {
                throw new Exception("System ID nema 8 znaku!");
            }
            for (int i = 0; i < 8; i++) boot[i + 54] = (byte)typFS[i];

            // Boot code is copied only when it is exactly 448 bytes long, filling offsets 62-509.
            // Null or any other length leaves that area zero. The 0x55 0xAA pair at 510-511 then
            // completes the 512 bytes.
            if ((bootStrapCode != null) && (bootStrapCode.Length == 448))
            {
                for (int i = 0; i < 448; i++) boot[i + 62] = bootStrapCode[i];
            }
            else
            {
                for (int i = 0; i < 448; i++) boot[i + 62] = 0x00;
            }
            boot[0x1FE] = 0x55;
            boot[0x1FF] = 0xAA;
            return boot;
        }

        //priprava FAT tabulky
        public byte[] makeFatTable()
        {
            // The size is sectors per FAT times 512 bytes; for example, 9000 sectors give
            // 4,608,000 bytes.
            byte[] fat = new byte[PocetSektoruProFAT * 512];
            for (int i = 0; i < fat.Length; i++)
            {
                fat[i] = 0;
            }
            // The first bytes form the two reserved FAT entries: the media byte followed by 0xFF
            // fill. This takes four bytes with 16-bit entries and three with packed 12-bit
            // entries.
            if (TypFS == FS_FAT16)
            {
                fat[0] = TypMedia;
                fat[1] = 0xFF;
                fat[2] = 0xFF;
                fat[3] = 0xFF;
            }
            else
            {
                fat[0] = TypMedia;
                fat[1] = 0xFF;
                fat[2] = 0xFF;
            }
            return fat;
        }
        
        public byte[] makeRootDirectories()
        {
            // Each root record is 32 bytes, and the volume-label entry goes in the first slot.
            // PocetRootZaznamu must therefore be at least 1, and VolumeLabel must have at least 11
            // characters for the Substring calls. For example, "FDD emulat." splits into the name
            // "FDD emul" and the extension "at.".
            byte[] root = new byte[PocetRootZaznamu * 32];
            for (int i = 0; i < root.Length; i++)
            {
                root[i] = 0;
            }
            FATDirEntry f = new FATDirEntry();
            f.FileName = VolumeLabel.Substring(0, 8);
            f.Extension = VolumeLabel.Substring(8, 3);
            f.Atributy = (byte)FATDirEntry.A_VOL_NAME;
            f.PrvniCluster = 0;
            byte[] volEnt = new byte[32];
            f.makeDirectoryEntry(volEnt);
            for (int i = 0; i < 32; i++)
            {
                root[i] = volEnt[i];
            }
            return root;
        }
    }

    /// <summary>
    /// FAT16 volume with fixed sizes set by setParams. Root-entry count, FAT count, reserved
    /// sectors, head count, serial number and boot code are not set there and stay at their
    /// defaults until the caller sets them.
    /// </summary>
    class FAT16 : FAT1x
    {
        public FAT16()
        {
            setParams();
        }
        /// <summary>
        /// setParams runs first, so the values copied from the FAT12 object replace its
        /// sectors-per-track, media and label defaults, while the sector counts keep their FAT16
        /// values. The boot code array is cloned, not shared.
        /// </summary>
        public FAT16(FAT12 ft)
        {
            setParams();
            BootStrapCode = (byte[])ft.BootStrapCode.Clone();
            SektoruNaTrack = ft.SektoruNaTrack;
            TypMedia = ft.TypMedia;
            VolumeLabel = ft.VolumeLabel;
            VolumeSerialNum = ft.VolumeSerialNum;
        }
        void setParams()
        {
            TypFS = FS_FAT16;
            SektoruNaTrack = 1;
            PocetSektoruProFAT = 9000;
            PocetSektoruProData = 288000;
            PocetSektoruPredBootSect = 18033;
            PocetSektoruCelkem = 306033;
            TypMedia = MEDIUM_1M44;
            VolumeLabel = "FDD emulat.";
        }
    }
}
