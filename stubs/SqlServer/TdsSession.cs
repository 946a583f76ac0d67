// Stand-in for SQL Server: one client connection speaking TDS 7.4 in clear (no encryption):
// PRELOGIN, LOGIN7, RPC requests (stored procedures and sp_executesql) and attention.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Sockets;
using System.Text;

namespace SqlServerStandIn
{
    class TdsSession
    {
        const byte PreLogin = 0x12, Login7 = 0x10, Rpc = 0x03, Attention = 0x06, Reply = 0x04;
        const ushort DoneMore = 0x01, DoneError = 0x02, DoneCount = 0x10, DoneAttention = 0x20;
        /// <summary>
        /// The packet size is fixed at 4096 whatever the client asks for in LOGIN7, and the
        /// ENVCHANGE in LoginReply tells the client so, whereas SQL Server would take the requested
        /// size.
        /// </summary>
        const int PacketSize = 4096;
        const ushort SpExecuteSql = 10;
        static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
        static readonly Encoding Ansi;

        static TdsSession()
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            Ansi = Encoding.GetEncoding(1252);
        }

        readonly TcpClient client;
        readonly Stream stream;
        readonly Database database;
        string databaseName = "master";

        public TdsSession(TcpClient client, Database database)
        {
            this.client = client;
            this.stream = client.GetStream();
            this.database = database;
        }

        public void Run()
        {
            try
            {
                byte type;
                byte[] message;
                while ((message = ReadMessage(out type)) != null)
                {
                    switch (type)
                    {
                        // The reply refuses encryption, so a client whose connection string
                        // demands it (Encrypt=true) fails to connect here, whereas SQL Server
                        // would set up TLS.
                        case PreLogin: Send(PreLoginReply()); break;
                        case Login7: Send(LoginReply(message)); break;
                        case Rpc: Send(RpcReply(message)); break;
                        case Attention: Send(Done(0xFD, DoneAttention, 0)); break;
                        // A command without parameters, which SqlClient sends as a SQL batch
                        // rather than as RPC, gets this error, and so does a transaction-manager
                        // request.
                        default: Send(Error("Only RPC requests are served by this stand-in.", 0xFD)); break;
                    }
                }
            }
            catch (IOException)
            {
                // The client went away.
            }
            finally
            {
                client.Close();
            }
        }

        /// <summary>Reads packets up to the one with the end-of-message bit; null at end of stream.</summary>
        byte[] ReadMessage(out byte type)
        {
            var message = new MemoryStream();
            var header = new byte[8];
            type = 0;
            while (true)
            {
                if (!ReadFully(header))
                {
                    return null;
                }
                type = header[0];
                var body = new byte[((header[2] << 8) | header[3]) - 8];
                if (!ReadFully(body))
                {
                    return null;
                }
                message.Write(body, 0, body.Length);
                if ((header[1] & 0x01) != 0)
                {
                    return message.ToArray();
                }
            }
        }

        bool ReadFully(byte[] buffer)
        {
            int read = 0;
            while (read < buffer.Length)
            {
                int n = stream.Read(buffer, read, buffer.Length - read);
                if (n == 0)
                {
                    return false;
                }
                read += n;
            }
            return true;
        }

        /// <summary>Sends a reply split into packets of the negotiated size, the last with EOM.</summary>
        void Send(byte[] reply)
        {
            int offset = 0;
            byte packetId = 1;
            do
            {
                int length = Math.Min(PacketSize - 8, reply.Length - offset);
                bool last = offset + length == reply.Length;
                var packet = new byte[length + 8];
                packet[0] = Reply;
                packet[1] = (byte)(last ? 0x01 : 0x00);
                packet[2] = (byte)((length + 8) >> 8);
                packet[3] = (byte)(length + 8);
                packet[6] = packetId++;
                Buffer.BlockCopy(reply, offset, packet, 8, length);
                stream.Write(packet, 0, packet.Length);
                offset += length;
            } while (offset < reply.Length);
        }

        static byte[] PreLoginReply()
        {
            // Options: VERSION, ENCRYPTION (not supported), INSTOPT, THREADID (empty), MARS (off).
            byte[][] values = { new byte[] { 16, 0, 0, 0, 0, 0 }, new byte[] { 0x02 }, new byte[] { 0 }, new byte[0], new byte[] { 0 } };
            var w = new Writer();
            int offset = values.Length * 5 + 1;
            for (int i = 0; i < values.Length; i++)
            {
                w.Byte((byte)i);
                w.Byte((byte)(offset >> 8)); w.Byte((byte)offset);
                w.Byte((byte)(values[i].Length >> 8)); w.Byte((byte)values[i].Length);
                offset += values[i].Length;
            }
            w.Byte(0xFF);
            foreach (byte[] value in values)
            {
                w.Bytes(value);
            }
            return w.ToArray();
        }

        /// <summary>
        /// No user name or password is checked and the database name is not looked up, so any login
        /// succeeds and every name shares the one SQLite file.
        /// </summary>
        byte[] LoginReply(byte[] login)
        {
            // The database name's offset and length stand at bytes 68 and 70 of LOGIN7.
            int offset = BitConverter.ToUInt16(login, 68), length = BitConverter.ToUInt16(login, 70);
            if (length > 0)
            {
                databaseName = Encoding.Unicode.GetString(login, offset, length * 2);
            }
            var w = new Writer();
            EnvChange(w, 1, Encoding.Unicode.GetBytes(databaseName), true);
            EnvChange(w, 7, Collation, false);
            EnvChange(w, 4, Encoding.Unicode.GetBytes(PacketSize.ToString(CultureInfo.InvariantCulture)), true);
            string program = "Microsoft SQL Server";
            w.Byte(0xAD);
            w.UShort((ushort)(1 + 4 + 1 + program.Length * 2 + 4));
            w.Byte(1);
            w.Bytes(new byte[] { 0x74, 0x00, 0x00, 0x04 });
            w.BVarChar(program);
            w.Bytes(new byte[] { 16, 0, 0, 0 });
            w.Bytes(Done(0xFD, 0, 0));
            return w.ToArray();
        }

        static void EnvChange(Writer w, byte type, byte[] value, bool isText)
        {
            w.Byte(0xE3);
            w.UShort((ushort)(1 + 1 + value.Length + 1));
            w.Byte(type);
            w.Byte((byte)(isText ? value.Length / 2 : value.Length));
            w.Bytes(value);
            w.Byte(0);
        }

        byte[] RpcReply(byte[] request)
        {
            try
            {
                var r = new Reader(request);
                r.Take(r.Int() - 4);
                ushort nameLength = r.UShort();
                string name = nameLength == 0xFFFF ? null : Encoding.Unicode.GetString(r.Take(nameLength * 2));
                ushort procId = nameLength == 0xFFFF ? r.UShort() : (ushort)0;
                r.UShort();
                var arguments = new List<Parameter>();
                while (!r.AtEnd)
                {
                    arguments.Add(ReadParameter(r));
                }

                Outcome outcome;
                // Requests from all connections run one at a time on the shared Database, unlike
                // SQL Server's concurrent sessions.
                lock (database)
                {
                    if (name != null)
                    {
                        outcome = database.Call(name, arguments);
                    }
                    else if (procId == SpExecuteSql && arguments.Count >= 2)
                    {
                        // The parameter declaration list in the second argument is skipped, so
                        // types come only from how each value was sent, and a mismatch with the
                        // declaration is never reported.
                        outcome = database.Execute((string)arguments[0].Value, arguments.GetRange(2, arguments.Count - 2));
                    }
                    else
                    {
                        throw new SqlError("Only sp_executesql is served among the system procedures.");
                    }
                }
                // The whole outcome is built before anything is sent, so when a later statement
                // fails, the result sets of earlier statements are lost, though their changes stay
                // in the SQLite file; SQL Server would send those result sets ahead of the error.
                return OutcomeReply(outcome);
            }
            catch (Exception e)
            {
                // Whatever made the request fail goes back as an error, which SqlClient throws
                // as SqlException.
                return Error(e.Message, 0xFE);
            }
        }

        static Parameter ReadParameter(Reader r)
        {
            var parameter = new Parameter();
            parameter.Name = Encoding.Unicode.GetString(r.Take(r.Byte() * 2)).TrimStart('@');
            parameter.IsOutput = (r.Byte() & 0x01) != 0;
            byte type = r.Byte();
            switch (type)
            {
                case 0x26: // INTN
                case 0x68: // BITN
                case 0x6D: // FLTN
                case 0x6F: // DATETIMN
                    r.Byte();
                    int length = r.Byte();
                    parameter.Value = length == 0 ? null : Fixed(type, r.Take(length));
                    break;
                case 0xA7: // BIGVARCHR
                case 0xE7: // NVARCHAR
                    ushort maxLength = r.UShort();
                    r.Take(5);
                    Encoding encoding = type == 0xE7 ? Encoding.Unicode : Ansi;
                    if (maxLength == 0xFFFF)
                    {
                        byte[] plp = r.Plp();
                        parameter.Value = plp == null ? null : encoding.GetString(plp);
                    }
                    else
                    {
                        ushort valueLength = r.UShort();
                        parameter.Value = valueLength == 0xFFFF ? null : encoding.GetString(r.Take(valueLength));
                    }
                    break;
                case 0x23: // TEXT
                case 0x63: // NTEXT
                    r.Int();
                    r.Take(5);
                    int textLength = r.Int();
                    parameter.Value = textLength == -1 ? null : (type == 0x63 ? Encoding.Unicode : Ansi).GetString(r.Take(textLength));
                    break;
                default:
                    // Parameters of any other type, such as uniqueidentifier, decimal or
                    // datetime2, make the request fail.
                    throw new NotSupportedException("Parameter type 0x" + type.ToString("X2") + " is not served by this stand-in.");
            }
            return parameter;
        }

        static object Fixed(byte type, byte[] value)
        {
            if (type == 0x6F)
            {
                var day = new DateTime(1900, 1, 1);
                if (value.Length == 4)
                {
                    return day.AddDays(BitConverter.ToUInt16(value, 0)).AddMinutes(BitConverter.ToUInt16(value, 2));
                }
                return day.AddDays(BitConverter.ToInt32(value, 0)).AddMilliseconds(BitConverter.ToUInt32(value, 4) * 10 / 3.0);
            }
            if (type == 0x6D)
            {
                return value.Length == 4 ? BitConverter.ToSingle(value, 0) : BitConverter.ToDouble(value, 0);
            }
            switch (value.Length)
            {
                case 1: return (long)value[0];
                case 2: return (long)BitConverter.ToInt16(value, 0);
                case 4: return (long)BitConverter.ToInt32(value, 0);
                default: return BitConverter.ToInt64(value, 0);
            }
        }

        static byte[] OutcomeReply(Outcome outcome)
        {
            var w = new Writer();
            foreach (object item in outcome.Items)
            {
                var result = item as ResultSet;
                if (result == null)
                {
                    w.Bytes(Done(0xFF, DoneMore | DoneCount, (int)item));
                    continue;
                }
                w.Byte(0x81);
                w.UShort((ushort)result.Names.Count);
                for (int i = 0; i < result.Names.Count; i++)
                {
                    w.Int(0);
                    w.UShort(0x0001);
                    TypeInfo(w, result.Types[i]);
                    w.BVarChar(result.Names[i]);
                }
                foreach (object[] row in result.Rows)
                {
                    w.Byte(0xD1);
                    for (int i = 0; i < row.Length; i++)
                    {
                        Value(w, result.Types[i], row[i]);
                    }
                }
                w.Bytes(Done(0xFF, DoneMore | DoneCount, result.Rows.Count));
            }
            w.Byte(0x79);
            w.Int(outcome.ReturnStatus);
            for (int i = 0; i < outcome.Outputs.Count; i++)
            {
                Parameter output = outcome.Outputs[i];
                w.Byte(0xAC);
                w.UShort((ushort)i);
                w.BVarChar("@" + output.Name);
                w.Byte(0x01);
                w.Int(0);
                w.UShort(0x0001);
                TypeInfo(w, output.Type);
                Value(w, output.Type, output.Value);
            }
            w.Bytes(Done(0xFE, 0, 0));
            return w.ToArray();
        }

        static void TypeInfo(Writer w, SqlType type)
        {
            switch (type)
            {
                case SqlType.TinyInt: w.Byte(0x26); w.Byte(1); break;
                case SqlType.Int: w.Byte(0x26); w.Byte(4); break;
                case SqlType.BigInt: w.Byte(0x26); w.Byte(8); break;
                case SqlType.Bit: w.Byte(0x68); w.Byte(1); break;
                case SqlType.Float: w.Byte(0x6D); w.Byte(8); break;
                case SqlType.DateTime: w.Byte(0x6F); w.Byte(8); break;
                // Every text column and output parameter goes out as NVARCHAR(MAX) with one fixed
                // collation, whatever length was declared.
                default: w.Byte(0xE7); w.UShort(0xFFFF); w.Bytes(Collation); break;
            }
        }

        static void Value(Writer w, SqlType type, object value)
        {
            if (type == SqlType.NVarChar)
            {
                if (value == null)
                {
                    w.Long(-1);
                    return;
                }
                byte[] text = Encoding.Unicode.GetBytes(Convert.ToString(value, CultureInfo.InvariantCulture));
                w.Long(text.Length);
                if (text.Length > 0)
                {
                    w.Int(text.Length);
                    w.Bytes(text);
                }
                w.Int(0);
                return;
            }
            if (value == null)
            {
                w.Byte(0);
                return;
            }
            switch (type)
            {
                case SqlType.TinyInt: w.Byte(1); w.Byte(Convert.ToByte(value)); break;
                case SqlType.Int: w.Byte(4); w.Int(Convert.ToInt32(value)); break;
                case SqlType.BigInt: w.Byte(8); w.Long(Convert.ToInt64(value)); break;
                case SqlType.Bit: w.Byte(1); w.Byte(Convert.ToBoolean(value) ? (byte)1 : (byte)0); break;
                case SqlType.Float: w.Byte(8); w.Bytes(BitConverter.GetBytes(Convert.ToDouble(value))); break;
                case SqlType.DateTime:
                    DateTime time = value is DateTime ? (DateTime)value : DateTime.Parse((string)value, CultureInfo.InvariantCulture);
                    var day = new DateTime(1900, 1, 1);
                    w.Byte(8);
                    w.Int((time.Date - day).Days);
                    w.Int((int)Math.Round((time - time.Date).TotalMilliseconds * 3 / 10));
                    break;
            }
        }

        static byte[] Done(byte token, ushort status, int count)
        {
            var w = new Writer();
            w.Byte(token);
            w.UShort(status);
            w.UShort(0);
            w.Long(count);
            return w.ToArray();
        }

        byte[] Error(string message, byte doneToken)
        {
            var w = new Writer();
            var body = new Writer();
            // Every error carries number 50000, class 16 and state 1, not the number SQL Server
            // would use for that failure.
            body.Int(50000);
            body.Byte(1);
            body.Byte(16);
            body.UShort((ushort)message.Length);
            body.Bytes(Encoding.Unicode.GetBytes(message));
            body.BVarChar("SqlServerStandIn");
            body.BVarChar("");
            body.Int(1);
            byte[] token = body.ToArray();
            w.Byte(0xAA);
            w.UShort((ushort)token.Length);
            w.Bytes(token);
            w.Bytes(Done(doneToken, DoneError, 0));
            return w.ToArray();
        }

        class Writer
        {
            readonly MemoryStream buffer = new MemoryStream();
            public void Byte(byte value) { buffer.WriteByte(value); }
            public void Bytes(byte[] value) { buffer.Write(value, 0, value.Length); }
            public void UShort(ushort value) { Bytes(BitConverter.GetBytes(value)); }
            public void Int(int value) { Bytes(BitConverter.GetBytes(value)); }
            public void Long(long value) { Bytes(BitConverter.GetBytes(value)); }
            public void BVarChar(string value) { Byte((byte)value.Length); Bytes(Encoding.Unicode.GetBytes(value)); }
            public byte[] ToArray() { return buffer.ToArray(); }
        }

        class Reader
        {
            readonly byte[] data;
            int position;
            public Reader(byte[] data) { this.data = data; }
            public bool AtEnd { get { return position >= data.Length; } }
            public byte Byte() { return data[position++]; }
            public ushort UShort() { position += 2; return BitConverter.ToUInt16(data, position - 2); }
            public int Int() { position += 4; return BitConverter.ToInt32(data, position - 4); }
            public byte[] Take(int count)
            {
                var value = new byte[count];
                Buffer.BlockCopy(data, position, value, 0, count);
                position += count;
                return value;
            }
            /// <summary>A partially length-prefixed value: total length, then chunks up to a zero one.</summary>
            public byte[] Plp()
            {
                long total = BitConverter.ToInt64(Take(8), 0);
                if (total == -1)
                {
                    return null;
                }
                var value = new MemoryStream();
                int chunk;
                while ((chunk = Int()) != 0)
                {
                    value.Write(Take(chunk), 0, chunk);
                }
                return value.ToArray();
            }
        }
    }
}
