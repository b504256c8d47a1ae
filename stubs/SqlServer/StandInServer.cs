// Part of the SQL Server stand-in (see Program.cs): the TDS listener and the procedure runner.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn
{
    /// <summary>
    /// Listens for SqlClient on 127.0.0.1 and runs the stored procedures of the loaded scripts on
    /// one in-memory SQLite database, one call at a time. Answers PRELOGIN, LOGIN7 (any login),
    /// RPC calls with nvarchar parameters and ATTENTION; nothing else.
    /// </summary>
    public sealed class StandInServer : IDisposable
    {
        const byte DoneToken = 0xFD, DoneProcToken = 0xFE, DoneInProcToken = 0xFF;
        const int DoneMore = 0x01, DoneError = 0x02, DoneCount = 0x10, DoneAttention = 0x20;
        const int SelectCommand = 0xC1, InsertCommand = 0xC3;
        // Latin1_General_CI_AS
        static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
        static readonly Regex BatchEnd = new Regex(@"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase);
        static readonly Regex CreateProcedure = new Regex(@"^(?:\s|--[^\n]*)*CREATE\s+PROC(?:EDURE)?\s+(\w+)(.*?)\bAS\b(.*)$", RegexOptions.Singleline | RegexOptions.IgnoreCase);
        static readonly Regex Declaration = new Regex(@"@(\w+)\s+(\w+(?:\s*\([^)]*\))?)(?:\s*=\s*('(?:[^']|'')*'|[^\s,]+))?");

        sealed record Parameter(string Name, string Type, bool HasDefault, string Default);
        sealed record Procedure(List<Parameter> Parameters, string Body);

        sealed class ServerError : Exception
        {
            public readonly int Number;
            public ServerError(int number, string message) : base(message) { Number = number; }
        }

        readonly SqliteConnection database = new SqliteConnection("Data Source=:memory:");
        readonly Dictionary<string, Procedure> procedures = new Dictionary<string, Procedure>(StringComparer.OrdinalIgnoreCase);
        readonly TcpListener listener;

        /// <summary>
        /// Loads the scripts into a fresh database and starts listening on the port.
        /// </summary>
        public StandInServer(int port, IEnumerable<string> scriptPaths)
        {
            database.Open();
            foreach (string path in scriptPaths) Load(File.ReadAllText(path));
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            new Thread(Accept) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            listener.Stop();
            lock (database) database.Dispose();
        }

        /// <summary>
        /// Splits the script at GO lines, keeps each CREATE PROCEDURE by name with its declared
        /// parameters, and runs every other batch on SQLite as it is.
        /// </summary>
        void Load(string script)
        {
            foreach (string batch in BatchEnd.Split(script))
            {
                if (batch.Trim().Length == 0) continue;
                Match match = CreateProcedure.Match(batch);
                if (match.Success)
                {
                    List<Parameter> parameters = new List<Parameter>();
                    foreach (Match declared in Declaration.Matches(match.Groups[2].Value))
                    {
                        string text = declared.Groups[3].Value;
                        string value = text.StartsWith("'") ? text.Substring(1, text.Length - 2).Replace("''", "'")
                            : text.Equals("NULL", StringComparison.OrdinalIgnoreCase) ? null : text;
                        parameters.Add(new Parameter(declared.Groups[1].Value, declared.Groups[2].Value, declared.Groups[3].Success, value));
                    }
                    // A second CREATE PROCEDURE of the same name replaces the first here, while
                    // SQL Server rejects that batch because the object already exists.
                    procedures[match.Groups[1].Value] = new Procedure(parameters, match.Groups[3].Value);
                    continue;
                }
                using (SqliteCommand command = database.CreateCommand())
                {
                    command.CommandText = batch;
                    // Batches other than procedures run as SQLite SQL, so T-SQL that SQLite does
                    // not parse fails here though SQL Server would run it.
                    command.ExecuteNonQuery();
                }
            }
        }

        void Accept()
        {
            try
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }
            catch (SocketException) { } // the listener was stopped
            catch (ObjectDisposedException) { }
        }

        void Serve(TcpClient client)
        {
            using (client)
            using (NetworkStream stream = client.GetStream())
            {
                try
                {
                    byte[] message;
                    while ((message = ReadMessage(stream, out byte type)) != null)
                    {
                        switch (type)
                        {
                            case 0x12: Send(stream, PreloginAnswer()); break;
                            case 0x10: Send(stream, LoginAnswer()); break;
                            case 0x03: Send(stream, Call(message)); break;
                            case 0x06: Send(stream, Tokens(w => Done(w, DoneToken, DoneAttention, 0, 0))); break;
                            default:
                                // SQL batches, such as commands of CommandType.Text, get this
                                // error here, while SQL Server runs them.
                                Send(stream, Tokens(w => { Error(w, 50000, "The stand-in runs stored procedure calls only."); Done(w, DoneToken, DoneError, 0, 0); }));
                                break;
                        }
                    }
                }
                catch (IOException) { } // the client went away
            }
        }

        /// <summary>
        /// Reads the packets of one message and returns their data, or null when the client closed.
        /// Status bit 0x01 marks the last packet; the other bits (such as a connection reset) do
        /// not matter here.
        /// </summary>
        static byte[] ReadMessage(Stream stream, out byte type)
        {
            MemoryStream message = new MemoryStream();
            byte[] header = new byte[8];
            type = 0;
            do
            {
                if (stream.ReadAtLeast(header, header.Length, false) < header.Length) return null;
                type = header[0];
                byte[] data = new byte[(header[2] << 8 | header[3]) - header.Length];
                stream.ReadExactly(data);
                message.Write(data);
            } while ((header[1] & 0x01) == 0);
            return message.ToArray();
        }

        /// <summary>
        /// Sends one message as tabular-result packets of at most 4096 bytes.
        /// </summary>
        static void Send(Stream stream, byte[] message)
        {
            const int PacketData = 4096 - 8;
            byte id = 1;
            int offset = 0;
            do
            {
                int length = Math.Min(PacketData, message.Length - offset);
                byte[] packet = new byte[8 + length];
                packet[0] = 0x04;
                packet[1] = (byte)(offset + length == message.Length ? 0x01 : 0x00);
                packet[2] = (byte)(packet.Length >> 8);
                packet[3] = (byte)packet.Length;
                packet[6] = id++;
                Array.Copy(message, offset, packet, 8, length);
                stream.Write(packet);
                offset += length;
            } while (offset < message.Length);
        }

        static byte[] PreloginAnswer()
        {
            // VERSION, ENCRYPTION, INSTOPT and MARS, each as token, offset and length, then their
            // data: version 15.0.2000, encryption NOT_SUP (so the client starts no TLS), the
            // instance accepted and MARS off.
            return new byte[]
            {
                0x00, 0, 21, 0, 6, 0x01, 0, 27, 0, 1, 0x02, 0, 28, 0, 1, 0x04, 0, 29, 0, 1, 0xFF,
                15, 0, 0x07, 0xD0, 0, 0, 0x02, 0x00, 0x00,
            };
        }

        static byte[] LoginAnswer()
        {
            return Tokens(w =>
            {
                // ENVCHANGE of the SQL collation, which SqlClient needs for string parameters.
                Token(w, 0xE3, e => { e.Write((byte)7); e.Write((byte)Collation.Length); e.Write(Collation); e.Write((byte)0); });
                // LOGINACK: T-SQL interface, TDS 7.4 (big-endian), server name and version.
                Token(w, 0xAD, a => { a.Write((byte)1); a.Write(new byte[] { 0x74, 0, 0, 0x04 }); BVarchar(a, "SqlServerStandIn"); a.Write(new byte[] { 15, 0, 0x07, 0xD0 }); });
                Done(w, DoneToken, 0, 0, 0);
            });
        }

        /// <summary>
        /// Answers one RPC request: the procedure's result sets, the affected count and return
        /// status 0, or an ERROR token that SqlClient raises as SqlException.
        /// </summary>
        byte[] Call(byte[] message)
        {
            return Tokens(w =>
            {
                try
                {
                    Run(w, new BinaryReader(new MemoryStream(message)));
                    // The return status is always 0 here, while SQL Server sends the value of the
                    // procedure's RETURN statement.
                    w.Write((byte)0x79);
                    w.Write(0);
                    Done(w, DoneProcToken, 0, 0, 0);
                }
                catch (Exception e) when (e is ServerError || e is SqliteException)
                {
                    // SQLite failures, such as a key violation, reach SqlClient as number 50000
                    // with SQLite's message, not the number and text SQL Server would give, such
                    // as 2627 for a duplicate primary key.
                    Error(w, e is ServerError error ? error.Number : 50000, e.Message);
                    Done(w, DoneProcToken, DoneError, 0, 0);
                }
            });
        }

        void Run(BinaryWriter w, BinaryReader request)
        {
            request.BaseStream.Position = request.ReadInt32(); // past ALL_HEADERS
            ushort nameLength = request.ReadUInt16();
            // A call by procedure ID becomes a name starting with #, which no stored name can
            // match because Load keeps only word characters. Any call by ID, which SQL Server
            // runs, therefore ends in error 2812 here.
            string name = nameLength == 0xFFFF ? "#" + request.ReadUInt16() : Unicode(request.ReadBytes(nameLength * 2));
            request.ReadUInt16(); // option flags
            Dictionary<string, string> given = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            while (request.BaseStream.Position < request.BaseStream.Length)
            {
                string parameter = Unicode(request.ReadBytes(request.ReadByte() * 2)).TrimStart('@');
                byte status = request.ReadByte();
                if (request.ReadByte() != 0xE7) throw new ServerError(8016, "The stand-in takes nvarchar parameters only.");
                ushort maxLength = request.ReadUInt16();
                request.ReadBytes(Collation.Length);
                string value = maxLength == 0xFFFF ? ReadPlp(request) : ReadText(request);
                // Status 0x02 asks for the parameter's default, as if it were not sent.
                if ((status & 0x02) == 0) given[parameter] = value;
            }
            if (!procedures.TryGetValue(name, out Procedure procedure))
                throw new ServerError(2812, "Could not find stored procedure '" + name + "'.");
            foreach (string parameter in given.Keys)
                if (!procedure.Parameters.Exists(p => p.Name.Equals(parameter, StringComparison.OrdinalIgnoreCase)))
                    throw new ServerError(8145, "@" + parameter + " is not a parameter for procedure " + name + ".");

            lock (database)
            {
                using (SqliteCommand command = database.CreateCommand())
                {
                    command.CommandText = procedure.Body;
                    foreach (Parameter parameter in procedure.Parameters)
                    {
                        if (!given.TryGetValue(parameter.Name, out string value))
                        {
                            if (!parameter.HasDefault)
                                throw new ServerError(201, "Procedure or function '" + name + "' expects parameter '@" + parameter.Name + "', which was not supplied.");
                            value = parameter.Default;
                        }
                        command.Parameters.AddWithValue("@" + parameter.Name, Convert(value, parameter.Type));
                    }
                    using (SqliteDataReader reader = command.ExecuteReader())
                    {
                        do
                        {
                            if (reader.FieldCount > 0) Results(w, reader);
                        } while (reader.NextResult());
                        if (reader.RecordsAffected >= 0) Done(w, DoneInProcToken, DoneMore | DoneCount, InsertCommand, reader.RecordsAffected);
                    }
                }
            }
        }

        /// <summary>
        /// Converts a parameter's text to its declared type as SQL Server does: nvarchar(n) keeps n
        /// characters, bit takes True, False, 1 or 0.
        /// </summary>
        static object Convert(string value, string type)
        {
            if (value == null) return DBNull.Value;
            string declared = type.ToLowerInvariant();
            if (declared.Contains("char"))
            {
                Match length = Regex.Match(declared, @"\(\s*(\d+)");
                int max = length.Success ? int.Parse(length.Groups[1].Value) : int.MaxValue;
                return value.Length > max ? value.Substring(0, max) : value;
            }
            string text = value.Trim().ToLowerInvariant();
            if (declared == "bit" && (text == "true" || text == "1")) return 1L;
            if (declared == "bit" && (text == "false" || text == "0")) return 0L;
            // Declared types other than char types and bit, such as int, always give error 8114
            // here, while SQL Server converts a numeric string such as '5' to int.
            throw new ServerError(8114, "Error converting data type nvarchar to " + declared + ".");
        }

        /// <summary>
        /// Writes one result set. Column types come from the table's declared types: bit as such,
        /// any other as nvarchar.
        /// </summary>
        static void Results(BinaryWriter w, SqliteDataReader reader)
        {
            string[] types = new string[reader.FieldCount];
            w.Write((byte)0x81);
            w.Write((ushort)types.Length);
            for (int i = 0; i < types.Length; i++)
            {
                types[i] = reader.GetDataTypeName(i).ToLowerInvariant();
                w.Write(0); // user type
                w.Write((ushort)0x0001); // nullable
                // Every column not declared bit goes out as nvarchar, so an int or date column
                // reaches the client as a string. SQL Server instead sends the column's own type.
                if (types[i] == "bit") w.Write(new byte[] { 0x68, 1 });
                else
                {
                    w.Write((byte)0xE7);
                    w.Write((ushort)8000);
                    w.Write(Collation);
                }
                BVarchar(w, reader.GetName(i));
            }
            long rows = 0;
            for (; reader.Read(); rows++)
            {
                w.Write((byte)0xD1);
                for (int i = 0; i < types.Length; i++)
                {
                    bool isNull = reader.IsDBNull(i);
                    if (types[i] == "bit")
                    {
                        w.Write((byte)(isNull ? 0 : 1));
                        if (!isNull) w.Write((byte)(reader.GetInt64(i) != 0 ? 1 : 0));
                    }
                    else if (isNull) w.Write((ushort)0xFFFF);
                    else
                    {
                        byte[] text = Encoding.Unicode.GetBytes(reader.GetString(i));
                        w.Write((ushort)text.Length);
                        w.Write(text);
                    }
                }
            }
            Done(w, DoneInProcToken, DoneMore | DoneCount, SelectCommand, rows);
        }

        static void Error(BinaryWriter w, int number, string message)
        {
            Token(w, 0xAA, e =>
            {
                e.Write(number);
                e.Write((byte)1); // state
                e.Write((byte)16); // class: an error that the user can correct
                e.Write((ushort)message.Length);
                e.Write(Encoding.Unicode.GetBytes(message));
                BVarchar(e, "SqlServerStandIn");
                BVarchar(e, "");
                e.Write(1); // line
            });
        }

        static void Done(BinaryWriter w, byte token, int status, int command, long count)
        {
            w.Write(token);
            w.Write((ushort)status);
            w.Write((ushort)command);
            w.Write(count);
        }

        static void Token(BinaryWriter w, byte token, Action<BinaryWriter> write)
        {
            byte[] data = Tokens(write);
            w.Write(token);
            w.Write((ushort)data.Length);
            w.Write(data);
        }

        static byte[] Tokens(Action<BinaryWriter> write)
        {
            MemoryStream data = new MemoryStream();
            using (BinaryWriter w = new BinaryWriter(data)) write(w);
            return data.ToArray();
        }

        static void BVarchar(BinaryWriter w, string text)
        {
            w.Write((byte)text.Length);
            w.Write(Encoding.Unicode.GetBytes(text));
        }

        static string ReadText(BinaryReader request)
        {
            ushort length = request.ReadUInt16();
            return length == 0xFFFF ? null : Unicode(request.ReadBytes(length));
        }

        /// <summary>
        /// Reads a value sent in chunks (nvarchar(max), for strings over 4000 characters).
        /// </summary>
        static string ReadPlp(BinaryReader request)
        {
            if (request.ReadUInt64() == ulong.MaxValue) return null;
            MemoryStream data = new MemoryStream();
            for (uint length; (length = request.ReadUInt32()) != 0;) data.Write(request.ReadBytes((int)length));
            return Unicode(data.ToArray());
        }

        static string Unicode(byte[] bytes)
        {
            return Encoding.Unicode.GetString(bytes);
        }
    }
}
