/*
 * Stand-in for Microsoft SQL Server: a small TDS 7.x endpoint on 127.0.0.1, written from the
 * protocol's public documentation (MS-TDS). It answers pre-login (no encryption) and a SQL login
 * (any user and password), runs each SQL batch on one SQLite database and returns result sets
 * (a column that holds bytes as varbinary(max), every other column as nvarchar(max)) and row counts,
 * and takes the metadata queries and the bulk load (INSERT BULK + bulk load data) that SqlBulkCopy
 * sends. RPC requests for sp_executesql (what SqlClient sends for a command with parameters) run their
 * statement the same way with each parameter bound to its @name; other procedures are refused.
 * No Windows login or transactions.
 * Start: mono SqlServer.exe <port> [SQLite database file; without one, a database in memory]
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Mono.Data.Sqlite;

namespace SqlServer
{
    public class TdsEndpoint
    {
        private readonly TcpListener _listener;
        internal readonly SqliteConnection Database;

        public TdsEndpoint(int port, string databasePath)
        {
            Database = new SqliteConnection("Data Source=" + (string.IsNullOrEmpty(databasePath) ? ":memory:" : databasePath) + ";Version=3;");
            Database.Open();
            _listener = new TcpListener(IPAddress.Loopback, port);
        }

        /// <summary>
        /// The port listened on (the one given, or the one the system chose for 0)
        /// </summary>
        public int Port
        {
            get { return ((IPEndPoint)_listener.LocalEndpoint).Port; }
        }

        public static void Main(string[] args)
        {
            TdsEndpoint endpoint = new TdsEndpoint(int.Parse(args[0]), args.Length > 1 ? args[1] : null);
            endpoint.Start();
            Console.WriteLine("SQL Server stand-in listening on 127.0.0.1:" + endpoint.Port);
            Thread.Sleep(Timeout.Infinite);
        }

        public void Start()
        {
            _listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    TcpClient client = _listener.AcceptTcpClient();
                    new Thread(() => new TdsSession(this, client).Run()) { IsBackground = true }.Start();
                }
            }) { IsBackground = true }.Start();
        }
    }

    /// <summary>
    /// One client connection: reads its messages and writes the answers as tabular result packets
    /// </summary>
    internal class TdsSession
    {
        private const ushort DoneMore = 0x01, DoneError = 0x02, DoneCount = 0x10, DoneAttention = 0x20;
        private const string ServerName = "SqlServer stand-in";
        private const byte IntType = 0x26, BitType = 0x68, NumericType = 0x6C, FloatType = 0x6D, DateTimeType = 0x6F, BinaryType = 0xA5, NVarCharType = 0xE7;
        private static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };   // SQL_Latin1_General_CP1_CI_AS
        private static readonly Regex TranCount = new Regex(@"^select @@trancount\s*;?", RegexOptions.IgnoreCase);
        private static readonly Regex FormatOnly = new Regex(@"^SET FMTONLY ON\s+(.*?)\s*SET FMTONLY OFF\s*;?", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        private static readonly Regex TableCollations = new Regex(@"^exec\s+\S*sp_tablecollations\w*\s+N'((?:[^']|'')*)'\s*;?", RegexOptions.IgnoreCase);
        private static readonly Regex InsertBulk = new Regex(@"^insert\s+bulk\s+(.*?)\s*\(.*\)\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);

        private readonly TdsEndpoint _endpoint;
        private readonly TcpClient _client;
        private readonly Stream _stream;
        private readonly MemoryStream _buffer = new MemoryStream();
        private readonly BinaryWriter _out;
        private int _packetSize = 4096;
        private string _bulkTable;

        public TdsSession(TdsEndpoint endpoint, TcpClient client)
        {
            _endpoint = endpoint;
            _client = client;
            _stream = client.GetStream();
            _out = new BinaryWriter(_buffer, Encoding.Unicode);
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
                        case 0x12: PreLogin(message); break;
                        case 0x10: Login(message); break;
                        case 0x01: Batch(Encoding.Unicode.GetString(message, BitConverter.ToInt32(message, 0), message.Length - BitConverter.ToInt32(message, 0))); break;
                        case 0x03: Rpc(new BinaryReader(new MemoryStream(message), Encoding.Unicode)); break;
                        case 0x07: BulkLoad(new BinaryReader(new MemoryStream(message), Encoding.Unicode)); break;
                        case 0x06: Done(DoneAttention, 0, 0); break;
                        default: Error("Message type " + type + " is not supported"); Done(DoneError, 0, 0); break;
                    }
                    Send();
                }
            }
            catch (IOException)
            {
            }
            finally
            {
                _client.Close();
            }
        }

        private byte[] ReadMessage(out byte type)
        {
            MemoryStream message = new MemoryStream();
            byte[] header = new byte[8];
            type = 0;
            do
            {
                if (!ReadFully(header))
                    return null;
                byte[] body = new byte[((header[2] << 8) | header[3]) - 8];
                if (!ReadFully(body))
                    return null;
                message.Write(body, 0, body.Length);
            } while ((header[1] & 0x01) == 0);
            type = header[0];
            return message.ToArray();
        }

        private bool ReadFully(byte[] data)
        {
            for (int read = 0, count; read < data.Length; read += count)
                if ((count = _stream.Read(data, read, data.Length - read)) <= 0)
                    return false;
            return true;
        }

        /// <summary>
        /// Sends what was written as tabular result packets of the negotiated size
        /// </summary>
        private void Send()
        {
            byte[] data = _buffer.ToArray();
            _buffer.SetLength(0);
            int offset = 0;
            byte packetId = 1;
            do
            {
                int length = Math.Min(_packetSize - 8, data.Length - offset);
                bool last = offset + length == data.Length;
                byte[] packet = new byte[length + 8];
                packet[0] = 0x04;
                packet[1] = (byte)(last ? 0x01 : 0x00);
                packet[2] = (byte)((length + 8) >> 8);
                packet[3] = (byte)(length + 8);
                packet[5] = 51;
                packet[6] = packetId++;
                Buffer.BlockCopy(data, offset, packet, 8, length);
                _stream.Write(packet, 0, packet.Length);
                offset += length;
            } while (offset < data.Length);
        }

        private void PreLogin(byte[] message)
        {
            // Answers version, encryption not supported, instance and MARS off
            byte[][] options = { new byte[] { 0, 11, 0, 0x08, 0x34, 0, 0 }, new byte[] { 1, 2 }, new byte[] { 2, 0 }, new byte[] { 4, 0 } };
            int offset = options.Length * 5 + 1;
            foreach (byte[] option in options)
            {
                _out.Write(option[0]);
                WriteBigEndian((ushort)offset);
                WriteBigEndian((ushort)(option.Length - 1));
                offset += option.Length - 1;
            }
            _out.Write((byte)0xFF);
            foreach (byte[] option in options)
                _out.Write(option, 1, option.Length - 1);
        }

        private void Login(byte[] message)
        {
            // The client's requested packet size is taken as sent, without the range check SQL
            // Server applies (512 to 32767 bytes).
            _packetSize = BitConverter.ToInt32(message, 8);
            // Any database name is accepted and reported as the current database without checking
            // that it exists, whereas SQL Server refuses a login to a database it cannot open.
            string database = ReadLoginString(message, 68);
            if (database.Length == 0)
                database = "master";
            EnvChange(1, database, "master");
            _out.Write((byte)0xE3);
            _out.Write((ushort)(3 + Collation.Length));
            _out.Write((byte)7);
            _out.Write((byte)Collation.Length);
            _out.Write(Collation);
            _out.Write((byte)0);
            // LOGINACK: SQL interface, the client's TDS version (sent here most significant byte first), server name and version
            _out.Write((byte)0xAD);
            _out.Write((ushort)(10 + ServerName.Length * 2));
            _out.Write((byte)1);
            for (int i = 7; i >= 4; i--)
                _out.Write(message[i]);
            WriteBVarChar(ServerName);
            _out.Write(new byte[] { 11, 0, 0x08, 0x34 });
            EnvChange(4, _packetSize.ToString(CultureInfo.InvariantCulture), "4096");
            Done(0, 0, 0);
        }

        private static string ReadLoginString(byte[] message, int field)
        {
            return Encoding.Unicode.GetString(message, BitConverter.ToUInt16(message, field), BitConverter.ToUInt16(message, field + 2) * 2);
        }

        /// <summary>
        /// Runs the statements SqlBulkCopy sends for the target's metadata itself, and the rest of the batch on SQLite
        /// </summary>
        private void Batch(string sql, params SqliteParameter[] parameters)
        {
            lock (_endpoint.Database)
            {
                try
                {
                    while ((sql = sql.TrimStart(' ', '\t', '\r', '\n', ';')).Length > 0)
                    {
                        Match match;
                        if ((match = TranCount.Match(sql)).Success)
                        {
                            // @@trancount is always answered with 0 here, whatever ran before. SQL
                            // Server reports the session's real count of open transactions.
                            ColumnMetadata(new[] { "" }, new[] { IntType });
                            Row(0);
                            Done(DoneMore | DoneCount, 0xC1, 1);
                        }
                        else if ((match = FormatOnly.Match(sql)).Success)
                            Execute(match.Groups[1].Value, true);
                        else if ((match = TableCollations.Match(sql)).Success)
                            TableCollation(TableName(match.Groups[1].Value.Replace("''", "'")));
                        else if ((match = InsertBulk.Match(sql)).Success)
                        {
                            // Only the table name is kept. The column list and hints after INSERT
                            // BULK are ignored, while SQL Server applies them to the load that
                            // follows.
                            _bulkTable = TableName(match.Groups[1].Value);
                            Done(DoneMore, 0, 0);
                        }
                        else
                        {
                            Execute(sql, false, parameters);
                            break;
                        }
                        sql = sql.Substring(match.Length);
                    }
                    Done(0, 0, 0);
                }
                catch (Exception ex)
                {
                    Error(ex.Message);
                    Done(DoneError, 0, 0);
                }
            }
        }

        private void Execute(string sql, bool metadataOnly, params SqliteParameter[] parameters)
        {
            using (SqliteCommand command = new SqliteCommand(sql, _endpoint.Database))
            {
                command.Parameters.AddRange(parameters);
                using (SqliteDataReader reader = command.ExecuteReader())
                {
                    do
                    {
                        if (reader.FieldCount == 0)
                            continue;
                        string[] names = new string[reader.FieldCount];
                        byte[] types = new byte[names.Length];
                        List<object[]> rows = new List<object[]>();
                        while (!metadataOnly && reader.Read())
                        {
                            object[] values = new object[names.Length];
                            for (int i = 0; i < values.Length; i++)
                                values[i] = reader.IsDBNull(i) ? null : (object)Blob(reader, i) ?? Convert.ToString(reader.GetValue(i), CultureInfo.InvariantCulture);
                            rows.Add(values);
                        }
                        for (int i = 0; i < names.Length; i++)
                        {
                            names[i] = reader.GetName(i);
                            types[i] = rows.Exists(values => values[i] is byte[]) ? BinaryType : NVarCharType;
                        }
                        ColumnMetadata(names, types);
                        rows.ForEach(Row);
                        Done(DoneMore | DoneCount, 0xC1, rows.Count);
                    } while (reader.NextResult());
                    if (reader.RecordsAffected >= 0)
                        Done(DoneMore | DoneCount, 0, reader.RecordsAffected);
                }
            }
        }

        /// <summary>
        /// The cell's bytes if SQLite holds a blob there, else null (the reader reads a cell as its column's declared type)
        /// </summary>
        private static byte[] Blob(SqliteDataReader reader, int column)
        {
            try
            {
                byte[] data = new byte[reader.GetBytes(column, 0, null, 0, 0)];
                reader.GetBytes(column, 0, data, 0, data.Length);
                return data;
            }
            catch (InvalidCastException)
            {
                return null;
            }
        }

        /// <summary>
        /// RPC request for sp_executesql: the statement, the parameters' declarations, then each parameter, run as a batch with the values bound
        /// </summary>
        private void Rpc(BinaryReader input)
        {
            try
            {
                input.ReadBytes(input.ReadInt32() - 4);   // ALL_HEADERS
                ushort nameLength = input.ReadUInt16();
                string procedure = nameLength == 0xFFFF ? "ProcID " + input.ReadUInt16() : new string(input.ReadChars(nameLength));
                if (procedure != "ProcID 10" && !TableName(procedure).Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
                    throw new NotSupportedException("Procedure " + procedure + " is not supported");
                input.ReadUInt16();   // option flags
                List<SqliteParameter> parameters = new List<SqliteParameter>();
                while (input.BaseStream.Position < input.BaseStream.Length)
                    parameters.Add(ReadParameter(input));
                // The answer carries DONE tokens as for a batch. There is no RETURNSTATUS or
                // DONEPROC token and no output parameter values, which SQL Server sends for an RPC
                // request.
                Batch((string)parameters[0].Value, parameters.Skip(2).ToArray());
            }
            catch (Exception ex)
            {
                Error(ex.Message);
                Done(DoneError, 0, 0);
            }
        }

        /// <summary>
        /// One RPC parameter: name, status, type and value, the value as SQLite takes it
        /// </summary>
        private static SqliteParameter ReadParameter(BinaryReader input)
        {
            string name = new string(input.ReadChars(input.ReadByte()));
            input.ReadByte();   // status flags
            byte type = input.ReadByte();
            bool shortLength = type >= BinaryType;   // (n)(var)char and (var)binary give their lengths in two bytes, the other types here in one
            bool maxLength = (shortLength ? input.ReadUInt16() : input.ReadByte()) == 0xFFFF;
            if (type == NVarCharType)
                input.ReadBytes(Collation.Length);
            byte scale = type == NumericType ? input.ReadBytes(2)[1] : (byte)0;   // precision, scale
            byte[] data = shortLength ? ReadData(input, maxLength) : input.ReadBytes(input.ReadByte());
            object value;
            if (data == null || !shortLength && data.Length == 0)
                value = DBNull.Value;
            else if (type == NVarCharType)
                value = Encoding.Unicode.GetString(data);
            else if (type == IntType)
                value = data.Length == 8 ? BitConverter.ToInt64(data, 0) : BitConverter.ToInt32(data, 0);
            else if (type == FloatType)
                value = BitConverter.ToDouble(data, 0);
            else if (type == NumericType)
            {
                // sign, then the value without its decimal point, least significant byte first
                Array.Resize(ref data, 17);
                value = new decimal(BitConverter.ToInt32(data, 1), BitConverter.ToInt32(data, 5), BitConverter.ToInt32(data, 9), data[0] == 0, scale);
            }
            else if (type == BitType)
                value = data[0] != 0;
            else if (type == DateTimeType)
                value = new DateTime(1900, 1, 1).AddDays(BitConverter.ToInt32(data, 0)).AddTicks(BitConverter.ToUInt32(data, 4) * 100000L / 3);
            else if (type == BinaryType)
                value = data;
            else
                throw new NotSupportedException("Parameter type " + type + " is not supported");
            return new SqliteParameter(name, value);
        }

        /// <summary>
        /// The answer to sp_tablecollations: each column's id, name and collation
        /// </summary>
        private void TableCollation(string table)
        {
            List<string> columns = TableColumns(table);
            ColumnMetadata(new[] { "colid", "name", "tds_collation", "collation_name" }, new[] { IntType, NVarCharType, BinaryType, NVarCharType });
            for (int i = 0; i < columns.Count; i++)
                Row(i + 1, columns[i], Collation, "SQL_Latin1_General_CP1_CI_AS");
            Done(DoneMore | DoneCount, 0xC1, columns.Count);
        }

        private List<string> TableColumns(string table)
        {
            List<string> columns = new List<string>();
            using (SqliteCommand command = new SqliteCommand("PRAGMA table_info(\"" + table.Replace("\"", "\"\"") + "\")", _endpoint.Database))
            using (SqliteDataReader reader = command.ExecuteReader())
                while (reader.Read())
                    columns.Add(reader.GetString(1));
            if (columns.Count == 0)
                throw new InvalidOperationException("Invalid object name '" + table + "'.");
            return columns;
        }

        /// <summary>
        /// [dbo].[Name] or dbo.Name gives Name
        /// </summary>
        private static string TableName(string name)
        {
            Match match = Regex.Match(name.Trim(), @"(?:\[((?:[^\]]|\]\])*)\]|([^.\[\]]+))$");
            return match.Groups[1].Success ? match.Groups[1].Value.Replace("]]", "]") : match.Groups[2].Value;
        }

        /// <summary>
        /// Bulk load data after INSERT BULK: column metadata, rows and DONE, inserted into the SQLite table
        /// </summary>
        private void BulkLoad(BinaryReader input)
        {
            lock (_endpoint.Database)
            {
                try
                {
                    if (input.ReadByte() != 0x81)
                        throw new InvalidDataException("Bulk load data starts without column metadata");
                    string[] names = new string[input.ReadUInt16()];
                    bool[] maxLength = new bool[names.Length];
                    for (int i = 0; i < names.Length; i++)
                    {
                        input.ReadBytes(6);
                        byte type = input.ReadByte();
                        // Every column in the bulk load must be sent as nvarchar, whereas SQL
                        // Server takes bulk data in the target columns' own types.
                        if (type != NVarCharType)
                            throw new NotSupportedException("Bulk load of type " + type + " is not supported");
                        maxLength[i] = input.ReadUInt16() == 0xFFFF;
                        input.ReadBytes(5);
                        names[i] = new string(input.ReadChars(input.ReadByte()));
                    }
                    int count = 0;
                    using (SqliteTransaction transaction = _endpoint.Database.BeginTransaction())
                    using (SqliteCommand command = new SqliteCommand(InsertCommand(names), _endpoint.Database, transaction))
                    {
                        while (input.ReadByte() == 0xD1)
                        {
                            command.Parameters.Clear();
                            for (int i = 0; i < names.Length; i++)
                            {
                                byte[] data = ReadData(input, maxLength[i]);
                                command.Parameters.AddWithValue("@p" + i, data == null ? (object)DBNull.Value : Encoding.Unicode.GetString(data));
                            }
                            command.ExecuteNonQuery();
                            count++;
                        }
                        transaction.Commit();
                    }
                    Done(DoneCount, 0, count);
                }
                catch (Exception ex)
                {
                    Error(ex.Message);
                    Done(DoneError, 0, 0);
                }
            }
        }

        private string InsertCommand(string[] names)
        {
            StringBuilder columns = new StringBuilder(), values = new StringBuilder();
            for (int i = 0; i < names.Length; i++)
            {
                columns.Append(i == 0 ? "" : ",").Append('[').Append(names[i]).Append(']');
                values.Append(i == 0 ? "@p" : ",@p").Append(i);
            }
            return "INSERT INTO [" + _bulkTable + "] (" + columns + ") VALUES (" + values + ")";
        }

        /// <summary>
        /// A value with a two-byte length, or of a (max) type in chunks; null for NULL
        /// </summary>
        private static byte[] ReadData(BinaryReader input, bool maxLength)
        {
            if (!maxLength)
            {
                ushort length = input.ReadUInt16();
                return length == 0xFFFF ? null : input.ReadBytes(length);
            }
            if (input.ReadUInt64() == ulong.MaxValue)
                return null;
            MemoryStream data = new MemoryStream();
            for (int chunk; (chunk = input.ReadInt32()) > 0;)
                data.Write(input.ReadBytes(chunk), 0, chunk);
            return data.ToArray();
        }

        private void ColumnMetadata(string[] names, byte[] types)
        {
            _out.Write((byte)0x81);
            _out.Write((ushort)names.Length);
            for (int i = 0; i < names.Length; i++)
            {
                _out.Write(0u);
                _out.Write((ushort)0x0005);   // nullable, updatable
                _out.Write(types[i]);
                if (types[i] == NVarCharType)
                {
                    _out.Write((ushort)0xFFFF);
                    _out.Write(Collation);
                }
                else if (types[i] == BinaryType)
                    _out.Write((ushort)0xFFFF);
                else
                    _out.Write((byte)4);
                WriteBVarChar(names[i]);
            }
        }

        private void Row(params object[] values)
        {
            _out.Write((byte)0xD1);
            foreach (object value in values)
            {
                if (value is int)
                {
                    _out.Write((byte)4);
                    _out.Write((int)value);
                }
                else if (value == null)
                    _out.Write(ulong.MaxValue);
                else
                {
                    byte[] data = value as byte[] ?? Encoding.Unicode.GetBytes((string)value);
                    _out.Write((ulong)data.Length);
                    if (data.Length > 0)
                    {
                        _out.Write(data.Length);
                        _out.Write(data);
                    }
                    _out.Write(0);
                }
            }
        }

        private void Done(ushort status, ushort command, long count)
        {
            _out.Write((byte)0xFD);
            _out.Write(status);
            _out.Write(command);
            _out.Write(count);
        }

        private void Error(string text)
        {
            _out.Write((byte)0xAA);
            _out.Write((ushort)(4 + 1 + 1 + 2 + text.Length * 2 + 1 + ServerName.Length * 2 + 1 + 4));
            _out.Write(50000);
            _out.Write((byte)1);
            _out.Write((byte)16);
            _out.Write((ushort)text.Length);
            _out.Write(Encoding.Unicode.GetBytes(text));
            WriteBVarChar(ServerName);
            WriteBVarChar("");
            _out.Write(1);
        }

        private void EnvChange(byte type, string newValue, string oldValue)
        {
            _out.Write((byte)0xE3);
            _out.Write((ushort)(3 + (newValue.Length + oldValue.Length) * 2));
            _out.Write(type);
            WriteBVarChar(newValue);
            WriteBVarChar(oldValue);
        }

        private void WriteBVarChar(string text)
        {
            _out.Write((byte)text.Length);
            _out.Write(Encoding.Unicode.GetBytes(text));
        }

        private void WriteBigEndian(ushort value)
        {
            _out.Write((byte)(value >> 8));
            _out.Write((byte)value);
        }
    }
}
