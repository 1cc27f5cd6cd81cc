/*
 * Holds a growable byte frame and appends or strips trailer fields: a two-byte id, a two-byte size
 * and a CRC-16. Removal works from the end, so fields must be removed in the reverse of the order
 * they were appended. Every word is stored high byte first.
 */
namespace Welvirel.Base.Remoting.Impl {
  using System;
  using System.Collections.Generic;

  public class DataFrame {

    /// <summary>
    /// Copies the bytes into a fresh list-backed frame, so later changes to either frame do not
    /// reach the other.
    /// </summary>
    public object Clone() {
      var temp = new DataFrame();

      for (int i = 0; i < this.Size; i++) {
        temp.Append(this[i]);
      }
      return temp;
    }

    public byte this[int index] {
      get {
        return m_data[index];
      }
    }

    public int Size {
      get {
        return m_data.Count;
      }
    }

    public IList<byte> Data {
      get {
        return m_data;
      }
      // Setting appends the given bytes to the existing content rather than replacing it, which is
      // why callers Clear the frame first.
      set {
        foreach (byte b in value) {
          this.Append(b);
        }
      }
    }

    public DataFrame() :
      this(new List<byte>()) {

    }

    public DataFrame(IList<byte> data) {
      this.m_data = data;
    }

    public void Clear() {
      this.m_data.Clear();
    }

    public void Append(byte character) {
      this.m_data.Add(character);
    }

    public bool Remove(out byte data) {
      if (this.Size <= 0) {
        data = 0;
        return false;
      }
      data = this.m_data[this.Size - 1];
      this.m_data.RemoveAt(this.Size - 1);
      return true;
    }

    public void AppendCID(UInt16 seqId) {
      this.m_data.Add(ByteWordUtil.GetHighByte(seqId));
      this.m_data.Add(ByteWordUtil.GetLowByte(seqId));
    }

    public bool RemoveCID(out UInt16 seqId) {
      if (this.Size < 2) {
        seqId = UInt16.MaxValue;
        return false;
      }
      byte low;
      // The low byte comes off first because AppendCID wrote it last; 0x1234 is stored as 0x12,
      // 0x34 and rebuilt from those two bytes.
      this.Remove(out low);
      byte high;
      this.Remove(out high);

      seqId = ByteWordUtil.GetWord(high, low);
      return true;
    }

    public void AppendSize() {
            // The size is taken before the two size bytes are added, so RemoveSize compares it
            // with what remains after stripping them. Both bytes are removed even when the sizes
            // differ.
            Int32 size = Size;
            this.Append(ByteWordUtil.GetHighByte((ushort)size));
            this.Append(ByteWordUtil.GetLowByte((ushort)size));
        }

    public bool RemoveSize() {
      if (this.Size < 2) return false;
      UInt16 size;

      size = ByteWordUtil.GetWord(m_data[Size - 2], m_data[Size - 1]);

      byte temp;
      this.Remove(out temp);
      this.Remove(out temp);

      if (size != Size) return false;
      return true;
    }

    public void AppendCrc16() {
      byte[] dataArray = new byte[m_data.Count];
      for (int i = 0; i < dataArray.Length; ++i) {
        dataArray[i] = m_data[i];
      }
      // Uses an initial value of 0xFFFF, no final XOR and no reflection; RemoveCrc16 uses the same
      // settings so the two agree.
      UInt16 crc = s_crc.Crc16(dataArray, dataArray.Length, UInt16.MaxValue, 0, false);
      m_data.Add(ByteWordUtil.GetHighByte(crc));
      m_data.Add(ByteWordUtil.GetLowByte(crc));
    }

    public bool RemoveCrc16() {
      if (this.Size < 2) {
        return false;
      }
      byte[] dataArray = new byte[m_data.Count];
      for (int i = 0; i < dataArray.Length; ++i) {
        dataArray[i] = m_data[i];
      }
      // The check covers every byte except the trailing two, which hold the stored checksum. Those
      // two bytes are removed whether or not the checksum matches.
      UInt16 checkSum = s_crc.Crc16(dataArray, dataArray.Length - 2, UInt16.MaxValue, 0, false);
      UInt16 toRemove = ByteWordUtil.GetWord(m_data[Size - 2], m_data[Size - 1]);
      byte temp;
      this.Remove(out temp);
      this.Remove(out temp);
      return checkSum == toRemove;
    }
    #region implementation

    static Crc s_crc = new Crc(0x1021);

    #endregion
    #region members

    private IList<byte> m_data;

    #endregion
  }
}
