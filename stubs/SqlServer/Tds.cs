// Stand-in of the restaurant's SQL Server (not SQL Server itself): speaks enough TDS 7.x on 127.0.0.1 for
// Mono's System.Data.SqlClient: PRELOGIN without encryption, LOGIN7, SQL batches and RPC calls
// (sp_executesql and stored procedures by name). Results go back as NVARCHAR text columns.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace SqlServer
{
    public class Server
    {
        const int PacketSize = 4096;
        static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
        readonly TcpListener listener;
        readonly Catalogs catalogs;

        public Server(int port, string scripts, string data)
        {
            catalogs = new Catalogs(scripts, data);
            listener = new TcpListener(IPAddress.Loopback, port);
        }

        public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

        public void Start()
        {
            listener.Start();
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        var client = listener.AcceptTcpClient();
                        new Thread(() => Serve(client)) { IsBackground = true }.Start();
                    }
                }
                catch (SocketException)
                {
                }
            }) { IsBackground = true }.Start();
        }

        public void Stop() => listener.Stop();

        public static int Main(string[] args)
        {
            if (args.Length != 3)
            {
                Console.Error.WriteLine("usage: mono SqlServer.exe PORT SCRIPTS-FOLDER DATA-FOLDER");
                return 2;
            }
            var server = new Server(int.Parse(args[0]), args[1], args[2]);
            server.Start();
            Console.WriteLine("SQL Server stand-in listening on 127.0.0.1," + server.Port);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }

        void Serve(TcpClient client)
        {
            using (client)
            using (var stream = client.GetStream())
            {
                string database = null;
                try
                {
                    while (true)
                    {
                        byte type;
                        var message = ReadMessage(stream, out type);
                        if (message == null)
                            return;
                        var reply = new Reply();
                        switch (type)
                        {
                            case 0x12:
                                WritePacket(stream, 0x04, PreLogin());
                                continue;
                            case 0x10:
                                database = Login(message, reply);
                                break;
                            case 0x01:
                                Batch(database, message, reply);
                                break;
                            case 0x03:
                                Rpc(database, message, reply);
                                break;
                            case 0x06:
                                reply.Done(0xFD, 0x20, 0);
                                break;
                            default:
                                reply.Error(0, "The stand-in does not take TDS messages of type " + type + ".");
                                reply.Done(0xFD, 0x02, 0);
                                break;
                        }
                        WritePacket(stream, 0x04, reply.Bytes());
                    }
                }
                catch (IOException)
                {
                }
            }
        }

        static byte[] ReadMessage(Stream stream, out byte type)
        {
            var message = new MemoryStream();
            type = 0;
            while (true)
            {
                var header = ReadExactly(stream, 8);
                if (header == null)
                    return null;
                type = header[0];
                int length = header[2] << 8 | header[3];
                var body = ReadExactly(stream, length - 8);
                if (body == null)
                    return null;
                message.Write(body, 0, body.Length);
                if ((header[1] & 0x01) != 0)
                    return message.ToArray();
            }
        }

        static byte[] ReadExactly(Stream stream, int count)
        {
            var buffer = new byte[count];
            for (int read = 0; read < count;)
            {
                int n = stream.Read(buffer, read, count - read);
                if (n <= 0)
                    return null;
                read += n;
            }
            return buffer;
        }

        static void WritePacket(Stream stream, byte type, byte[] data)
        {
            int offset = 0;
            byte id = 1;
            do
            {
                int chunk = Math.Min(PacketSize - 8, data.Length - offset);
                bool last = offset + chunk == data.Length;
                var packet = new byte[chunk + 8];
                packet[0] = type;
                packet[1] = (byte)(last ? 1 : 0);
                packet[2] = (byte)(packet.Length >> 8);
                packet[3] = (byte)packet.Length;
                // SPID bytes 4 and 5 stay zero; SQL Server puts the session ID there.
                packet[6] = id++;
                Array.Copy(data, offset, packet, 8, chunk);
                stream.Write(packet, 0, packet.Length);
                offset += chunk;
            } while (offset < data.Length);
            stream.Flush();
        }

        /// <summary>VERSION, ENCRYPTION (not supported, so nothing is encrypted), INSTOPT, THREADID, MARS.</summary>
        static byte[] PreLogin()
        {
            var options = new[] { new byte[] { 14, 0, 0, 0, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, new byte[0], new byte[] { 0 } };
            var bytes = new List<byte>();
            int offset = options.Length * 5 + 1;
            for (int i = 0; i < options.Length; i++)
            {
                bytes.AddRange(new[] { (byte)i, (byte)(offset >> 8), (byte)offset, (byte)0, (byte)options[i].Length });
                offset += options[i].Length;
            }
            bytes.Add(0xFF);
            foreach (var option in options)
                bytes.AddRange(option);
            return bytes.ToArray();
        }

        /// <summary>Any user and password; the database is the login's Initial Catalog.</summary>
        string Login(byte[] message, Reply reply)
        {
            int offset = BitConverter.ToUInt16(message, 68), length = BitConverter.ToUInt16(message, 70);
            string database = Encoding.Unicode.GetString(message, offset, length * 2);
            if (database == "")
                database = "master";
            if (!catalogs.Exists(database))
            {
                reply.Error(4060, "Cannot open database \"" + database + "\" requested by the login. The login failed.");
                reply.Done(0xFD, 0x02, 0);
                return null;
            }
            reply.EnvChange(1, database);
            reply.Token(0xE3, w => { w.Write((byte)7); w.Write((byte)5); w.Write(Collation); w.Write((byte)0); });
            // The packet size is fixed at 4096 whatever LOGIN7 asks for, while SQL Server grants
            // the size the client requests.
            reply.EnvChange(4, PacketSize.ToString());
            reply.Token(0xAD, w =>
            {
                w.Write((byte)1);
                w.Write(new byte[] { 0x74, 0, 0, 4 });
                Reply.BVarChar(w, "SQL Server stand-in");
                w.Write(new byte[] { 14, 0, 0, 0 });
            });
            reply.Done(0xFD, 0, 0);
            return database;
        }

        void Batch(string database, byte[] message, Reply reply)
        {
            int headers = BitConverter.ToInt32(message, 0);
            string sql = Encoding.Unicode.GetString(message, headers, message.Length - headers);
            Run(reply, 0xFD, () => catalogs.Execute(database, sql, new Dictionary<string, object>()));
        }

        void Rpc(string database, byte[] message, Reply reply)
        {
            var r = new BinaryReader(new MemoryStream(message), Encoding.Unicode);
            r.BaseStream.Position = BitConverter.ToInt32(message, 0);
            int nameLength = r.ReadUInt16();
            // Of the well-known procedure IDs, only sp_executesql's is recognized. Others, such as
            // sp_prepare or sp_prepexec, become "?" and then fail with error 2812.
            string procedure = nameLength == 0xFFFF ? (r.ReadUInt16() == 10 ? "sp_executesql" : "?") : new string(r.ReadChars(nameLength));
            r.ReadUInt16();
            var parameters = new List<KeyValuePair<string, object>>();
            while (r.BaseStream.Position < r.BaseStream.Length)
            {
                string name = new string(r.ReadChars(r.ReadByte()));
                // The status flags are skipped, so output parameters are never sent back in
                // RETURNVALUE tokens as SQL Server sends them.
                r.ReadByte();
                parameters.Add(new KeyValuePair<string, object>(name, TypeReader.Value(r)));
            }
            Run(reply, 0xFF, () =>
            {
                if (procedure == "sp_executesql")
                    return catalogs.Execute(database, (string)parameters[0].Value,
                        parameters.Skip(2).ToDictionary(p => p.Key, p => p.Value, StringComparer.OrdinalIgnoreCase));
                return catalogs.Call(database, procedure, parameters.ToDictionary(p => p.Key, p => p.Value, StringComparer.OrdinalIgnoreCase));
            });
            // The return status is always 0 here; SQL Server sends the procedure's RETURN value.
            reply.Token(0x79, w => w.Write(0));
            reply.Done(0xFE, 0, 0);
        }

        /// <summary>Writes each statement's result set or row count; an error becomes an ERROR token, as SQL Server sends it.</summary>
        static void Run(Reply reply, byte done, Func<List<Result>> execute)
        {
            try
            {
                var results = execute();
                for (int i = 0; i < results.Count; i++)
                {
                    var result = results[i];
                    if (result.Columns != null)
                        reply.Table(result.Columns, result.Rows, Collation);
                    reply.Done(done, (ushort)(0x10 | (done == 0xFD && i < results.Count - 1 ? 0x01 : 0)), result.Count);
                }
                if (results.Count == 0 && done == 0xFD)
                    reply.Done(done, 0, 0);
            }
            catch (SqlError e)
            {
                // Results of statements before the failing one are lost, though those statements
                // did run. SQL Server sends their results ahead of the error.
                reply.Error(e.Number, e.Message);
                reply.Done(done, 0x02, 0);
            }
        }
    }

    /// <summary>A TDS token stream being written.</summary>
    class Reply
    {
        readonly MemoryStream stream = new MemoryStream();
        readonly BinaryWriter writer;

        public Reply()
        {
            writer = new BinaryWriter(stream, Encoding.Unicode);
        }

        public byte[] Bytes() => stream.ToArray();

        public static void BVarChar(BinaryWriter w, string s)
        {
            w.Write((byte)s.Length);
            w.Write(Encoding.Unicode.GetBytes(s));
        }

        /// <summary>A token with a two-byte length before its data.</summary>
        public void Token(byte token, Action<BinaryWriter> write)
        {
            var data = new MemoryStream();
            write(new BinaryWriter(data, Encoding.Unicode));
            writer.Write(token);
            if (token != 0x79)
                writer.Write((ushort)data.Length);
            writer.Write(data.ToArray());
        }

        public void EnvChange(byte type, string value) => Token(0xE3, w => { w.Write(type); BVarChar(w, value); BVarChar(w, ""); });

        public void Error(int number, string message) => Token(0xAA, w =>
        {
            w.Write(number);
            w.Write((byte)1);
            w.Write((byte)16);
            w.Write((ushort)message.Length);
            w.Write(Encoding.Unicode.GetBytes(message));
            BVarChar(w, "stand-in");
            BVarChar(w, "");
            w.Write(1);
        });

        public void Done(byte token, ushort status, long count)
        {
            writer.Write(token);
            writer.Write(status);
            writer.Write((ushort)0xC1);
            writer.Write(count);
        }

        /// <summary>COLMETADATA with every column as NVARCHAR(4000), then a ROW a row.</summary>
        public void Table(List<string> columns, List<string[]> rows, byte[] collation)
        {
            writer.Write((byte)0x81);
            writer.Write((ushort)columns.Count);
            foreach (var column in columns)
            {
                writer.Write(0);
                writer.Write((ushort)1);
                // Every column goes out as NVARCHAR, so SqlDataReader.GetInt32 or GetDateTime on a
                // numeric or date column throws InvalidCastException. SQL Server sends the
                // column's own type.
                writer.Write((byte)0xE7);
                writer.Write((ushort)8000);
                writer.Write(collation);
                BVarChar(writer, column);
            }
            foreach (var row in rows)
            {
                writer.Write((byte)0xD1);
                foreach (var value in row)
                {
                    if (value == null)
                    {
                        writer.Write((ushort)0xFFFF);
                        continue;
                    }
                    var bytes = Encoding.Unicode.GetBytes(value);
                    writer.Write((ushort)bytes.Length);
                    writer.Write(bytes);
                }
            }
        }
    }

    /// <summary>Reads an RPC parameter's TYPE_INFO and value.</summary>
    static class TypeReader
    {
        public static object Value(BinaryReader r)
        {
            byte type = r.ReadByte();
            switch (type)
            {
                case 0x1F: return DBNull.Value;
                case 0x30: return (long)r.ReadByte();
                case 0x32: return (long)r.ReadByte();
                case 0x34: return (long)r.ReadInt16();
                case 0x38: return (long)r.ReadInt32();
                case 0x7F: return r.ReadInt64();
                case 0x3E: return r.ReadDouble();
                case 0x3B: return (double)r.ReadSingle();
                case 0x26:
                case 0x68:
                case 0x6D:
                case 0x6F:
                    r.ReadByte();
                    return Fixed(type, r.ReadBytes(r.ReadByte()));
                case 0x6A:
                case 0x6C:
                    r.ReadByte();
                    r.ReadByte();
                    int scale = r.ReadByte();
                    var value = r.ReadBytes(r.ReadByte());
                    if (value.Length == 0)
                        return DBNull.Value;
                    decimal number = 0;
                    for (int i = value.Length - 1; i >= 1; i--)
                        number = number * 256 + value[i];
                    number /= (decimal)Math.Pow(10, scale);
                    // A decimal or numeric parameter becomes a double, losing digits past double
                    // precision; SQL Server keeps the exact value.
                    return (double)(value[0] == 1 ? number : -number);
                case 0xE7:
                case 0xEF:
                case 0xA7:
                case 0xAF:
                    int max = r.ReadUInt16();
                    r.ReadBytes(5);
                    var text = max == 0xFFFF ? Plp(r) : Short(r);
                    if (text == null)
                        return DBNull.Value;
                    return type == 0xE7 || type == 0xEF ? Encoding.Unicode.GetString(text) : Encoding.UTF8.GetString(text);
                case 0x63:
                case 0x23:
                    r.ReadInt32();
                    r.ReadBytes(5);
                    int length = r.ReadInt32();
                    if (length == -1)
                        return DBNull.Value;
                    var bytes = r.ReadBytes(length);
                    return type == 0x63 ? Encoding.Unicode.GetString(bytes) : Encoding.UTF8.GetString(bytes);
                default:
                    // The IOException ends the connection in Serve with no reply, whereas SQL
                    // Server accepts every TDS parameter type.
                    throw new IOException("the stand-in does not read parameters of TDS type 0x" + type.ToString("X2"));
            }
        }

        static byte[] Short(BinaryReader r)
        {
            int length = r.ReadUInt16();
            return length == 0xFFFF ? null : r.ReadBytes(length);
        }

        static byte[] Plp(BinaryReader r)
        {
            if (r.ReadUInt64() == ulong.MaxValue)
                return null;
            var all = new MemoryStream();
            for (int chunk; (chunk = r.ReadInt32()) > 0;)
                all.Write(r.ReadBytes(chunk), 0, chunk);
            return all.ToArray();
        }

        static object Fixed(byte type, byte[] v)
        {
            if (v.Length == 0)
                return DBNull.Value;
            switch (type)
            {
                case 0x6D:
                    return v.Length == 4 ? BitConverter.ToSingle(v, 0) : BitConverter.ToDouble(v, 0);
                case 0x6F:
                    return new DateTime(1900, 1, 1).AddDays(BitConverter.ToInt32(v, 0)).AddMilliseconds(BitConverter.ToUInt32(v, 4) * 10 / 3.0);
                default:
                    return v.Length == 8 ? BitConverter.ToInt64(v, 0) : v.Length == 4 ? BitConverter.ToInt32(v, 0) : v.Length == 2 ? BitConverter.ToInt16(v, 0) : v[0];
            }
        }
    }
}
