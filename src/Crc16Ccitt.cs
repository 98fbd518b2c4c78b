/*
 * Computes a 16-bit CRC-CCITT with polynomial 0x1021 (4129), start value 0xFFFF and no reflection.
 * It uses a 256-entry table built once in the constructor.
 */
using System;
using System.Text;

namespace ComWriter 
{
    public class Crc16Ccitt
    {
        const ushort poly = 4129;
        ushort[] table = new ushort[256];

        public Crc16Ccitt()
        {
            ushort temp, a;
            for (int i = 0; i < table.Length; ++i)
            {
                temp = 0;
                // Each entry is the CRC remainder of byte i placed in the high byte and shifted
                // through eight steps.
                a = (ushort)(i << 8);
                for (int j = 0; j < 8; ++j)
                {
                    if (((temp ^ a) & 0x8000) != 0)
                    {
                        temp = (ushort)((temp << 1) ^ poly);
                    }
                    else
                    {
                        temp <<= 1;
                    }
                    a <<= 1;
                }
                table[i] = temp;
            }
        }
        
        public ushort ComputeChecksum(byte[] bytes)
        {
            // Empty input returns 0xFFFF unchanged.
            ushort crc = 0xFFFF;
            foreach (byte b in bytes)
            {
                // The high byte of crc XOR the input byte picks the table entry, which is then
                // XORed with crc shifted left one byte.
                crc = (ushort)((crc << 8) ^ table[((crc >> 8) ^ (0xff & b))]);
            }
            return crc;
        }
        
        public byte[] ComputeChecksumBytes(byte[] bytes)
        {
            ushort crc = ComputeChecksum(bytes);
            // BitConverter uses machine byte order, so on little-endian machines the low byte
            // comes first.
            return BitConverter.GetBytes(crc);
        }
    }

}
