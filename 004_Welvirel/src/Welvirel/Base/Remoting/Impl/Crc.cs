/*
 * Computes 16-bit CRCs from a 256-entry table that the constructor builds once from the given
 * polynomial. Both Crc16 overloads take one byte per step and index the table with it. The second
 * overload also applies a final XOR and can reflect the input bytes and the result.
 */
namespace Welvirel.Base.Remoting.Impl {
    using System;

    public class Crc {

        public Crc(UInt16 generatorPolynomial) {
            m_lookupTable = CalculateCRC16LookupTable(generatorPolynomial);
        }

        public UInt16 Crc16(byte[] buffer, int size, UInt16 checksumInit) {
            UInt16 chkSum = checksumInit;

            for (int i = 0; i < size; i++) {
                // Combines the table value for the checksum's high byte with the shifted checksum,
                // then XORs the data byte straight into the low byte.
                chkSum = (ushort)(m_lookupTable[(chkSum >> 8) & 255] ^ (chkSum << 8) ^ buffer[i]);
            }

            return chkSum;
        }

        public ushort Crc16(byte[] buffer, int size, ushort crcInit, ushort xorOut, bool isReflected) {
            UInt16 crc = crcInit;
            byte data = 0;

            if (isReflected) {
                for (int i = 0; i < size; ++i) {
                    // Reflected mode mirrors each input byte before mixing it with the register's
                    // high byte; for example, 0x0C becomes 0x30.
                    data = (byte)(ReflectByte(buffer[i]) ^ (crc >> 8));
                    crc = (UInt16)(m_lookupTable[data] ^ (crc << 8));
                }
                // The register is mirrored back as one 16-bit value, and only then is the final
                // XOR applied.
                return (UInt16)(ReflectShort(crc) ^ xorOut);
            }
            for (int i = 0; i < size; ++i) {
                data = (byte)(buffer[i] ^ (crc >> 8));
                crc = (UInt16)(m_lookupTable[data] ^ (crc << 8));
            }
            return (UInt16)(crc ^ xorOut);
        }

        static UInt16[] CalculateCRC16LookupTable(UInt16 generatorPolynomial) {
            const UInt16 topBit = 1 << 15;
            const int tableSize = 256;
            UInt16[] table = new UInt16[tableSize];

            for (int i = 0; i < tableSize; ++i) {
                // Each entry is the CRC of one byte placed in the high half. With polynomial
                // 0x1021, i = 1 starts at 0x0100 and reaches 0x8000 after seven shifts. The eighth
                // shift drops that bit and XORs in the polynomial, giving 0x1021.
                UInt16 crc = (UInt16)(i << 8);

                for (byte j = 8; j > 0; --j) {
                    if ((crc & topBit) > 0) {
                        crc = (UInt16)((crc << 1) ^ generatorPolynomial);
                    }
                    else {
                        crc <<= 1;
                    }
                }
                table[i] = crc;
            }
            return table;
        }

        static byte ReflectByte(byte data) {
            const byte highestBit = 1 << (8 - 1);
            byte reflection = 0;

            for (int bit = 0; bit < 8; ++bit) {
                if ((data & 1) > 0) {
                    reflection |= (byte)(highestBit >> bit);
                }
                data >>= 1;
            }
            return reflection;
        }

        static UInt16 ReflectShort(UInt16 data) {
            const UInt16 highestBit = 1 << (16 - 1);
            UInt16 reflection = 0;

            for (int bit = 0; bit < 16; ++bit) {
                if ((data & 1) > 0) {
                    reflection |= (UInt16)(highestBit >> bit);
                }
                data >>= 1;
            }
            return reflection;
        }

        UInt16[] m_lookupTable;
    }
}
