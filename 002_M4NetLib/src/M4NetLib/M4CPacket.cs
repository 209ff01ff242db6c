/*
 * Builds and parses length-prefixed binary messages in one growable byte buffer that starts with a
 * 16-byte header, and XOR-scrambles finished messages behind a checksum. A single cursor,
 * m_wOffset, is the write position while building and the read position while parsing, and
 * m_nReadBytes counts bytes received into the buffer from a socket. Write and Read walk an
 * object's fields through SortedReflection and send each field by type to a primitive writer or
 * reader. Each of those checks room with CheckPacketSize or CanRead before touching the buffer,
 * then advances the cursor. SetSize raises the header's length field from the cursor, so it must
 * run after writing and before sending; Crypt then works from the checksum offset up to that
 * length.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using System.Net.Sockets;

namespace M4NetLib
{
    public class CPacket
    {
        /// <summary>
        /// Bytes before the first payload field; a new or cleared packet starts its cursor here and
        /// its length field at this value.
        /// </summary>
        public static readonly ushort m_wHeaderSize = 16;

        //Special Packet Object Only For Session Object   
        public object m_pObject = null;

        private CSession m_session = null;
        /// <summary>
        /// Total bytes received into m_buf so far; compared with the cursor to find unread data,
        /// and left at 0 on packets that are only built.
        /// </summary>
        private int m_nReadBytes = 0;

        public bool TogleEncrypt { get; set; }
        /// <summary>
        /// The buffer is zero-filled, so the length field reads 0 until SetSize or Clear writes it.
        /// </summary>
        public CPacket()
        {

        }
        /// <summary>
        /// Field initializers run before this body, so the cursor is already 16 and SetSize raises
        /// the zero length field to 16, giving a header-only packet.
        /// </summary>
        public CPacket(Int16 wID)
        {
            SetID(wID);
            SetSize();
        }

        /// <summary>
        /// Shared read/write cursor into m_buf; it is initialized before any constructor body runs
        /// even though it is declared after some of them.
        /// </summary>
        private UInt16 m_wOffset = m_wHeaderSize;

        /// <summary>
        /// Starts at 512 bytes; ExpandIoBuffer grows it up to BUFSIZE_CLIENT_MAX and keeps the
        /// existing content.
        /// </summary>
        byte[] m_buf = new byte[512];

        public CPacket(CSession s)
        {
            m_session = s;
        }

        /// <summary>
        /// Unlike CPacket(Int16), this leaves the length field at zero until SetSize is called, as
        /// CUdpSession.SendTo does.
        /// </summary>
        public CPacket(Int16 wID, CSession s)
        {
            SetID(wID);
            m_session = s;
        }

        ~CPacket()
        {
            m_session = null;
        }

        /// <summary>
        /// Returns the session's host when there is one, otherwise a new CSessionHost built from
        /// the session, which may itself be null.
        /// </summary>
        public CSessionHost SHost
        {
            get
            {
                if (m_session != null && m_session.Host != null) {
                    return m_session.Host;
                }
                return new CSessionHost(m_session);
            }
        }

        public bool IsSessionPacket
        {
            get
            {
                if (m_session != null)
                    return true;

                return false;
            }
        }

        /// <summary>
        /// Decides whether one whole message sits in the received bytes at the cursor, taking the
        /// two bytes there as its total length. It returns 1 to wait for more data, 2 when the
        /// length is below the header size or above BUFSIZE_CLIENT_MAX, and 0 when the message is
        /// complete. With 20 bytes received, the cursor at 0 and a stored length of 24, it returns
        /// 1 until 4 more bytes arrive.
        /// </summary>
        public int CheckMessage()
        {
            if (m_nReadBytes - m_wOffset < m_wHeaderSize) {
                return 1; //need more data
            }
            // Reading as Int16 and casting back to UInt16 keeps the bit pattern, so lengths above
            // 32767 survive.
            UInt16 wLen = (UInt16)BitConverter.ToInt16(m_buf, m_wOffset);
            if (wLen < m_wHeaderSize || wLen > ByteHeader.BUFSIZE_CLIENT_MAX)
                return 2;
            if (m_nReadBytes - m_wOffset < wLen) {
                return 1; //need more data
            }
            return 0; //success
        }

        public int GetBufferSize()
        {
            return m_buf.Length;
        }

        public int GetReadBytes()
        {
            return m_nReadBytes;
        }

        /// <summary>
        /// Refuses sizes above BUFSIZE_CLIENT_MAX. Otherwise the new size is the larger of the
        /// request and the current size plus RecvPacketLen.MaxMessage, capped at the maximum, so
        /// the buffer never shrinks. Asking for 600 on a 512-byte buffer yields max(600, 512 +
        /// MaxMessage), capped at the limit.
        /// </summary>
        public bool ExpandIoBuffer(int nNewSize)
        {
            if (nNewSize > ByteHeader.BUFSIZE_CLIENT_MAX) {
                return false;
            }
            nNewSize = Math.Min(ByteHeader.BUFSIZE_CLIENT_MAX, Math.Max(nNewSize, GetBufferSize() + RecvPacketLen.MaxMessage));
            Array.Resize(ref m_buf, nNewSize);
            return true;
        }

        public void SetID(Int16 wID)
        {
            byte[] tmpData = BitConverter.GetBytes(wID);
            System.Buffer.BlockCopy(tmpData, 0, this.m_buf, ByteHeader.OFFSET_ID, tmpData.Length);
        }

        public Int16 GetID()
        {
            return BitConverter.ToInt16(m_buf, ByteHeader.OFFSET_ID);
        }

        /// <summary>
        /// Returns the live array, not a copy; Array.Resize in ExpandIoBuffer replaces it, so
        /// references taken earlier no longer see new writes.
        /// </summary>
        public byte[] GetBuffer()
        {
            return m_buf;
        }

        public void SetSize(UInt16 wLength)
        {
            byte[] tmpData = BitConverter.GetBytes(wLength);
            System.Buffer.BlockCopy(tmpData, 0, this.m_buf, ByteHeader.OFFSET_LEN, tmpData.Length);
        }

        /// <summary>
        /// Only ever raises the length field to the cursor, never lowers it. After 10 bytes are
        /// written into a fresh packet the cursor is 26 and the field becomes 26; a later
        /// Rewind(16) followed by SetSize leaves it at 26.
        /// </summary>
        public void SetSize()
        {
            if (m_wOffset <= GetSize())
                return;

            byte[] tmpData = BitConverter.GetBytes(m_wOffset);
            System.Buffer.BlockCopy(tmpData, 0, this.m_buf, ByteHeader.OFFSET_LEN, tmpData.Length);
        }

        /// <summary>
        /// Uses the same Int16-to-UInt16 reinterpretation as CheckMessage.
        /// </summary>
        public UInt16 GetSize()
        {
            UInt16 nTemp = (UInt16)BitConverter.ToInt16(m_buf, ByteHeader.OFFSET_LEN);
            return nTemp;
        }

        public void SetSubData(Int16 sID)
        {
            byte[] tmpData = BitConverter.GetBytes(sID);
            System.Buffer.BlockCopy(tmpData, 0, this.m_buf, ByteHeader.OFFSET_SUBID, tmpData.Length);
        }

        public Int16 GetSubData()
        {
            return BitConverter.ToInt16(m_buf, ByteHeader.OFFSET_SUBID);
        }

        void SetPreData(byte btType)
        {
            Byte[] tmpData = new Byte[1];
            tmpData[0] = btType;
            System.Buffer.BlockCopy(tmpData, 0, this.m_buf, ByteHeader.OFFSET_PRE, tmpData.Length);
        }

        /// <summary>
        /// Prepares for a fresh build: the cursor goes to the header end, the received count to
        /// zero and the length to the header size. ID, sub-ID and the pre-data count byte keep
        /// their old bytes.
        /// </summary>
        public void Clear()
        {
            m_wOffset = m_wHeaderSize;
            m_nReadBytes = 0;
            SetSize(m_wHeaderSize);
        }

        /// <summary>
        /// Reclaims receive space. When every received byte has been consumed, both counters drop
        /// to 0 so the next receive writes from the start. Otherwise unread bytes stay in place,
        /// unless the buffer is within RecvPacketLen.MaxMessage of BUFSIZE_CLIENT_MAX, in which
        /// case they move to the front. The cursor goes to 0, not the header size, because in
        /// receive use it points at the start of a whole message.
        /// </summary>
        public void Flush()
        {
            if (m_nReadBytes == m_wOffset) {
                m_nReadBytes = 0;
                m_wOffset = 0;
                return;
            }

            //< If remained size is smaller than rountine message size...
            if (m_nReadBytes + RecvPacketLen.MaxMessage >= ByteHeader.BUFSIZE_CLIENT_MAX) {
                if (m_wOffset > 0) {
                    // Buffer.BlockCopy copies correctly when source and destination overlap, as
                    // they do here.
                    System.Buffer.BlockCopy(m_buf, m_wOffset, m_buf, 0, m_nReadBytes - m_wOffset);
                    m_nReadBytes -= m_wOffset;
                    m_wOffset = 0;
                    return;
                }
                else {
                    // With nothing consumed to drop while near the limit, everything received is
                    // discarded.
                    m_nReadBytes = 0;
                    m_wOffset = 0;
                }
            }
        }

        /// <summary>
        /// Moves the cursor without touching the length field; with 0 it makes the buffer a raw
        /// receive area, as CUdpSession.ListenFrom does.
        /// </summary>
        public void Rewind(UInt16 offset)
        {
            m_wOffset = offset;
        }

        /// <summary>
        /// Makes a byte-for-byte copy of the whole source packet, header included, up to its length
        /// field. Clear runs first, so the cursor ends at the header end, ready to read the copied
        /// payload. If the buffer cannot grow enough, nothing is copied.
        /// </summary>
        public void Copy(CPacket packet)
        {
            UInt16 wSize = packet.GetSize();
            if (GetBufferSize() < wSize) {
                if (ExpandIoBuffer(wSize) == false)
                    return;
            }
            Clear();
            System.Buffer.BlockCopy(packet.GetBuffer(), 0, this.GetBuffer(), 0, wSize);
        }

        /// <summary>
        /// Appends the source's payload, its bytes from OFFSET_DATA up to its length, at this
        /// cursor, then advances the cursor and raises the length field to match.
        /// </summary>
        public void CopyData(CPacket packet)
        {
            int data_size = packet.GetSize() - ByteHeader.OFFSET_DATA;
            int need_buffer_size = data_size + m_wOffset;
            if (GetBufferSize() < need_buffer_size) {
                if (ExpandIoBuffer(need_buffer_size) == false)
                    return;
            }
            System.Buffer.BlockCopy(packet.GetBuffer(), ByteHeader.OFFSET_DATA, this.GetBuffer(), m_wOffset, data_size);
            m_wOffset += (UInt16)data_size;
            SetSize();
        }

        /// <summary>
        /// Only compares the length field with BUFSIZE_CLIENT_MAX, not with the buffer size.
        /// </summary>
        public bool IsValid()
        {
            if (GetSize() > ByteHeader.BUFSIZE_CLIENT_MAX) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Check packet has enough space to write
        /// </summary>
        /// <param name="wLength"></param>
        /// <returns></returns>
        public bool CheckPacketSize(UInt16 wLength)
        {
            // check packet header and whole size
            if (IsValid() == false) {
                return false;
            }

            // CanWrite needs strictly more room than asked: on a 512-byte buffer with the cursor
            // at 508, a 4-byte write fails it and the buffer is expanded.
            if (CanWrite(wLength)) {
                return true;
            }

            // Asks for the current size plus the requested length; this returns false once that
            // would pass BUFSIZE_CLIENT_MAX. The Write helpers then return without writing or
            // advancing the cursor.
            return ExpandIoBuffer(GetBufferSize() + wLength);
        }

        /// <summary>
        /// Once a full header has arrived, reports whether the message's declared length exceeds
        /// the buffer, meaning the rest cannot fit until the buffer is expanded.
        /// </summary>
        public bool IsReadBufferFull()
        {
            if (m_nReadBytes >= m_wHeaderSize) {
                if (GetSize() > GetBufferSize()) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A read must end within both the buffer and the declared length. With length 20 and the
        /// cursor at 16, a 4-byte int fits because it ends at 20, but an 8-byte long ends at 24 and
        /// does not.
        /// </summary>
        public bool CanRead(UInt16 wLength)
        {
            int dest = (int)m_wOffset + wLength;
            UInt16 nSize = GetSize();
            if (GetBufferSize() >= dest && nSize >= dest) {
                return true;
            }
            return false;
        }

        public bool CanWrite(UInt16 wLength)
        {
            if (GetBufferSize() > m_wOffset + wLength) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Adds one receive's byte count; if the total would pass the buffer size it refuses and
        /// changes nothing.
        /// </summary>
        public bool SetReadBytes(int nReadBytes)
        {
            int nDest = m_nReadBytes + nReadBytes;
            if (nDest > GetBufferSize()) {
                return false;
            }
            m_nReadBytes += nReadBytes;
            return true;
        }

        /// <summary>
        /// Pulls one message out of a receive buffer. The two bytes at the source cursor give its
        /// total length, that many bytes go to the start of this buffer, and the source cursor
        /// moves past them to the next message. If this buffer cannot grow enough, nothing moves.
        /// CUdpSession calls CheckMessage first, so the length is in range and fully received.
        /// </summary>
        public void Retrieve(CPacket packet)
        {
            UInt16 wSize = (UInt16)BitConverter.ToInt16(packet.m_buf, packet.m_wOffset);
            if (GetBufferSize() < wSize) {
                if (ExpandIoBuffer(wSize) == false)
                    return;
            }

            System.Buffer.BlockCopy(packet.GetBuffer(), packet.m_wOffset, this.GetBuffer(), 0, wSize);
            packet.m_wOffset += wSize;
        }

        void IncOffset(UInt16 wLength)
        {
            m_wOffset += wLength;
        }

        /// <summary>
        /// Serializes one value by its declared type. TimeSpan and CPacket are matched by name
        /// first because their TypeCode is Object. Decimal, DBNull and Empty write nothing, so a
        /// reader finds no bytes for them.
        /// </summary>
        void WriteData(Type type, Object o)
        {
            if (type.Name == "TimeSpan") {
                WriteTimeSpan(o);
                return;
            }
            if (type.Name == "CPacket") {
                WriteCPacket((CPacket)o);
                return;
            }
            switch (Type.GetTypeCode(type)) {
                case TypeCode.Boolean:
                    WriteBool(o);
                    break;
                case TypeCode.Byte:
                    WriteByte(o);
                    break;
                case TypeCode.Char:
                    WriteChar(o);
                    break;
                case TypeCode.DateTime:
                    WriteDateTime(o);
                    break;
                case TypeCode.Double:
                    WriteDouble(o);
                    break;
                case TypeCode.Int16:
                    WriteShort(o);
                    break;
                case TypeCode.Int32:
                    WriteInt(o);
                    break;
                case TypeCode.Int64:
                    WriteLong(o);
                    break;
                case TypeCode.SByte:
                    WriteSByte(o);
                    break;
                case TypeCode.Single:
                    WriteFloat(o);
                    break;
                case TypeCode.String:
                    WriteString(o);
                    break;
                case TypeCode.UInt16:
                    WriteUShort(o);
                    break;
                case TypeCode.UInt32:
                    WriteUint(o);
                    break;
                case TypeCode.UInt64:
                    WriteULong(o);
                    break;
                case TypeCode.Object:
                    // Arrays are written as byte arrays; another element type fails the cast in
                    // WriteBytes.
                    if (type.IsArray) {
                        WriteBytes(o);
                    } else if (type.IsGenericType) {
                        System.Collections.IList l = o as System.Collections.IList;
                        if (l != null) {
                            Type utype = type.GetGenericArguments()[0];

                            WriteString(utype.Name);
                            WriteInt(l.Count);

                            System.Collections.IEnumerator ie = l.GetEnumerator();
                            while (ie.MoveNext()) {
                                WriteData(utype, ie.Current);
                            }
                        }
                    } else {
                        // Any other object is nested. A two-byte placeholder is written and its
                        // position kept, the object's fields are written, then the placeholder is
                        // patched with the bytes those fields took. With the placeholder at 30 and
                        // 10 bytes of fields the cursor ends at 42, and 42 - 2 - 30 = 10 is
                        // stored.
                        UInt16 wSize = SetEmtSize(0, 0); //< Set Size
                        this.Write(o); //< Write Data                    
                        SetEmtSize(wSize, (UInt16)(m_wOffset - 2 - wSize)); //< Set Ocupied Size 
                    }
                    break;
                case TypeCode.DBNull:
                    break;
                case TypeCode.Decimal:
                    break;
                case TypeCode.Empty:
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Mirror of WriteData. o carries the current value or instance, which matters for lists
        /// and nested objects because they are filled in place. A positive nMaxOffset bounds a
        /// nested object's block: once the cursor reaches it, the cursor is clamped there and false
        /// stops the enclosing Read, so later fields keep their current values.
        /// </summary>
        bool ReadData(Type type, ref Object o, int nMaxOffset = 0)
        {
            if (nMaxOffset > 0 && m_wOffset >= nMaxOffset) {
                m_wOffset = (UInt16)nMaxOffset;
                return false;
            }
            Boolean isSuccess = false;
            if (type.Name == "TimeSpan") {
                isSuccess = ReadTimeSpan(ref o);
                return isSuccess;
            }
            if (type.Name == "CPacket") {
                isSuccess = ReadCPacket(ref o);
                return isSuccess;
            }
            switch (Type.GetTypeCode(type)) {
                case TypeCode.Boolean:
                    isSuccess = ReadBool(ref o);
                    break;
                case TypeCode.Byte:
                    isSuccess = ReadByte(ref o);
                    break;
                case TypeCode.Char:
                    isSuccess = ReadChar(ref o);
                    break;
                case TypeCode.DateTime:
                    isSuccess = ReadDateTime(ref o);
                    break;
                case TypeCode.Double:
                    isSuccess = ReadDouble(ref o);
                    break;
                case TypeCode.Int16:
                    isSuccess = ReadShort(ref o);
                    break;
                case TypeCode.Int32:
                    isSuccess = ReadInt(ref o);
                    break;
                case TypeCode.Int64:
                    isSuccess = ReadLong(ref o);
                    break;
                case TypeCode.SByte:
                    isSuccess = ReadSByte(ref o);
                    break;
                case TypeCode.Single:
                    isSuccess = ReadFloat(ref o);
                    break;
                case TypeCode.String:
                    isSuccess = ReadString(ref o);
                    break;
                case TypeCode.UInt16:
                    isSuccess = ReadUShort(ref o);
                    break;
                case TypeCode.UInt32:
                    isSuccess = ReadUInt(ref o);
                    break;
                case TypeCode.UInt64:
                    isSuccess = ReadULong(ref o);
                    break;
                case TypeCode.Object:
                    if (type.IsArray) {
                        isSuccess = ReadBytes(ref o);
                    } else if (type.IsGenericType) {
                        // The target list must already exist in the field; a null field stays null
                        // and the read fails.
                        System.Collections.IList l = o as System.Collections.IList;
                        if (l != null) {
                            Type utype = type.GetGenericArguments()[0];
                            object c = 0;
                            object uname = string.Empty;

                            if (!ReadString(ref uname)) {
                                return false;
                            }
                            // The stored element type name must equal this field's, otherwise
                            // reading stops before any element is added.
                            if (!utype.Name.Equals(uname)) {
                                return false;
                            }
                            if (!ReadInt(ref c)) {
                                return false;
                            }

                            for (int i = 0; i < (int)c; i++) {
                                object ok;
                                // Strings have no parameterless constructor, so they start empty;
                                // other element types are created with Activator.CreateInstance
                                // and need one.
                                if (Type.GetTypeCode(utype) == TypeCode.String) {
                                    ok = string.Empty;
                                } else {
                                    ok = Activator.CreateInstance(utype);
                                }
                                if (!ReadData(utype, ref ok, nMaxOffset))
                                    return false;
                                l.Add(ok);
                            }
                            return true;
                        }
                    } else {
                        // Reads the stored size, reads the fields no further than that block, then
                        // skips any bytes the fields did not use, so the next field starts after
                        // the block. A size of 10 with 6 bytes read moves the cursor 4 more.
                        Object size = (UInt16)0;
                        if (ReadUShort(ref size) == false) {
                            return false;
                        }
                        UInt16 offset = m_wOffset;
                        this.Read(o, offset + (UInt16)size);
                        if ((UInt16)size > m_wOffset - offset) {
                            m_wOffset += (UInt16)((UInt16)size - (m_wOffset - offset));
                        }
                        isSuccess = true;
                    }
                    break;
                case TypeCode.DBNull:
                    break;
                case TypeCode.Decimal:
                    break;
                case TypeCode.Empty:
                    break;
                default:
                    break;
            }
            return isSuccess;
        }

        /// <summary>
        /// Writes fields in the order SortedReflection.Get returns for the runtime type. Read
        /// relies on that same order, so both sides must see the same field set, and t must not be
        /// null.
        /// </summary>
        public void Write<T>(T t)
        {
            FieldInfo[] fdInfo = SortedReflection.Get(t.GetType());

            foreach (FieldInfo fd in fdInfo) {
                WriteData(fd.FieldType, fd.GetValue(t));
            }
        }

        /// <summary>
        /// Fills t's fields in place and returns t. When a field fails, the remaining fields keep
        /// their values and t is still returned.
        /// </summary>
        public T Read<T>(T t, int nMaxOffset = 0)
        {
            FieldInfo[] fdInfo = SortedReflection.Get(t.GetType());

            foreach (FieldInfo fd in fdInfo) {
                object fdv = fd.GetValue(t);
                if (!ReadData(fd.FieldType, ref fdv, nMaxOffset)) {
                    return t;
                }
                fd.SetValue(t, fdv);
            }

            return t;
        }

        /// <summary>
        /// Appends a self-describing value: one TypeCode byte, then the value, counted in the
        /// single byte at OFFSET_PRE, which wraps after 255 values.
        /// </summary>
        public void WritePreData(Object data)
        {
            //Write Type & Data
            WriteByte((byte)Type.GetTypeCode(data.GetType()));
            WriteData(data.GetType(), data);

            //Package++
            m_buf[ByteHeader.OFFSET_PRE]++;
        }

        /// <summary>
        /// Reads back values written by WritePreData, starting at the current cursor, so it must be
        /// called where the first one begins. Each TypeCode byte becomes a System type by name; 9
        /// (Int32) becomes System.Int32. It returns null when the count byte or a type byte is 0,
        /// and a value whose read fails is still added with its starting value.
        /// </summary>
        public List<Object> ReadPreData()
        {
            //No Data
            byte nCount = m_buf[ByteHeader.OFFSET_PRE];
            if (nCount == 0)
                return null;

            List<Object> list = new List<Object>();
            for (int i = 0; i < nCount; i++) {
                Object type = (byte)0;
                ReadByte(ref type);

                //|TypeCode|
                if ((byte)type == (byte)0)
                    return null;

                Type Utype = Type.GetType("System." + Enum.GetName(typeof(TypeCode), type));
                Object data;
                if (Type.GetTypeCode(Utype) == TypeCode.String) {
                    data = string.Empty;
                } else {
                    data = Activator.CreateInstance(Utype);
                }
                
                ReadData(Utype, ref data);
                list.Add(data);
            }
            return list;
        }

        /// <summary>
        /// Serves the nested-object size slot in two ways. With wOffset 0 it writes a UInt16 at the
        /// cursor and returns the position used. With a position it overwrites those two bytes
        /// without moving the cursor and returns 0.
        /// </summary>
        UInt16 SetEmtSize(UInt16 wOffset, UInt16 wValue)
        {
            //Only Packet need plus offset
            if (wOffset == 0) {
                wOffset = m_wOffset;
                WriteUShort(wValue);
            }
            //Rewind case
            else {
                System.Buffer.BlockCopy(BitConverter.GetBytes((UInt16)wValue), 0, m_buf, wOffset, 2);
                wOffset = 0;
            }
            return wOffset;
        }

        /// <summary>
        /// Embeds a whole packet, header included, using its length field as the byte count;
        /// ReadCPacket reads that count back from the first two embedded bytes.
        /// </summary>
        void WriteCPacket(CPacket p)
        {
            UInt16 wPacketSize = p.GetSize();
            if (!CheckPacketSize(wPacketSize)) {
                return;
            }
            System.Buffer.BlockCopy(p.GetBuffer(), 0, m_buf, m_wOffset, wPacketSize);
            IncOffset(wPacketSize);
        }

        /// <summary>
        /// ToBinary keeps the DateTime's Kind, and ReadDateTime reverses it with FromBinary.
        /// </summary>
        void WriteDateTime(Object b)
        {
            WriteLong(((DateTime)b).ToBinary());
        }
        /// <summary>
        /// Stored as a double holding the total milliseconds.
        /// </summary>
        void WriteTimeSpan(Object b)
        {
            WriteDouble(((TimeSpan)b).TotalMilliseconds);
        }

        void WriteBool(Object b)
        {
            UInt16 wLength = sizeof(Boolean);
            if (!CheckPacketSize(wLength)) {
                return;
            }
            System.Buffer.BlockCopy(BitConverter.GetBytes((Boolean)b), 0, m_buf, m_wOffset, wLength);
            IncOffset(wLength);
        }
        /// <summary>
        /// Copies only the first byte of the two-byte short, which holds the value on a
        /// little-endian machine.
        /// </summary>
        void WriteByte(Object b)
        {
            UInt16 wLength = sizeof(Byte);
            if (!CheckPacketSize(wLength)) {
                return;
            }
            System.Buffer.BlockCopy(BitConverter.GetBytes((short)(Byte)b), 0, m_buf, m_wOffset, wLength);
            IncOffset(wLength);

        }
        void WriteChar(Object b)
        {
            UInt16 wLength = sizeof(Char);
            if (!CheckPacketSize(wLength)) {
                return;
            }
            System.Buffer.BlockCopy(BitConverter.GetBytes((Char)b), 0, m_buf, m_wOffset, wLength);
            IncOffset(wLength);
        }
        void WriteDouble(Object b)
        {
            UInt16 wLength = sizeof(Double);
            if (!CheckPacketSize(wLength)) {
                return;
            }
            System.Buffer.BlockCopy(BitConverter.GetBytes((Double)b), 0, m_buf, m_wOffset, wLength);
            IncOffset(wLength);
        }
        void WriteFloat(Object b)
        {
            UInt16 wLength = sizeof(float);
            if (!CheckPacketSize(wLength)) {
                return;
            }
            System.Buffer.BlockCopy(BitConverter.GetBytes((float)b), 0, m_buf, m_wOffset, wLength);
            IncOffset(wLength);
        }
        void WriteInt(Object b)
        {
            UInt16 wLength = sizeof(int);
            if (!CheckPacketSize(wLength)) {
                return;
            }
            System.Buffer.BlockCopy(BitConverter.GetBytes((Int32)b), 0, m_buf, m_wOffset, wLength);
            IncOffset(wLength);
        }

        void WriteLong(Object b)
        {
            UInt16 wLength = sizeof(Int64);
            if (!CheckPacketSize(wLength)) {
                return;
            }
            System.Buffer.BlockCopy(BitConverter.GetBytes((Int64)b), 0, m_buf, m_wOffset, wLength);
            IncOffset(wLength);
        }

        /// <summary>
        /// The sign-extended short supplies the byte: -1 becomes 0xFFFF, so 0xFF is written, and
        /// ReadSByte turns that back into -1.
        /// </summary>
        void WriteSByte(Object b)
        {
            UInt16 wLength = sizeof(Byte);
            if (!CheckPacketSize(wLength)) {
                return;
            }
            System.Buffer.BlockCopy(BitConverter.GetBytes((short)(SByte)b), 0, m_buf, m_wOffset, wLength);
            IncOffset(wLength);
        }
        void WriteShort(Object b)
        {
            UInt16 wLength = sizeof(Int16);
            if (!CheckPacketSize(wLength)) {
                return;
            }
            System.Buffer.BlockCopy(BitConverter.GetBytes((short)b), 0, m_buf, m_wOffset, wLength);
            IncOffset(wLength);
        }
        void WriteUint(Object b)
        {
            UInt16 wLength = sizeof(UInt32);
            if (!CheckPacketSize(wLength)) {
                return;
            }
            System.Buffer.BlockCopy(BitConverter.GetBytes((uint)b), 0, m_buf, m_wOffset, wLength);
            IncOffset(wLength);
        }

        void WriteULong(Object b)
        {
            UInt16 wLength = sizeof(UInt64);
            if (!CheckPacketSize(wLength)) {
                return;
            }
            System.Buffer.BlockCopy(BitConverter.GetBytes((ulong)b), 0, m_buf, m_wOffset, wLength);
            IncOffset(wLength);
        }
        void WriteUShort(Object b)
        {
            UInt16 wLength = sizeof(UInt16);
            if (!CheckPacketSize(wLength)) {
                return;
            }
            System.Buffer.BlockCopy(BitConverter.GetBytes((UInt16)b), 0, m_buf, m_wOffset, wLength);
            IncOffset(wLength);
        }


        /// <summary>
        /// Writes a UInt16 byte count, then the UTF-8 bytes, so "héllo" takes 2 + 6 = 8 bytes. A
        /// null string is written as empty, and a string past the buffer limit writes nothing.
        /// </summary>
        void WriteString(Object s)
        {
            if ((string)s == null)
                s = string.Empty;

            byte[] utf8Encoded = Encoding.UTF8.GetBytes((string)s);
            UInt16 wLength = (UInt16)(sizeof(UInt16) + utf8Encoded.Length);

            // Checked in int arithmetic because wLength above has already been narrowed to UInt16.
            if (sizeof(UInt16) + utf8Encoded.Length > ByteHeader.BUFSIZE_CLIENT_MAX ||
                !CheckPacketSize(wLength)) {
                return;
            }
            //Write Length of String
            System.Buffer.BlockCopy(BitConverter.GetBytes((UInt16)utf8Encoded.Length), 0, m_buf, m_wOffset, sizeof(UInt16));
            IncOffset(sizeof(UInt16));

            //Write String
            System.Buffer.BlockCopy(utf8Encoded, 0, m_buf, m_wOffset, utf8Encoded.Length);
            IncOffset((UInt16)utf8Encoded.Length);
        }

        /// <summary>
        /// Uses the same UInt16 count prefix as strings, and writes null as an empty array.
        /// </summary>
        void WriteBytes(Object b)
        {
            if (b == null)
                b = new byte[0];

            if (((byte[])b).Length > ByteHeader.BUFSIZE_CLIENT_MAX) {
                return;
            }

            UInt16 wLength = (UInt16)((byte[])b).Length;
            if (!CheckPacketSize((UInt16)(sizeof(UInt16) + wLength))) {
                return;
            }
            //Write Length of Data
            System.Buffer.BlockCopy(BitConverter.GetBytes((UInt16)wLength), 0, m_buf, m_wOffset, sizeof(UInt16));
            IncOffset(sizeof(UInt16));

            //Write Data
            System.Buffer.BlockCopy((byte[])b, 0, m_buf, m_wOffset, wLength);
            IncOffset(wLength);
        }

        /// <summary>
        /// Copies the embedded packet into the existing CPacket in p, expanding it if needed, and
        /// advances past it; the embedded length must fit within this packet's declared length.
        /// </summary>
        bool ReadCPacket(ref Object p)
        {
            UInt16 wSize = (UInt16)BitConverter.ToInt16(m_buf, m_wOffset);
            if (!CanRead(wSize)) {
                return false;
            }

            if (((CPacket)p).GetBufferSize() < wSize) {
                if (((CPacket)p).ExpandIoBuffer(wSize) == false)
                    return false;
            }
            System.Buffer.BlockCopy(m_buf, m_wOffset, ((CPacket)p).m_buf, 0, wSize);
            m_wOffset += wSize;

            return true;
        }

        bool ReadDateTime(ref Object b)
        {
            Object temp = (Int64)0;
            if (!ReadLong(ref temp))
            {
                return false;
            }

            b = DateTime.FromBinary((Int64)temp);
            return true;
        }
        /// <summary>
        /// temp starts as a boxed Int64, but ReadDouble replaces it with a Double.
        /// </summary>
        bool ReadTimeSpan(ref Object b)
        {
            Object temp = (Int64)0;
            if (!ReadDouble(ref temp))
            {
                return false;
            }

            b = TimeSpan.FromMilliseconds((Double)temp);
            return true;
        }

        bool ReadBool(ref Object b)
        {
            UInt16 wLength = sizeof(Boolean);
            if (!CanRead(wLength)) {
                return false;
            }
            b = BitConverter.ToBoolean(m_buf, m_wOffset);
            IncOffset(wLength);
            return true;
        }
        bool ReadByte(ref Object b)
        {
            UInt16 wLength = sizeof(Byte);
            if (!CanRead(wLength)) {
                return false;
            }
            b = m_buf[m_wOffset];
            IncOffset(wLength);
            return true;

        }
        bool ReadChar(ref Object b)
        {
            UInt16 wLength = sizeof(Char);
            if (!CanRead(wLength)) {
                return false;
            }
            b = BitConverter.ToChar(m_buf, m_wOffset);
            IncOffset(wLength);
            return true;
        }
        bool ReadDouble(ref Object b)
        {
            UInt16 wLength = sizeof(Double);
            if (!CanRead(wLength)) {
                return false;
            }
            b = BitConverter.ToDouble(m_buf, m_wOffset);
            IncOffset(wLength);
            return true;
        }
        bool ReadFloat(ref Object b)
        {
            UInt16 wLength = sizeof(float);
            if (!CanRead(wLength)) {
                return false;
            }
            b = BitConverter.ToSingle(m_buf, m_wOffset);
            IncOffset(wLength);
            return true;
        }
        bool ReadInt(ref Object b)
        {
            UInt16 wLength = sizeof(int);
            if (!CanRead(wLength)) {
                return false;
            }
            b = BitConverter.ToInt32(m_buf, m_wOffset);
            IncOffset(wLength);
            return true;
        }
        bool ReadLong(ref Object b)
        {
            UInt16 wLength = sizeof(Int64);
            if (!CanRead(wLength)) {
                return false;
            }
            b = BitConverter.ToInt64(m_buf, m_wOffset);
            IncOffset(wLength);
            return true;
        }
        /// <summary>
        /// The byte is reinterpreted, so 0xFF reads as -1.
        /// </summary>
        bool ReadSByte(ref Object b)
        {
            UInt16 wLength = sizeof(Byte);
            if (!CanRead(wLength)) {
                return false;
            }
            b = (SByte)m_buf[m_wOffset];
            IncOffset(wLength);
            return true;
        }
        bool ReadShort(ref Object b)
        {
            UInt16 wLength = sizeof(Int16);
            if (!CanRead(wLength)) {
                return false;
            }
            b = BitConverter.ToInt16(m_buf, m_wOffset);
            IncOffset(wLength);
            return true;
        }
        bool ReadUInt(ref Object b)
        {
            UInt16 wLength = sizeof(UInt32);
            if (!CanRead(wLength)) {
                return false;
            }
            b = BitConverter.ToUInt32(m_buf, m_wOffset);
            IncOffset(wLength);
            return true;
        }
        bool ReadULong(ref Object b)
        {
            UInt16 wLength = sizeof(UInt64);
            if (!CanRead(wLength)) {
                return false;
            }
            b = BitConverter.ToUInt64(m_buf, m_wOffset);
            IncOffset(wLength);
            return true;
        }
        bool ReadUShort(ref Object b)
        {
            UInt16 wLength = sizeof(UInt16);
            if (!CanRead(wLength)) {
                return false;
            }
            b = BitConverter.ToUInt16(m_buf, m_wOffset);
            IncOffset(wLength);
            return true;
        }

        /// <summary>
        /// The count prefix and the bytes it announces must both lie within the declared length. If
        /// the second check fails, the cursor has already moved past the prefix.
        /// </summary>
        bool ReadString(ref Object b)
        {
            UInt16 wLength = sizeof(UInt16);
            if (!CanRead(wLength)) {
                return false;
            }
            UInt16 wSize = (UInt16)BitConverter.ToInt16(m_buf, m_wOffset);
            IncOffset(wLength);
            if (!CanRead(wSize)) {
                return false;
            }
            b = Encoding.UTF8.GetString(m_buf, m_wOffset, wSize);
            IncOffset(wSize);
            return true;
        }

        /// <summary>
        /// Returns a fresh array copied out of the buffer and follows the same prefix rules as
        /// ReadString.
        /// </summary>
        bool ReadBytes(ref Object b)
        {
            UInt16 wLength = sizeof(UInt16);
            if (!CanRead(wLength)) {
                return false;
            }
            UInt16 wSize = (UInt16)BitConverter.ToInt16(m_buf, m_wOffset);
            IncOffset(wLength);
            if (!CanRead(wSize)) {
                return false;
            }
            byte[] data = new byte[wSize];
            System.Buffer.BlockCopy(m_buf, m_wOffset, data, 0, wSize);
            b = data;
            IncOffset(wSize);
            return true;
        }
    }

    /// <summary>
    /// Scrambles a finished packet in place, from OFFSET_CHECKSUM to its length field, and stores
    /// an XOR checksum of the plain bytes at OFFSET_CHECKSUM. Both sides must pass the same
    /// nNumber, since it picks the key entries.
    /// </summary>
    public static class Crypt
    {
        /// <summary>
        /// Key for trailing bytes that do not fill an 8-byte block, indexed by nNumber modulo its
        /// length.
        /// </summary>
        static readonly byte[] bKey = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
        /// <summary>
        /// Key for whole 8-byte blocks, indexed by nNumber modulo its length.
        /// </summary>
        static readonly Int64[] nKey = new Int64[] { 0x0, 0x0, 0x0, 0x0, 0x0, 0x0, 0x0, 0x0 };
        static readonly int nCheckSize = sizeof(Int64);

        /// <summary>
        /// Each full 8-byte block from OFFSET_CHECKSUM on is folded into the checksum in plain
        /// form, then overwritten with itself XOR the block key. With 21 bytes after
        /// OFFSET_CHECKSUM, two blocks go through this loop and the last 5 bytes go through the
        /// tail loop.
        /// </summary>
        public static void Encrypt(uint nNumber, CPacket packet)
        {
            UInt16 wSize = packet.GetSize();
            int offset = ByteHeader.OFFSET_CHECKSUM;
            Int64 data = 0;

            for (; offset + nCheckSize <= wSize; offset += nCheckSize)
            {
                Int64 tmp = BitConverter.ToInt64(packet.GetBuffer(), offset);
                data ^= tmp;
                System.Buffer.BlockCopy(BitConverter.GetBytes(tmp ^ nKey[nNumber % (nKey.Length)]), 0, packet.GetBuffer(), offset, nCheckSize);
            }

            // Leftover bytes are folded one by one into the low checksum bytes before each is
            // XORed with the byte key.
            if ((wSize - ByteHeader.OFFSET_CHECKSUM) % nCheckSize != 0)
            {
                byte[] bTemp = BitConverter.GetBytes(data);
                for (int i = offset; i < wSize; ++i)
                {
                    bTemp[i - offset] ^= packet.GetBuffer()[i];
                    packet.GetBuffer()[i] ^= bKey[nNumber % (bKey.Length)];
                }
                data = BitConverter.ToInt64(bTemp, 0);
            }
            // The checksum overwrites the first scrambled block, so the plain bytes in that slot
            // are not kept. Decrypt treats them as zero, so the slot must hold zeros before
            // Encrypt for the check to pass.
            System.Buffer.BlockCopy(BitConverter.GetBytes(data), 0, packet.GetBuffer(), ByteHeader.OFFSET_CHECKSUM, nCheckSize);
        }

        /// <summary>
        /// Undoes Encrypt and returns whether the recomputed checksum equals the stored one.
        /// </summary>
        public static bool Decrypt(uint nNumber, CPacket packet)
        {
            UInt16 wSize = packet.GetSize();
            int offset = ByteHeader.OFFSET_CHECKSUM;
            Int64 cal = BitConverter.ToInt64(packet.GetBuffer(), ByteHeader.OFFSET_CHECKSUM);
            Int64 data = 0;

            // Replaces the stored checksum with the block key, so that slot decrypts to zero below
            // and adds nothing to the recomputed checksum.
            System.Buffer.BlockCopy(BitConverter.GetBytes(data ^ nKey[nNumber % (nKey.Length)]), 0, packet.GetBuffer(), ByteHeader.OFFSET_CHECKSUM, nCheckSize);
            for (; offset + nCheckSize <= wSize; offset += nCheckSize)
            {
                System.Buffer.BlockCopy(
                    BitConverter.GetBytes(BitConverter.ToInt64(packet.GetBuffer(), offset) ^ nKey[nNumber % (nKey.Length)])
                    , 0, packet.GetBuffer(), offset, nCheckSize);

                data ^= BitConverter.ToInt64(packet.GetBuffer(), offset);
            }

            if ((wSize - ByteHeader.OFFSET_CHECKSUM) % nCheckSize != 0)
            {
                byte[] bTemp = BitConverter.GetBytes(data);
                for (int i = offset; i < wSize; ++i)
                {
                    // Runs in the reverse order of Encrypt, unscrambling first and folding second,
                    // so both sides fold plain bytes.
                    packet.GetBuffer()[i] ^= bKey[nNumber % (bKey.Length)];
                    bTemp[i - offset] ^= packet.GetBuffer()[i];
                }
                data = BitConverter.ToInt64(bTemp, 0);
            }
            // On a mismatch the packet is still left decrypted.
            if (cal != data)
            {
                return false;
            }
            return true;
        }
    }
}
