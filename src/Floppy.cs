/*
 * Holds the state of one emulated floppy: its number and type, a FAT12 object, and raw byte arrays
 * for the data, root directory and FAT areas. Number and type must be set before they are read.
 */
using System;

namespace FDD_emu
{
    class Floppy
    {
        /// <summary>
        /// -1 means unset, so the getter throws until a value is assigned; assigning -1 makes it
        /// unset again.
        /// </summary>
        private int cisloDiskety = -1;
        public int CisloDiskety {
            get {
                if(this.cisloDiskety == -1)
                    throw new Exception("Chybi cislo diskty");

                return this.cisloDiskety;
            }
            set {
                this.cisloDiskety = value;
            }
        }

        private int typDiskety = -1;
        public int TypDiskety {
            get {
                if(this.typDiskety == -1)
                    throw new Exception("Chybi typ diskety");

                return this.typDiskety;
            }
            set {
                this.typDiskety = value;
            }
        }

        /// <summary>
        /// Starts null, and unlike the two getters above, this getter does no check.
        /// </summary>
        private FAT12 fat = null;
        public FAT12 Fat {
            get {
                return this.fat;
            }
            set {
                this.fat = value;
            }
        }

        public byte[] DataClustery { get; set; }
        public byte[] RootDirClustery { get; set; }
        public byte[] FATClustery { get; set; }

      
    }
}
