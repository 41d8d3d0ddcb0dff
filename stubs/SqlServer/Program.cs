// Stand-in for SQL Server (not the real server): listens on 127.0.0.1, speaks the unencrypted part of
// TDS 7.4 that a managed System.Data.SqlClient uses, and hands every statement to SQLite, one database
// file per database name in the data folder. It carries out itself only BACKUP DATABASE ... TO DISK and
// ALTER DATABASE ... SET SINGLE_USER / MULTI_USER, which SQLite lacks. Logins are not checked.
// Start: dotnet SqlServer.dll <port, 0 for a free one> <data folder>
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

static class Program
{
    public static string DataFolder;
    static readonly Dictionary<string, Database> Databases = new(StringComparer.OrdinalIgnoreCase);
    static int lastSpid = 50;

    static void Main(string[] args)
    {
        DataFolder = Path.GetFullPath(args[1]);
        Directory.CreateDirectory(DataFolder);
        var listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
        listener.Start();
        Console.WriteLine("Listening on 127.0.0.1," + ((IPEndPoint)listener.LocalEndpoint).Port);
        while (true)
        {
            var session = new Session(listener.AcceptTcpClient(), Interlocked.Increment(ref lastSpid));
            session.Task = Task.Run(session.Run);
        }
    }

    public static Database GetDatabase(string name)
    {
        lock (Databases)
        {
            if (!Databases.TryGetValue(name, out var db))
                Databases[name] = db = new Database { Name = name };
            return db;
        }
    }

    public static SqliteConnection OpenFile(string path)
    {
        var conn = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = path, Pooling = false }.ToString());
        conn.Open();
        return conn;
    }
}

class Database
{
    public string Name;
    public readonly List<Session> Sessions = new();
    public Session SingleUser;
    public string FilePath => Path.Combine(Program.DataFolder, Name + ".db");
}

class Session
{
    const byte Reply = 0x04;
    static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
    readonly TcpClient client;
    readonly NetworkStream stream;
    readonly int spid;
    int packetSize = 4096;
    byte packetId;
    Database database;
    SqliteConnection db;
    long transactionId;
    static long lastTransactionId;
    public Task Task;

    public Session(TcpClient client, int spid)
    {
        this.client = client;
        stream = client.GetStream();
        this.spid = spid;
    }

    public void Run()
    {
        try
        {
            while (true)
            {
                var (type, payload) = ReadMessage();
                var r = new BinaryReader(new MemoryStream(payload), Encoding.Unicode);
                var w = new BinaryWriter(new MemoryStream(), Encoding.Unicode);
                switch (type)
                {
                    case 0x12: PreLogin(w); break;
                    case 0x10:
                        // The login answer goes out in the old packet size; the new one holds from then on.
                        int newPacketSize = Login(r, w);
                        Send(w);
                        if (newPacketSize == 0) return;
                        packetSize = newPacketSize;
                        continue;
                    case 0x01: SkipHeaders(r); Execute(w, Encoding.Unicode.GetString(r.ReadBytes(payload.Length)), new()); break;
                    case 0x03: Rpc(r, w); break;
                    case 0x0E: TransactionRequest(r, w); break;
                    // The attention is answered with a DONE that acknowledges it, but nothing is
                    // cancelled, unlike SQL Server, which stops the running request first.
                    case 0x06: Done(w, 0x20, 0); break;
                    default: throw new InvalidDataException("Unsupported TDS message " + type);
                }
                Send(w);
            }
        }
        catch (Exception e) when (e is IOException || e is EndOfStreamException || e is ObjectDisposedException || e is InvalidDataException)
        {
            if (e is InvalidDataException) Console.Error.WriteLine(e.Message);
        }
        finally
        {
            if (database != null)
                lock (database) database.Sessions.Remove(this);
            db?.Dispose();
            client.Close();
        }
    }

    /// <summary>Ends this session from another one: its connection closes and its open work rolls back.</summary>
    public void Kill()
    {
        client.Close();
        Task.Wait(TimeSpan.FromSeconds(10));
    }

    (byte, byte[]) ReadMessage()
    {
        var message = new MemoryStream();
        var header = new byte[8];
        do
        {
            stream.ReadExactly(header);
            var body = new byte[(header[2] << 8 | header[3]) - 8];
            stream.ReadExactly(body);
            message.Write(body);
        } while ((header[1] & 0x01) == 0);
        return (header[0], message.ToArray());
    }

    void Send(BinaryWriter w)
    {
        var data = ((MemoryStream)w.BaseStream).ToArray();
        int offset = 0;
        do
        {
            int n = Math.Min(packetSize - 8, data.Length - offset);
            var packet = new byte[n + 8];
            packet[0] = Reply;
            packet[1] = (byte)(offset + n == data.Length ? 1 : 0);
            packet[2] = (byte)((n + 8) >> 8);
            packet[3] = (byte)(n + 8);
            packet[4] = (byte)(spid >> 8);
            packet[5] = (byte)spid;
            packet[6] = ++packetId;
            Buffer.BlockCopy(data, offset, packet, 8, n);
            stream.Write(packet);
            offset += n;
        } while (offset < data.Length);
    }

    static void PreLogin(BinaryWriter w)
    {
        // Options: version, encryption (2 = not supported), instance (0 = ok), MARS (0 = off).
        byte[][] values = { new byte[] { 16, 0, 0, 0, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, new byte[] { 0 } };
        byte[] tokens = { 0, 1, 2, 4 };
        int offset = tokens.Length * 5 + 1;
        for (int i = 0; i < tokens.Length; i++)
        {
            w.Write(tokens[i]);
            w.Write(BigEndian((ushort)offset));
            w.Write(BigEndian((ushort)values[i].Length));
            offset += values[i].Length;
        }
        w.Write((byte)0xFF);
        foreach (var v in values) w.Write(v);
    }

    /// <summary>Answers a LOGIN7; gives the packet size that the client asked for, or 0 when the login is refused.</summary>
    int Login(BinaryReader r, BinaryWriter w)
    {
        // Only the packet size and the database name are read from the LOGIN7. The user name and
        // password are ignored, so every login succeeds unless the database is held in single-user
        // mode, whereas SQL Server authenticates each login.
        r.BaseStream.Position = 8;
        int requestedPacketSize = r.ReadInt32();
        r.BaseStream.Position = 68;
        int dbOffset = r.ReadUInt16(), dbLength = r.ReadUInt16();
        r.BaseStream.Position = dbOffset;
        string name = dbLength == 0 ? "master" : new string(r.ReadChars(dbLength));

        // A database name that does not exist yet is created at the first login, whereas SQL
        // Server refuses a login to a missing database.
        database = Program.GetDatabase(name);
        lock (database)
        {
            if (database.SingleUser != null && database.Sessions.Contains(database.SingleUser))
            {
                Error(w, 924, $"Database '{name}' is already open and can only have one user at a time.");
                Done(w, 0x02, 0);
                database = null;
                return 0;
            }
            if (database.SingleUser != null) database.SingleUser = this;
            database.Sessions.Add(this);
        }
        db = Program.OpenFile(database.FilePath);

        EnvChange(w, 1, BVarChar(name), BVarChar("master"));
        EnvChange(w, 7, new byte[] { 5 }.Concat(Collation).ToArray(), new byte[] { 0 });
        var ack = new BinaryWriter(new MemoryStream(), Encoding.Unicode);
        ack.Write((byte)1);
        ack.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 });
        ack.Write(BVarChar("Microsoft SQL Server"));
        ack.Write(new byte[] { 16, 0, 0, 1 });
        Token(w, 0xAD, ack);
        EnvChange(w, 4, BVarChar(requestedPacketSize.ToString()), BVarChar("4096"));
        Done(w, 0, 0);
        return requestedPacketSize;
    }

    void Rpc(BinaryReader r, BinaryWriter w)
    {
        SkipHeaders(r);
        int nameLength = r.ReadUInt16();
        // The procedure name or id is read and dropped, so every RPC runs as sp_executesql, while
        // SQL Server calls the named procedure.
        if (nameLength == 0xFFFF) r.ReadUInt16(); else r.ReadChars(nameLength);
        r.ReadUInt16();
        var values = new List<(string, object)>();
        while (r.BaseStream.Position < r.BaseStream.Length)
        {
            string name = new string(r.ReadChars(r.ReadByte()));
            r.ReadByte();
            values.Add((name, ReadValue(r)));
        }
        // sp_executesql: the statement, the parameter declarations, then the parameters' values.
        Execute(w, (string)values[0].Item2, values.Skip(2).ToList());
    }

    static object ReadValue(BinaryReader r)
    {
        byte type = r.ReadByte();
        byte[] data;
        switch (type)
        {
            case 0x26: // INTN
                r.ReadByte();
                data = r.ReadBytes(r.ReadByte());
                return data.Length == 0 ? null : data.Length == 4 ? BitConverter.ToInt32(data) : BitConverter.ToInt64(data);
            case 0xE7: case 0xEF: case 0xA7: case 0xAF: case 0xA5: case 0xAD:
                int max = r.ReadUInt16();
                if (type != 0xA5 && type != 0xAD) r.ReadBytes(5);
                data = max == 0xFFFF ? ReadPlp(r) : ReadLength(r, r.ReadUInt16(), 0xFFFF);
                break;
            case 0x22: case 0x23: case 0x63: // IMAGE, TEXT, NTEXT
                r.ReadInt32();
                if (type != 0x22) r.ReadBytes(5);
                data = ReadLength(r, r.ReadUInt32(), 0xFFFFFFFF);
                break;
            default:
                throw new InvalidDataException("Unsupported parameter type " + type);
        }
        if (data == null) return null;
        return type == 0xE7 || type == 0xEF || type == 0x63 ? Encoding.Unicode.GetString(data)
            : type == 0xA7 || type == 0xAF || type == 0x23 ? Encoding.Latin1.GetString(data) : data;
    }

    static byte[] ReadLength(BinaryReader r, long length, long nullLength)
    {
        return length == nullLength ? null : r.ReadBytes((int)length);
    }

    static byte[] ReadPlp(BinaryReader r)
    {
        if (r.ReadUInt64() == ulong.MaxValue) return null;
        var data = new MemoryStream();
        for (int n; (n = r.ReadInt32()) > 0;) data.Write(r.ReadBytes(n));
        return data.ToArray();
    }

    static void SkipHeaders(BinaryReader r)
    {
        r.BaseStream.Position = r.ReadInt32();
    }

    void TransactionRequest(BinaryReader r, BinaryWriter w)
    {
        SkipHeaders(r);
        int request = r.ReadUInt16();
        var noValue = new byte[] { 0 };
        switch (request)
        {
            case 5:
                RunStatement("BEGIN");
                transactionId = Interlocked.Increment(ref lastTransactionId);
                EnvChange(w, 8, Descriptor(), noValue);
                break;
            case 7: RunStatement("COMMIT"); EnvChange(w, 9, noValue, Descriptor()); break;
            case 8: RunStatement("ROLLBACK"); EnvChange(w, 10, noValue, Descriptor()); break;
            default: throw new InvalidDataException("Unsupported transaction request " + request);
        }
        Done(w, 0, 0);
    }

    byte[] Descriptor()
    {
        return new byte[] { 8 }.Concat(BitConverter.GetBytes(transactionId)).ToArray();
    }

    void RunStatement(string sql)
    {
        using var cmd = db.CreateCommand();
        cmd.CommandText = sql;
        cmd.ExecuteNonQuery();
    }

    static readonly Regex Backup = new(@"^\s*BACKUP\s+DATABASE\s+\[((?:[^\]]|\]\])*)\]\s+TO\s+DISK\s*=\s*(?:(@\w+)|N?'((?:[^']|'')*)')\s*;?\s*$", RegexOptions.IgnoreCase);
    static readonly Regex UserMode = new(@"^\s*ALTER\s+DATABASE\s+\[((?:[^\]]|\]\])*)\]\s+SET\s+(SINGLE_USER|MULTI_USER)\b", RegexOptions.IgnoreCase);

    void Execute(BinaryWriter w, string sql, List<(string Name, object Value)> parameters)
    {
        try
        {
            Match m;
            if ((m = Backup.Match(sql)).Success)
            {
                string path = m.Groups[2].Success ? (string)parameters.First(p => p.Name.Equals(m.Groups[2].Value, StringComparison.OrdinalIgnoreCase)).Value : m.Groups[3].Value.Replace("''", "'");
                using var source = Program.OpenFile(Program.GetDatabase(m.Groups[1].Value.Replace("]]", "]")).FilePath);
                using var target = Program.OpenFile(path);
                // The copy is a SQLite database file, not a SQL Server backup. A statement with
                // WITH options does not match the pattern and goes to SQLite instead.
                source.BackupDatabase(target);
            }
            else if ((m = UserMode.Match(sql)).Success)
            {
                var target = Program.GetDatabase(m.Groups[1].Value.Replace("]]", "]"));
                List<Session> others;
                lock (target)
                {
                    bool single = m.Groups[2].Value.Equals("SINGLE_USER", StringComparison.OrdinalIgnoreCase);
                    target.SingleUser = single ? this : null;
                    others = single ? target.Sessions.Where(s => s != this).ToList() : new();
                }
                others.ForEach(s => s.Kill());
            }
            else
            {
                // Every other statement runs as SQLite SQL, so T-SQL that SQLite lacks fails, and
                // SQLite's own error text comes back, such as no such table.
                using var cmd = db.CreateCommand();
                cmd.CommandText = sql;
                foreach (var p in parameters) cmd.Parameters.AddWithValue(p.Name, p.Value ?? DBNull.Value);
                using var reader = cmd.ExecuteReader();
                do
                {
                    if (reader.FieldCount > 0) Result(w, reader);
                } while (reader.NextResult());
                Done(w, reader.RecordsAffected >= 0 ? 0x10 : 0, Math.Max(reader.RecordsAffected, 0));
                return;
            }
            Done(w, 0, 0);
        }
        catch (SqliteException e)
        {
            // Every failure is reported as error 50000, state 1, class 16, whereas SQL Server
            // gives each error its own number and severity.
            Error(w, 50000, e.Message);
            Done(w, 0x02, 0);
        }
    }

    /// <summary>COLMETADATA, the ROWs and a DONE for one result set; each column's type follows its values.</summary>
    static void Result(BinaryWriter w, SqliteDataReader reader)
    {
        var rows = new List<object[]>();
        while (reader.Read())
        {
            var row = new object[reader.FieldCount];
            reader.GetValues(row);
            rows.Add(row);
        }
        // Per column: INTN (4 or 8 bytes), FLTN, or nvarchar(max) / varbinary(max) sent in chunks.
        var types = new byte[reader.FieldCount];
        var sizes = new byte[reader.FieldCount];
        w.Write((byte)0x81);
        w.Write((ushort)reader.FieldCount);
        for (int i = 0; i < reader.FieldCount; i++)
        {
            var values = rows.Select(row => row[i]).Where(v => v != DBNull.Value).ToList();
            w.Write(0);
            w.Write((ushort)0x0001);
            // Column types come from the returned values, not from declared types as in SQL
            // Server. Integer-only columns become int or bigint, mixes with reals become float,
            // and anything else, including an all-null column, becomes nvarchar(max) or
            // varbinary(max).
            if (values.Count > 0 && values.All(v => v is long))
                (types[i], sizes[i]) = ((byte)0x26, (byte)(values.All(v => (long)v == (int)(long)v) ? 4 : 8));
            else if (values.Count > 0 && values.All(v => v is long || v is double))
                (types[i], sizes[i]) = (0x6D, 8);
            else
                types[i] = values.Any(v => v is byte[]) ? (byte)0xA5 : (byte)0xE7;
            w.Write(types[i]);
            if (sizes[i] > 0) w.Write(sizes[i]); else w.Write((ushort)0xFFFF);
            if (types[i] == 0xE7) w.Write(Collation);
            w.Write(BVarChar(reader.GetName(i)));
        }
        foreach (var row in rows)
        {
            w.Write((byte)0xD1);
            for (int i = 0; i < row.Length; i++)
            {
                object v = row[i];
                if (sizes[i] > 0)
                {
                    w.Write(v == DBNull.Value ? (byte)0 : sizes[i]);
                    if (v == DBNull.Value) continue;
                    if (types[i] == 0x6D) w.Write(Convert.ToDouble(v));
                    else if (sizes[i] == 4) w.Write((int)(long)v);
                    else w.Write((long)v);
                }
                else if (v == DBNull.Value) w.Write(ulong.MaxValue);
                else
                {
                    var data = v as byte[] ?? Encoding.Unicode.GetBytes(Convert.ToString(v));
                    w.Write((ulong)data.Length);
                    if (data.Length > 0) { w.Write(data.Length); w.Write(data); }
                    w.Write(0);
                }
            }
        }
        Done(w, 0x11, rows.Count);
    }

    static void Done(BinaryWriter w, int status, long count)
    {
        w.Write((byte)0xFD);
        w.Write((ushort)status);
        w.Write((ushort)0);
        w.Write(count);
    }

    static void Error(BinaryWriter w, int number, string message)
    {
        var e = new BinaryWriter(new MemoryStream(), Encoding.Unicode);
        e.Write(number);
        e.Write((byte)1);
        e.Write((byte)16);
        e.Write((ushort)message.Length);
        e.Write(Encoding.Unicode.GetBytes(message));
        e.Write(BVarChar(""));
        e.Write(BVarChar(""));
        e.Write(1);
        Token(w, 0xAA, e);
    }

    static void EnvChange(BinaryWriter w, byte type, byte[] newValue, byte[] oldValue)
    {
        var e = new BinaryWriter(new MemoryStream());
        e.Write(type);
        e.Write(newValue);
        e.Write(oldValue);
        Token(w, 0xE3, e);
    }

    static void Token(BinaryWriter w, byte token, BinaryWriter body)
    {
        var data = ((MemoryStream)body.BaseStream).ToArray();
        w.Write(token);
        w.Write((ushort)data.Length);
        w.Write(data);
    }

    static byte[] BVarChar(string s)
    {
        return new[] { (byte)s.Length }.Concat(Encoding.Unicode.GetBytes(s)).ToArray();
    }

    static byte[] BigEndian(ushort v)
    {
        return new[] { (byte)(v >> 8), (byte)v };
    }
}
