/*
 * Splits 16-bit words into high and low bytes and joins them back: GetWord(0x12, 0x34) gives
 * 0x1234.
 */
namespace Welvirel.Base.Remoting.Impl {
  using System;

  public sealed class ByteWordUtil {
    public static byte GetLowByte(UInt16 word) {
      return (byte)word;
    }

    public static byte GetHighByte(UInt16 word) {
      return (byte)(word >> 8);
    }

    public static UInt16 GetWord(byte high, byte low) {
      return (UInt16)((high << 8) | low);
    }

    private ByteWordUtil() {
    }
  }
}
