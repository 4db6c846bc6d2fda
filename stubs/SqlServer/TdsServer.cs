// Stand-in for SQL Server: speaks the part of TDS 7.4 that System.Data.SqlClient uses here
// (PRELOGIN without encryption, LOGIN7, SQL batch, RPC) and hands each request to SqlEngine.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace SqlServer
{
    public class TdsServer
    {
        private readonly TcpListener listener;
        private readonly SqlEngine engine = new SqlEngine();

        /// <summary>Listens on 127.0.0.1 at port (0 takes a free one) and serves each connection on its own thread.</summary>
        public TdsServer(int port)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            new Thread(Accept) { IsBackground = true }.Start();
        }

        public int Port
        {
            get { return ((IPEndPoint)listener.LocalEndpoint).Port; }
        }

        public void Stop()
        {
            listener.Stop();
        }

        private void Accept()
        {
            try
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }
            catch (SocketException) { }
            catch (ObjectDisposedException) { }
        }

        private void Serve(TcpClient client)
        {
            using (client)
            using (NetworkStream stream = client.GetStream())
            {
                try
                {
                    byte type;
                    byte[] message;
                    while ((message = ReadMessage(stream, out type)) != null)
                    {
                        TokenWriter answer = new TokenWriter();
                        try
                        {
                            switch (type)
                            {
                                case 0x12: PreLogin(answer); break;
                                // Every LOGIN7 is accepted without its credentials or requested
                                // database being read, and the session always reports master. SQL
                                // Server instead checks the login and switches to the requested
                                // database.
                                case 0x10: Login(answer); break;
                                case 0x01: engine.Batch(Encoding.Unicode.GetString(message, AllHeaders(message), message.Length - AllHeaders(message)), answer); break;
                                case 0x03: Rpc(message, answer); break;
                                case 0x06: answer.Done(TokenWriter.DoneToken, TokenWriter.DoneAttention, 0, 0); break;
                                default: throw new NotSupportedException("TDS message type 0x" + type.ToString("X2") + " is not supported");
                            }
                        }
                        catch (Exception ex)
                        {
                            answer.Error(ex.Message);
                            answer.Done(TokenWriter.DoneToken, TokenWriter.DoneError, 0, 0);
                        }
                        answer.Send(stream);
                    }
                }
                catch (IOException) { }
            }
        }

        /// <summary>One client message, joined from its packets; null when the client has gone.</summary>
        private static byte[] ReadMessage(Stream stream, out byte type)
        {
            MemoryStream message = new MemoryStream();
            byte[] header = new byte[8];
            type = 0;
            do
            {
                if (!ReadExactly(stream, header))
                    return null;
                type = header[0];
                byte[] payload = new byte[((header[2] << 8) | header[3]) - 8];
                if (!ReadExactly(stream, payload))
                    return null;
                message.Write(payload, 0, payload.Length);
            }
            while ((header[1] & 0x01) == 0);
            return message.ToArray();
        }

        private static bool ReadExactly(Stream stream, byte[] buffer)
        {
            for (int read = 0, n; read < buffer.Length; read += n)
                if ((n = stream.Read(buffer, read, buffer.Length - read)) == 0)
                    return false;
            return true;
        }

        private static int AllHeaders(byte[] message)
        {
            return BitConverter.ToInt32(message, 0);
        }

        /// <summary>
        /// The client's own options are never read and encryption is always refused here. SQL
        /// Server can offer or require TLS after pre-login.
        /// </summary>
        private static void PreLogin(TokenWriter answer)
        {
            // VERSION, ENCRYPTION = not supported, INSTOPT, MARS = off; then the option data.
            answer.Raw(new byte[] {
                0x00, 0, 21, 0, 6, 0x01, 0, 27, 0, 1, 0x02, 0, 28, 0, 1, 0x04, 0, 29, 0, 1, 0xFF,
                11, 0, 0, 0, 0, 0, 0x02, 0x00, 0x00 });
        }

        private static void Login(TokenWriter answer)
        {
            answer.LoginAck("SQL Server stand-in");
            answer.EnvChangeDatabase("master");
            answer.EnvChangeCollation();
            answer.Done(TokenWriter.DoneToken, 0, 0, 0);
        }

        private void Rpc(byte[] message, TokenWriter answer)
        {
            BinaryReader reader = new BinaryReader(new MemoryStream(message, AllHeaders(message), message.Length - AllHeaders(message)));
            ushort nameLength = reader.ReadUInt16();
            string name;
            // Only ProcID 10 is accepted here, while SQL Server also takes its other numbered
            // system procedures.
            if (nameLength != 0xFFFF)
                name = Encoding.Unicode.GetString(reader.ReadBytes(nameLength * 2));
            else if (reader.ReadUInt16() == 10)
                name = "sp_executesql";
            else
                throw new NotSupportedException("Only sp_executesql is supported by ProcID");
            reader.ReadUInt16();

            List<SqlEngine.Argument> arguments = new List<SqlEngine.Argument>();
            while (reader.BaseStream.Position < reader.BaseStream.Length)
            {
                SqlEngine.Argument argument = new SqlEngine.Argument();
                argument.Name = Encoding.Unicode.GetString(reader.ReadBytes(reader.ReadByte() * 2)).TrimStart('@');
                byte status = reader.ReadByte();
                argument.Output = (status & 0x01) != 0;
                argument.UseDefault = (status & 0x02) != 0;
                argument.Value = ReadValue(reader);
                arguments.Add(argument);
            }
            engine.Rpc(name, arguments, answer);
        }

        /// <summary>A parameter's TYPE_INFO and value; DBNull for NULL.</summary>
        private static object ReadValue(BinaryReader reader)
        {
            byte type = reader.ReadByte();
            switch (type)
            {
                case 0x26: // INTN
                case 0x68: // BITN
                case 0x6D: // FLTN
                case 0x6F: // DATETIMN
                    reader.ReadByte();
                    byte length = reader.ReadByte();
                    if (length == 0)
                        return DBNull.Value;
                    byte[] data = reader.ReadBytes(length);
                    if (type == 0x68)
                        return data[0] != 0;
                    if (type == 0x6D)
                        return length == 4 ? BitConverter.ToSingle(data, 0) : BitConverter.ToDouble(data, 0);
                    if (type == 0x6F)
                        return length == 4
                            ? new DateTime(1900, 1, 1).AddDays(BitConverter.ToUInt16(data, 0)).AddMinutes(BitConverter.ToUInt16(data, 2))
                            : new DateTime(1900, 1, 1).AddDays(BitConverter.ToInt32(data, 0)).AddMilliseconds(Math.Round(BitConverter.ToInt32(data, 4) * 10 / 3.0));
                    return length == 1 ? data[0] : length == 2 ? BitConverter.ToInt16(data, 0) : length == 4 ? BitConverter.ToInt32(data, 0) : (object)BitConverter.ToInt64(data, 0);
                case 0xE7: // NVARCHAR
                case 0xA7: // BIGVARCHR
                    ushort maxLength = reader.ReadUInt16();
                    reader.ReadBytes(5);
                    byte[] text = maxLength == 0xFFFF ? ReadPlp(reader) : ReadShortLength(reader);
                    if (text == null)
                        return DBNull.Value;
                    return (type == 0xE7 ? Encoding.Unicode : Encoding.GetEncoding(28591)).GetString(text);
                // Parameter types outside these six throw here. SQL Server accepts many more, such
                // as decimal, varbinary and uniqueidentifier.
                default:
                    throw new NotSupportedException("Parameter type 0x" + type.ToString("X2") + " is not supported");
            }
        }

        private static byte[] ReadShortLength(BinaryReader reader)
        {
            ushort length = reader.ReadUInt16();
            return length == 0xFFFF ? null : reader.ReadBytes(length);
        }

        private static byte[] ReadPlp(BinaryReader reader)
        {
            if (reader.ReadUInt64() == ulong.MaxValue)
                return null;
            MemoryStream data = new MemoryStream();
            for (uint chunk; (chunk = reader.ReadUInt32()) > 0; )
                data.Write(reader.ReadBytes((int)chunk), 0, (int)chunk);
            return data.ToArray();
        }
    }
}
