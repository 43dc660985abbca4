using System;

namespace FDD_emu
{
    /// <summary>
    /// Třída reprezentuje jeden soubor nebo adresář ve FAT tabulce
    /// </summary>
    class FATDirEntry
    {
        // souvisejí s atributy FAT
        public bool IsFree { get; set; }
        public bool IsDeleted { get; set; }
        public bool IsDotDirectory { get; set; } // hodnota pro . a ..
        
        public string FileName { get; set; } //8 znaku
        public string LongFileName { get; set; } // 255 znaku
        public string Extension { get; set; } // 3 znaky

        public byte Atributy { get; set; }
        public DateTime DatumCasPosledniZmeny { get; set; }
        public DateTime DatumCasVytvoreni { get; set; }

        public ushort PrvniCluster { get; set; }
        public ushort NavicZaznamu { get; set; } // navic = long file name

        // informace o adresarich
        public FATDirEntry[] Podadresare { get; set; }
        public bool IsLongFileName { get; set; }

        private bool maPodadresare = false;
        public bool MaPodadresare
        {
          get 
          { 
            return maPodadresare; 
          }
          set 
          { 
            maPodadresare = value;
          }
        }

        // informace o souboru v OS
        private int pocetSektoru;
        public int PocetSektoru
        {
          get
          {
            return pocetSektoru;
          }
          set
          {
            pocetSektoru = value;
          }
        }
        
        private bool isFragmented;
        public bool IsFragmented
        {
          get
          {
            return isFragmented;
          }
          set
          {
            isFragmented = value;
          }
        }
        public byte[] ObsahSouboru { get; set; } // obsah na disku
        public uint DelkaSouboruVBajtech { get; set; } //FAT

        //konstanty pro ukladani
        public static int A_ARCHIV = 0x20;
        public static int A_SUBDIR = 0x10;
        public static int A_VOL_NAME = 0x8;
        public static int A_SYSTEMOVY = 0x4;
        public static int A_SKRYTY = 0x2;
        public static int A_CHARNEN_ZAPIS = 0x1;

        /// <summary>
        /// Metoda uloží prvky třídy do specifikovaného spojeného pole
        /// </summary>
        /// <param name="dirEntry"></param>
        public void makeDirectoryEntry(byte[] dirEntry) 
        {
            dirEntry[0x00] = (byte)(this.IsDotDirectory ? 0x25 : 0x20);
            //jmeno souboru - 8 znaku
		    for(int i = 0; i < 8; i++) 
            {
                dirEntry[i] = (byte)(this.FileName.PadRight(8)[i]);
            }
            //koncovka - 3 znaky
		    for(int i = 0; i < 3; i++) 
            {
                dirEntry[i + 8] = (byte)this.Extension.PadRight(3)[i];
            }

            //atributy
            dirEntry[0x0B] = this.Atributy;

            // natavime cas

            // time (15-11) hours, 10-05 minutes, 04-00 seconds/2, little-endian: high byte 23
            dirEntry[23] = (byte) (this.DatumCasPosledniZmeny.Hour << 3);
            // Example: 14:37:52 gives byte 23 = (14 << 3) | (37 >> 3) = 112 | 4 = 0x74. Byte 22 =
            // (byte)(37 << 5) | (52 / 2) = 0xA0 | 0x1A = 0xBA.
            dirEntry[23] |= (byte) (this.DatumCasPosledniZmeny.Minute >> 3);
            // The int shift is cut to its low 8 bits by the unchecked byte cast, so only the low 3
            // bits of the minute remain here.
            dirEntry[22] = (byte) (this.DatumCasPosledniZmeny.Minute << 5);
			dirEntry[22] |= (byte) ((this.DatumCasPosledniZmeny.Second/2) & 0x3F);

			//  date -> (15-09) year, (08-05) month, (04-00) day, little-endian: high byte 25
            dirEntry[25] = (byte) ((this.DatumCasPosledniZmeny.Year-1980) << 1);
			// Month is 1–12, so only its top bit spills into this byte and the low 3 bits go to
			// byte 24.
			dirEntry[25] |= (byte)((this.DatumCasPosledniZmeny.Month >> 3));
			dirEntry[24] = (byte)((this.DatumCasPosledniZmeny.Month << 5));
			dirEntry[24] |= (byte)(this.DatumCasPosledniZmeny.Day & 0x3F);

            // natavime prvni cluster v alokacni tabulce
            dirEntry[0x1A] = (byte)(this.PrvniCluster);
            dirEntry[0x1B] = (byte)(this.PrvniCluster >> 8);

            // naplnime delku souboru v bajtech
            dirEntry[0x1C] = (byte) (this.DelkaSouboruVBajtech);
            dirEntry[0x1D] = (byte) (this.DelkaSouboruVBajtech >> 8);
            dirEntry[0x1E] = (byte) (this.DelkaSouboruVBajtech >> 16);
            dirEntry[0x1F] = (byte) (this.DelkaSouboruVBajtech >> 24);
            
        }

        public override string ToString()
        {
            if (this.IsLongFileName)
            {
                return MaPodadresare ? "[DIR]" + this.LongFileName : this.LongFileName;
            }
            else
            {
                // Directories are shown without the extension part, files without one without the dot.
                return this.MaPodadresare ? "[DIR]" + this.FileName : this.FileName + (this.Extension.Length > 0 ? "." + this.Extension : "");
            }
        }
    }
}
