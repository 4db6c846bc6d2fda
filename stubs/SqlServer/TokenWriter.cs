// Stand-in for SQL Server: writes the TDS tokens of an answer and sends them as packets.
using System;
using System.IO;
using System.Text;

namespace SqlServer
{
    public class TokenWriter
    {
        public const byte DoneToken = 0xFD, DoneProcToken = 0xFE, DoneInProcToken = 0xFF;
        public const ushort DoneMore = 0x0001, DoneError = 0x0002, DoneCount = 0x0010, DoneAttention = 0x0020;
        public const ushort CommandSelect = 0xC1;

        // Latin1_General_CI_AS
        private static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
        private readonly MemoryStream buffer = new MemoryStream();
        private readonly BinaryWriter writer;

        public TokenWriter()
        {
            writer = new BinaryWriter(buffer);
        }

        public void Raw(byte[] data)
        {
            writer.Write(data);
        }

        /// <summary>
        /// The acknowledgement carries a fixed TDS and server version whatever the client sent. SQL
        /// Server reports its own version and the TDS version it agrees on with the client.
        /// </summary>
        public void LoginAck(string programName)
        {
            writer.Write((byte)0xAD);
            writer.Write((ushort)(10 + programName.Length * 2));
            writer.Write(new byte[] { 1, 0x74, 0x00, 0x00, 0x04 });
            BVarchar(programName);
            writer.Write(new byte[] { 11, 0, 0, 0 });
        }

        public void EnvChangeDatabase(string database)
        {
            writer.Write((byte)0xE3);
            writer.Write((ushort)(3 + database.Length * 4));
            writer.Write((byte)1);
            BVarchar(database);
            BVarchar(database);
        }

        public void EnvChangeCollation()
        {
            writer.Write((byte)0xE3);
            writer.Write((ushort)8);
            writer.Write((byte)7);
            writer.Write((byte)Collation.Length);
            writer.Write(Collation);
            writer.Write((byte)0);
        }

        public void Done(byte token, ushort status, ushort command, long count)
        {
            writer.Write(token);
            writer.Write(status);
            writer.Write(command);
            writer.Write(count);
        }

        public void Error(string message)
        {
            const string server = "SqlServer";
            writer.Write((byte)0xAA);
            writer.Write((ushort)(4 + 1 + 1 + 2 + message.Length * 2 + 1 + server.Length * 2 + 1 + 4));
            writer.Write(50000);
            writer.Write((byte)1);
            writer.Write((byte)16);
            writer.Write((ushort)message.Length);
            writer.Write(Encoding.Unicode.GetBytes(message));
            BVarchar(server);
            BVarchar("");
            writer.Write(1);
        }

        /// <summary>
        /// Every column is flagged nullable here, and any kind other than the five letters becomes
        /// NVARCHAR(MAX) with one fixed collation. SQL Server reports each column's declared type
        /// and nullability.
        /// </summary>
        public void ColumnMetadata(string[] names, char[] kinds)
        {
            writer.Write((byte)0x81);
            writer.Write((ushort)names.Length);
            for (int i = 0; i < names.Length; i++)
            {
                writer.Write(0u);
                writer.Write((ushort)0x0001);
                TypeInfo(kinds[i]);
                BVarchar(names[i]);
            }
        }

        public void Row(char[] kinds, object[] values)
        {
            writer.Write((byte)0xD1);
            for (int i = 0; i < kinds.Length; i++)
                Value(kinds[i], values[i]);
        }

        public void ReturnValue(int ordinal, string name, char kind, object value)
        {
            writer.Write((byte)0xAC);
            writer.Write((ushort)ordinal);
            BVarchar("@" + name);
            writer.Write((byte)0x01);
            writer.Write(0u);
            writer.Write((ushort)0x0001);
            TypeInfo(kind);
            Value(kind, value);
        }

        /// <summary>
        /// Kinds: I INTN 4, L INTN 8, B BITN, D DATETIMN, F FLTN 8, S NVARCHAR(MAX).
        /// </summary>
        private void TypeInfo(char kind)
        {
            switch (kind)
            {
                case 'I': writer.Write(new byte[] { 0x26, 4 }); break;
                case 'L': writer.Write(new byte[] { 0x26, 8 }); break;
                case 'B': writer.Write(new byte[] { 0x68, 1 }); break;
                case 'D': writer.Write(new byte[] { 0x6F, 8 }); break;
                case 'F': writer.Write(new byte[] { 0x6D, 8 }); break;
                default:
                    writer.Write((byte)0xE7);
                    writer.Write((ushort)0xFFFF);
                    writer.Write(Collation);
                    break;
            }
        }

        private void Value(char kind, object value)
        {
            bool isNull = value == null || value is DBNull;
            switch (kind)
            {
                case 'I': writer.Write((byte)(isNull ? 0 : 4)); if (!isNull) writer.Write(Convert.ToInt32(value)); break;
                case 'L': writer.Write((byte)(isNull ? 0 : 8)); if (!isNull) writer.Write(Convert.ToInt64(value)); break;
                case 'B': writer.Write((byte)(isNull ? 0 : 1)); if (!isNull) writer.Write(Convert.ToBoolean(value)); break;
                case 'F': writer.Write((byte)(isNull ? 0 : 8)); if (!isNull) writer.Write(Convert.ToDouble(value)); break;
                case 'D':
                    writer.Write((byte)(isNull ? 0 : 8));
                    if (!isNull)
                    {
                        DateTime date = Convert.ToDateTime(value);
                        int ticks = (int)Math.Round(date.TimeOfDay.TotalMilliseconds * 0.3);
                        writer.Write((date.Date - new DateTime(1900, 1, 1)).Days + ticks / 25920000);
                        writer.Write(ticks % 25920000);
                    }
                    break;
                default:
                    if (isNull)
                    {
                        writer.Write(ulong.MaxValue);
                        break;
                    }
                    byte[] text = Encoding.Unicode.GetBytes(Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture));
                    writer.Write((ulong)text.Length);
                    if (text.Length > 0)
                    {
                        writer.Write(text.Length);
                        writer.Write(text);
                    }
                    writer.Write(0);
                    break;
            }
        }

        private void BVarchar(string text)
        {
            writer.Write((byte)text.Length);
            writer.Write(Encoding.Unicode.GetBytes(text));
        }

        /// <summary>Sends the answer as tabular-result packets of at most 4096 bytes.</summary>
        public void Send(Stream stream)
        {
            byte[] data = buffer.ToArray();
            byte packetId = 1;
            int offset = 0;
            do
            {
                // Packets are cut at a fixed 4096 bytes here, while SQL Server uses the packet
                // size agreed at login.
                int size = Math.Min(4096 - 8, data.Length - offset);
                bool last = offset + size == data.Length;
                byte[] packet = new byte[size + 8];
                packet[0] = 0x04;
                packet[1] = (byte)(last ? 0x01 : 0x00);
                packet[2] = (byte)(packet.Length >> 8);
                packet[3] = (byte)packet.Length;
                packet[6] = packetId++;
                Array.Copy(data, offset, packet, 8, size);
                stream.Write(packet, 0, packet.Length);
                offset += size;
            }
            while (offset < data.Length);
        }
    }
}
