using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;


namespace Welvirel.Base.Remoting.Interfaces
{
    /// <summary>
    /// Utility class for object serialization (datatypes of C#/C). 
    /// Usage of this class reduces the usage of stream-prefixes like sizes where sizes are not necessary
    /// because of constant or deducible quantity.
    /// </summary>
    public class Serializer
    {
        // invariant: m_position <= m_data.Count
        int m_position = 0;
        /// <summary>
        /// Writes always append at the end, while reads move m_position forward; reading never
        /// removes bytes.
        /// </summary>
        IList<Byte> m_data;

        public int Count
        {
            // Number of bytes still unread, not the total length; for 10 bytes with 4 read it is
            // 6.
            get { return m_data.Count - m_position; }
        }
        public int Position
        {
            get { return m_position; }
        }

        // specify data container when there is less hand-over needed
        public Serializer() : this(new List<Byte>())
        {
            
        }
        /// <summary>
        /// The list is used directly, not copied, so pushes become visible to whoever holds it.
        /// </summary>
        public Serializer(IList<Byte> data)
        {
            m_data = data;
        }

        public void Reset()
        {
            // Rewinds reading only; the data is kept, so the same bytes can be read again.
            m_position = 0;
        }

        public void PopAll()
        {
            // Marks everything as read without removing it; Count becomes 0.
            m_position = m_data.Count;
        }

        public void Clear()
        {
            Reset();
            // Reset comes first so the invariant m_position <= m_data.Count still holds after the
            // list is emptied.
            m_data.Clear();
        }

        // push (write) data to the stream
        public void Push(Boolean data)
        {
            if (data)
            {
                // A Boolean takes one byte, 1 for true and 0 for false.
                m_data.Add(1);
            } else
            {
                m_data.Add(0);
            }
        }

        // pop (read) data from stream
        public Boolean Pop(out Boolean data)
        {
            if (m_position == m_data.Count)
            {
                data = false;
                return false;
            }

            if (m_data[m_position] == 1)
            {
                data = true;
                m_position++;
                return true;
            } else if (m_data[m_position] == 0)
            {
                data = false;
                m_position++;
                return true;
            } else {
                // Any byte other than 0 or 1 is consumed anyway and reported as a failure with
                // data false.
                data = false;
                m_position++;
                return false;
            }
        }

        public void Push(Byte data)
        {
            m_data.Add(data);
        }

        public Boolean Pop(out Byte data)
        {
            if (m_position >= m_data.Count)
            {
                data = 0;
                return false;
            }

            data = m_data[m_position];
            m_position++;

            return true;
        }

        public void Push(UInt16 data)
        {
            // Big-endian: high byte first, so 0x1234 is written as 0x12, 0x34.
            m_data.Add((Byte) (data >> 8));
            m_data.Add((Byte)data);
        }

        public Boolean Pop(out UInt16 data)
        {
            // Needs two unread bytes; with one byte left it fails and does not consume it.
            if ((m_position + 1) >= m_data.Count)
            {
                data = 0;
                return false;
            }
            data = (UInt16)(m_data[m_position] << 8 | m_data[m_position + 1]);
            m_position += 2;
            return true;
        }

        public void Push(Int16 data)
        {
            m_data.Add((Byte)(data >> 8));
            m_data.Add((Byte)data);
        }

        public Boolean Pop(out char data )
        {
            if ((m_position + 1) >= m_data.Count)
            {
                data = (char)0;
                return false;
            }
            // A char is 16 bits on both sides; no text encoding is applied here.
            data = (char)(m_data[m_position] << 8 | m_data[m_position + 1]);
            m_position += 2;
            return true;
        }
        public void Push(char data)
        {
            m_data.Add((byte)(data >> 8));
            m_data.Add((Byte)data);
        }

        public Boolean Pop(out Int16 data)
        {
            if ((m_position + 1) >= m_data.Count)
            {
                data = 0;
                return false;
            }
            // The cast to Int16 restores the sign, so bytes 0xFF, 0xFE read back as -2.
            data = (Int16)(m_data[m_position] << 8 | m_data[m_position+1]);
            m_position += 2;
            return true;
        }

        public void Push(Int32 data)
        {
            m_data.Add((Byte)(data >> 24));
            m_data.Add((Byte)(data >> 16));
            m_data.Add((Byte)(data >> 8));
            m_data.Add((Byte)data);
        }

        public Boolean Pop(out Int32 data)
        {
            // Needs four unread bytes; on failure the position stays where it was.
            if ((m_position + 3) >= m_data.Count)
            {
                data = 0;
                return false;
            }
            data = (Int32)m_data[m_position] << 24 | (Int32)m_data[m_position+1] << 16 | (Int32)m_data[m_position+2] << 8 | m_data[m_position+3];
            m_position += 4;
            return true;
        }

        public void Push(UInt32 data)
        {
            m_data.Add((Byte)(data >> 24));
            m_data.Add((Byte)(data >> 16));
            m_data.Add((Byte)(data >> 8));
            m_data.Add((Byte)data);
        }

        public Boolean Pop(out UInt32 data)
        {
            if ((m_position + 3) >= m_data.Count)
            {
                data = 0;
                return false;
            }
            data = (UInt32)m_data[m_position] << 24 | (UInt32)m_data[m_position + 1] << 16 | (UInt32)m_data[m_position + 2] << 8 | m_data[m_position + 3];
            m_position += 4;
            return true;
        }
        public void Push(Single data)
        {
            // BitConverter follows machine byte order; reversing the bytes gives big-endian only
            // on little-endian machines.
            Byte[] converted = BitConverter.GetBytes(data);
            m_data.Add(converted[3]);
            m_data.Add(converted[2]);
            m_data.Add(converted[1]);
            m_data.Add(converted[0]);
        }

        public Boolean Pop(out Single data)
        {
            if ((m_position + 3) >= m_data.Count)
            {
                data = 0;
                return false;
            }
            // The bytes are reversed back before conversion, so this read mirrors Push(Single).
            Byte[] converted = {m_data[m_position+3],m_data[m_position+2],m_data[m_position+1],m_data[m_position+0]};
            data = BitConverter.ToSingle(converted, 0);
            m_position += 4;
            return true;
        }
        
        // push byte array. Note: Strings must be converted into byte array before calling this function
        public void Push(Byte[] data)
        {
            // no length info is added; the reader has to know the length of the byte array
            foreach(Byte element in data)
            {
                Push(element);
            }
        }
        /// <summary>
        /// pop-function for byte array. Doesn't know how many elements there are in the stream because sizes
        /// are not stored there
        /// </summary>
        /// <param name="data">target array, its size must be known in advance</param>
        public void Pop(Byte[] data)
        {
            // assumption: size of data is known in advance
            int length = Math.Min(data.Length, Count);
            // Copies at most Count bytes; any rest of the array keeps its old content.
            for(int i=0;i < length; ++i)
            {
                    data[i] = m_data[m_position + i];
            }
            // The position moves past the bytes read, so the next Pop reads what follows them.
            m_position += length;
        }

        // dump data

        /// <summary>
        /// Get current streaming data structure. Only read-purpose.
        /// </summary>
        /// <returns></returns>
        public Byte[] DumpData()
        {
            // return a copy for cloning
            return new List<Byte>(m_data).ToArray();
        }

    }
}
