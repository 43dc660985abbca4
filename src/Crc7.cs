namespace FDD_emu
{
    /// <summary>
    /// CRC7 karty SD/MMC (polynom x^7 + x^3 + 1), kterým zařízení kontroluje příkazový rámec
    /// </summary>
    class Crc7
    {
        public byte CRC7_get(byte[] buf, int len)
        {
            int crc = 0;
            for (int i = 0; i < len; i++)
            {
                for (int bit = 7; bit >= 0; bit--)
                {
                    int horni = ((crc >> 6) ^ (buf[i] >> bit)) & 1;
                    crc = (crc << 1) & 0x7F;
                    if (horni != 0) crc ^= 0x09;
                }
            }
            return (byte)crc;
        }
    }
}
