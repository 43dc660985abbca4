/*
 * Builds a tree of FATDirEntry objects from a FAT12 image held as three byte arrays: the root
 * directory area, the FAT and the data area. getListFromByteField must be called after the three
 * properties are set. It walks the root entries, then recurses into each subdirectory by reading
 * that directory's cluster chain. While parsing each entry, getDirectoryEntry decodes long names,
 * timestamps, first cluster and size, and loads file contents through readFile. readFile follows
 * 12-bit FAT links via getFat12Entry, and a set of first clusters that have already been visited
 * stops a directory from being expanded twice.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace FDD_emu
{
    class Fat12DirFactory
    {
        /// <summary>
        /// Data area addressed by cluster number: readFile takes cluster n's 512 bytes from offset
        /// n*512, so clusters 0 and 1 occupy the first 1024 bytes but are never read.
        /// </summary>
        private byte[] dataClustery;
        /// <summary>
        /// Raw root directory entries, 32 bytes each; its length must be a multiple of 32.
        /// </summary>
        private byte[] rootDirClustery;
        /// <summary>
        /// Packed FAT12 table with two 12-bit entries in every three bytes, decoded by
        /// getFat12Entry.
        /// </summary>
        private byte[] fatClustery;

        public byte[] DataClustery
        {
            get { return dataClustery; }
            set { dataClustery = value; }
        }
        public byte[] RootDirClustery
        {
            get { return rootDirClustery; }
            set { rootDirClustery = value; }
        }
        public byte[] FATClustery
        {
            get { return fatClustery; }
            set { fatClustery = value; }
        }
        
        
        
        /// <summary>
        /// Root of the parsed tree; getListFromByteField replaces it with a new object on every
        /// call.
        /// </summary>
        public FATDirEntry DirEntry = new FATDirEntry();

        /// <summary>
        /// First clusters of subdirectories already expanded in the current parse, used to reject a
        /// directory that points back to one already read.
        /// </summary>
        private HashSet<ushort> navstiveneAdresare = new HashSet<ushort>();



        public Fat12DirFactory()
        {

        }

        public void getListFromByteField()
        {
            // A remainder means the buffer ends partway through a 32-byte entry.
            if (RootDirClustery.Length % 32 > 0)
            {
                throw new Exception("Vychazi desetinny pocet adresarovych zaznamu v bajtovem poli s root dir zaznamy!");
            }
            DirEntry = new FATDirEntry();
            DirEntry.MaPodadresare = true;
            // Reset so that clusters recorded by an earlier parse do not trigger a false repeat
            // error.
            navstiveneAdresare = new HashSet<ushort>();
            makeListFromByteField(DirEntry, true);
        }

        private void makeListFromByteField(FATDirEntry adresar, bool isThisRootDir)
        {
            // The root uses every entry in its buffer, while a subdirectory is always read as 512
            // entries (16384 bytes); any part past the end of its cluster chain stays zero and is
            // then treated as a free entry.
            int pocetZaznamu = isThisRootDir ? RootDirClustery.Length / 32 : 512;

            // Indexed by entry position; slots consumed by long-name parts and their short entry
            // are never assigned and stay null, so the copy loop below skips them.
            FATDirEntry[] zaznamy = new FATDirEntry[512];

            int pocetPlatnychZaznamu = 0;
            /* loop to remove bad pointers to root (subroot) dir. and remove prebytecne zaznamy v DIR */

            byte[] clustery = null;

            if (isThisRootDir)
            {
                clustery = RootDirClustery;
            }
            else
            {
                // HashSet.Add returns false for a cluster already present, so a loop in the
                // directory links raises an exception instead of recursing forever.
                if (!navstiveneAdresare.Add(adresar.PrvniCluster))
                    throw new Exception("makeListFromByteField(): adresar odkazuje na jiz nacteny adresar");

                clustery = new byte[pocetZaznamu * 32];
                bool fragmented = false;
                readFile(adresar.PrvniCluster, (uint)(pocetZaznamu * 32), clustery, ref fragmented);
            }


            for (int i = 0; i < pocetZaznamu; i++)
            {
                zaznamy[i] = getDirectoryEntry((ushort)(i * 32), clustery);
                if (zaznamy[i] != null)
                {
                    pocetPlatnychZaznamu++;
                    if (zaznamy[i].IsLongFileName)
                    {
                        // NavicZaznamu counts the long-name parts; adding it here and letting the
                        // loop add 1 more skips those parts and the short entry that follows them.
                        // For example, with 2 parts at index 4, the next index examined is 7.
                        i += zaznamy[i].NavicZaznamu;
                    }
                }
            }

            // The first pass only counted entries, so the child array can be sized exactly before
            // the second pass fills it.
            adresar.Podadresare = new FATDirEntry[pocetPlatnychZaznamu];
            pocetPlatnychZaznamu = 0;

            /* loop to copy directory entries */
            for (int i = 0; i < pocetZaznamu; i++)
            {
                if (zaznamy[i] != null)
                {
                    if (zaznamy[i].MaPodadresare)
                    {
                        // Subdirectories are expanded depth-first before being stored, so each
                        // child's own list is complete when it is attached.
                        makeListFromByteField(zaznamy[i], false);
                    }
                    adresar.Podadresare[pocetPlatnychZaznamu++] = zaznamy[i];
                }
            }
        }




        private FATDirEntry getDirectoryEntry(ushort cisloClusteru, byte[] clustery)
        {
            FATDirEntry dirEntry = new FATDirEntry();

            // A first byte of 0 marks an unused entry.
            if (clustery[cisloClusteru] == 0)
            {
                return null;
            }

            dirEntry.IsFree = false;
            dirEntry.IsDeleted = false;

            // 0xE5 marks a deleted entry; entries starting with '.' (the "." and ".." links) are
            // skipped as well, so recursion never returns to the current or parent directory.
            if (clustery[cisloClusteru] == 0xE5)
            {
                return null;
            }
            else if (clustery[cisloClusteru] == 0x2E)
            {
                return null;
            }
            dirEntry.IsFree = false;
            dirEntry.IsDeleted = false;

            // This is an exact match on the attribute byte, so the volume label entry is dropped.
            if (clustery[cisloClusteru + 11] == FATDirEntry.A_VOL_NAME)
            {
                return null;   //popisek vynechat
            }

            // An attribute of 15 (0x0F) marks a long-name part. These parts come before the short
            // entry that describes the same file.
            if (clustery[cisloClusteru + 11] == 15) /* dl jmena je delší */
            {
                // There are 0x45 slots because the order number is masked to 6 bits (0..63), and
                // parts are stored by order number rather than by their position on disk.
                byte[][] names = new byte[0x45][];
                ushort i;
                for (i = 0; i < 0x45; i++)
                {
                    // poradove cislo casti jmena; 0x40 oznacuje posledni cast
                    int poradi = clustery[cisloClusteru + i * 32] & 0x3F;
                    names[poradi] = new byte[26];
                    byte[] nametemp = names[poradi];
                    int j = 0;
                    // Each part holds 13 UTF-16 characters (26 bytes) split across offsets 1-10,
                    // 14-25 and 28-31, skipping the attribute, type, checksum and cluster fields
                    // in between.
                    nametemp[j++] = clustery[cisloClusteru + i * 32 + 0x01];
                    nametemp[j++] = clustery[cisloClusteru + i * 32 + 0x02];
                    nametemp[j++] = clustery[cisloClusteru + i * 32 + 0x03];
                    nametemp[j++] = clustery[cisloClusteru + i * 32 + 0x04];
                    nametemp[j++] = clustery[cisloClusteru + i * 32 + 0x05];
                    nametemp[j++] = clustery[cisloClusteru + i * 32 + 0x06];
                    nametemp[j++] = clustery[cisloClusteru + i * 32 + 0x07];
                    nametemp[j++] = clustery[cisloClusteru + i * 32 + 0x08];
                    nametemp[j++] = clustery[cisloClusteru + i * 32 + 0x09];
                    nametemp[j++] = clustery[cisloClusteru + i * 32 + 0x0a];
                    nametemp[j++] = clustery[cisloClusteru + i * 32 + 0x0e];
                    nametemp[j++] = clustery[cisloClusteru + i * 32 + 0x0f];
                    nametemp[j++] = clustery[cisloClusteru + i * 32 + 0x10];
                    nametemp[j++] = clustery[cisloClusteru + i * 32 + 0x11];
                    nametemp[j++] = clustery[cisloClusteru + i * 32 + 0x12];
                    nametemp[j++] = clustery[cisloClusteru + i * 32 + 0x13];
                    nametemp[j++] = clustery[cisloClusteru + i * 32 + 0x14];
                    nametemp[j++] = clustery[cisloClusteru + i * 32 + 0x15];
                    nametemp[j++] = clustery[cisloClusteru + i * 32 + 0x16];
                    nametemp[j++] = clustery[cisloClusteru + i * 32 + 0x17];
                    nametemp[j++] = clustery[cisloClusteru + i * 32 + 0x18];
                    nametemp[j++] = clustery[cisloClusteru + i * 32 + 0x19];
                    nametemp[j++] = clustery[cisloClusteru + i * 32 + 0x1c];
                    nametemp[j++] = clustery[cisloClusteru + i * 32 + 0x1d];
                    nametemp[j++] = clustery[cisloClusteru + i * 32 + 0x1e];
                    nametemp[j++] = clustery[cisloClusteru + i * 32 + 0x1f];
                    // Stops at the part whose order byte is exactly 1 or when the next entry is
                    // not another long-name part; i then indexes the last part.
                    if (clustery[cisloClusteru + i * 32] == 0x01 || clustery[cisloClusteru + (i + 1) * 32 + 11] != 15)
                        break;
                }
                string fullname = "";
                // Concatenating by ascending order number puts the parts in name order whatever
                // their order on disk.
                for (int j = 0; j < 0x45; j++)
                {
                    if (names[j] != null)
                        fullname = fullname + Encoding.Unicode.GetString(names[j], 0, 26);
                }
                dirEntry.IsLongFileName = true;
                // jmeno konci znakem 0, za nim je vypln 0xFFFF
                dirEntry.LongFileName = fullname.Split('\0')[0];
                // i+1 is the number of parts read; the next line moves cisloClusteru past them, so
                // the fields below come from the short entry.
                dirEntry.NavicZaznamu = (ushort)(i + 1);
                cisloClusteru = (ushort)(cisloClusteru + dirEntry.NavicZaznamu * 32);
            }
            else
            {
                dirEntry.IsLongFileName = false;
                dirEntry.NavicZaznamu = 0;
            }

            byte[] b = new byte[8];
            for (int i = 0; i < 8; i++)
            {
                b[i] = clustery[cisloClusteru + i];
            }

            // The 8-byte name and 3-byte extension are space-padded, which TrimEnd removes; b is
            // reused and only its first 3 bytes are overwritten for the extension.
            dirEntry.FileName = Encoding.Default.GetString(b, 0, 8).TrimEnd();
            for (int i = 0; i < 3; i++)
            {
                b[i] = clustery[cisloClusteru + i + 8];
            }

            dirEntry.Extension = Encoding.Default.GetString(b, 0, 3).TrimEnd();

            // cas a datum jsou little-endian slova: cas (15-11) hodiny, (10-05) minuty, (04-00) sekundy/2,
            // datum (15-09) rok od 1980, (08-05) mesic, (04-00) den; bajt 13 jsou desitky ms k casu vytvoreni
            dirEntry.DatumCasVytvoreni = new DateTime(1980, 1, 1).AddMilliseconds(clustery[cisloClusteru + 13] * 10)
                .AddSeconds((clustery[cisloClusteru + 14] & 0x1F) * 2)
                .AddHours(clustery[cisloClusteru + 15] >> 3)
                .AddMinutes((clustery[cisloClusteru + 15] & 0x7) << 3 | clustery[cisloClusteru + 14] >> 5)
                .AddYears(clustery[cisloClusteru + 17] >> 1)
                .AddMonths(((clustery[cisloClusteru + 17] & 0x1) << 3 | clustery[cisloClusteru + 16] >> 5) - 1)
                .AddDays((clustery[cisloClusteru + 16] & 0x1F) - 1);
            // datum posledni zmeny je v bajtech 24-25, kam ho zapisuje FATDirEntry.makeDirectoryEntry
            dirEntry.DatumCasPosledniZmeny = new DateTime(1980, 1, 1).AddYears(clustery[cisloClusteru + 25] >> 1)
                .AddMonths(((clustery[cisloClusteru + 25] & 0x1) << 3 | clustery[cisloClusteru + 24] >> 5) - 1)
                .AddDays((clustery[cisloClusteru + 24] & 0x1F) - 1);

            // Bytes 26-27 are the first cluster, low byte first; bytes 28-31 are the 32-bit size,
            // also little-endian.
            dirEntry.PrvniCluster = (ushort)((clustery[cisloClusteru + 26]) + (clustery[cisloClusteru + 27] << 8));

            dirEntry.DelkaSouboruVBajtech = (clustery[cisloClusteru + 28]);
            dirEntry.DelkaSouboruVBajtech |= (ushort)(clustery[cisloClusteru + 29] << 8);
            dirEntry.DelkaSouboruVBajtech |= (uint)(clustery[cisloClusteru + 30] << 16);
            dirEntry.DelkaSouboruVBajtech |= (uint)(clustery[cisloClusteru + 31] << 24);

            // For long-name entries this is the short entry's attribute byte, because
            // cisloClusteru was advanced above.
            dirEntry.Atributy = clustery[cisloClusteru + 11];

            if ((dirEntry.Atributy & FATDirEntry.A_SUBDIR) != 0)
            {
                dirEntry.MaPodadresare = true;
            }
            else if ((dirEntry.Atributy & FATDirEntry.A_VOL_NAME) != 0)
            {
            }
            else
            {
                dirEntry.MaPodadresare = false;

                // Empty files get no content array, so ObsahSouboru stays as FATDirEntry
                // initializes it.
                if (dirEntry.DelkaSouboruVBajtech != 0)
                {
                    /* soubory s velikosti vetsi nez 0 znamena, ze na disku obsahuji nejaka data */
                    if (DataClustery == null || dirEntry.DelkaSouboruVBajtech > (uint)DataClustery.Length)
                        throw new Exception("getDirectoryEntry(): chybná délka souboru v adresářovém záznamu");

                    dirEntry.ObsahSouboru = new byte[dirEntry.DelkaSouboruVBajtech];

                    bool fragmented = false;
                    // The return value counts clusters visited, which equals sectors here because
                    // each cluster is taken as 512 bytes.
                    dirEntry.PocetSektoru = readFile(dirEntry.PrvniCluster, dirEntry.DelkaSouboruVBajtech, dirEntry.ObsahSouboru, ref fragmented);
                    dirEntry.IsFragmented = fragmented;
                }
            }

            return dirEntry;
        }

        /* uvnitr fje nastavi parametr fragmented na true, pokud soubor je zfragmentovany */
        /* vraci pocet sektoru */
        private int readFile(ushort cisloFatZaznamu, uint fileSizeBajt, byte[] pole, ref bool fragmented)
        {
            // counter is the number of bytes copied into pole so far and never exceeds
            // fileSizeBajt.
            uint counter = 0;
            int pocetsektoru = 0;

            fragmented = false;
            short prev = (short)cisloFatZaznamu;
            do
            {
                for (int i = 0; i < 512; i++)
                {
                    // Checked before each copy, so the last cluster stops partway and a size of 0
                    // copies nothing.
                    if (counter == fileSizeBajt)
                        break; /* skoncili jsme coz reprezentuje soubor o velikosti 0 */

                    uint offset = (uint)((cisloFatZaznamu * 512) + i);

                    if (!(offset < DataClustery.Length))
                        throw new Exception("readFile(): chybná FAT tabulka / odkaz souboru do FAT");

                    pole[counter++] = DataClustery[offset];
                }

                // Values from 0xFF0 upward are FAT12 reserved, bad or end-of-chain markers and end
                // the loop.
                cisloFatZaznamu = getFat12Entry(cisloFatZaznamu);
                if (!fragmented && cisloFatZaznamu < 0xff0)
                {
                    // Any jump between consecutive clusters, for example 6 followed by 9, marks
                    // the file as fragmented; once set, the comparison is no longer made.
                    if (Math.Abs(cisloFatZaznamu - prev) > 1)
                    {
                        fragmented = true;
                    }
                    prev = (short)cisloFatZaznamu;
                }
                pocetsektoru++;
            } while ((cisloFatZaznamu < 0xff0) && (counter != fileSizeBajt));

            return pocetsektoru;
        }


        private void writeFile(byte[] obsah, ushort cisloFatZaznamu, uint fileSizeBajt)
        {
            uint counter = 0;

            do
            {
                for (int i = 0; i < 512; i++)
                {
                    DataClustery[cisloFatZaznamu * 512 + i] = obsah[counter++];

                    if (counter == fileSizeBajt)
                        break;
                }

                cisloFatZaznamu = getFat12Entry(cisloFatZaznamu);
            } while ((cisloFatZaznamu < 0xff8) && (counter != fileSizeBajt));
        }

        private ushort getFat12Entry(ushort n)
        {
            byte[] bajty = new byte[2];
            // Entry n starts at byte floor(n*1.5). For example, n=2 reads bytes 3 and 4, and n=3
            // reads bytes 4 and 5.
            bajty[0] = FATClustery[(ushort)(n * 1.5)];
            bajty[1] = FATClustery[(ushort)(n * 1.5) + 1];

            ushort result;

            // An odd entry uses the high nibble of its first byte plus all of the next byte. For
            // n=3 the result is (byte4>>4)|(byte5<<4).
            if ((n & 1) == 1)
            {
                result = (ushort)((bajty[0] >> 4) | (bajty[1] << 4));
            }
            else
            {
                // An even entry uses all of its first byte plus the low nibble of the next byte.
                // For n=2 the result is byte3|((byte4&0x0F)<<8).
                result = (ushort)(bajty[0] | ((bajty[1] & 0x0F) << 8));
            }

            return result;
        }
    }
}
