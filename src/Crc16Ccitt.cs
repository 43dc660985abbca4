/*
 * Computes a 16-bit CRC over a byte array, most significant bit first, with polynomial 0x1021, no
 * reflection and no final XOR, starting from the enum value, whose only member is zero;
 * CRC16_getCcittCrc only forwards to ComputeChecksum.
 */
namespace FDD_emu
{
    /// <summary>
    /// CRC-16/CCITT (polynom 0x1021) přes 512 bajtů sektoru, stejné na obou stranách linky
    /// </summary>
    class Crc16Ccitt
    {
        public enum InitialCrcValue { Zeros = 0 }

        private const ushort polynom = 0x1021;
        private ushort pocatecniHodnota;

        public Crc16Ccitt(InitialCrcValue initialValue)
        {
            this.pocatecniHodnota = (ushort)initialValue;
        }

        public ushort ComputeChecksum(byte[] bytes)
        {
            ushort crc = this.pocatecniHodnota;
            foreach (byte b in bytes)
            {
                crc ^= (ushort)(b << 8);
                for (int i = 0; i < 8; i++)
                {
                    // Shift left and XOR in the polynomial whenever the top bit falls out; for the
                    // single byte 0x01 from zero this ends at 0x1021.
                    crc = (ushort)((crc & 0x8000) != 0 ? (crc << 1) ^ polynom : crc << 1);
                }
            }
            return crc;
        }

        public ushort CRC16_getCcittCrc(byte[] bytes)
        {
            return ComputeChecksum(bytes);
        }
    }
}
