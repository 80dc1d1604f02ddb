// SQL Server stand-in for Belrevia CMS (not SQL Server): a small TDS 7.4 responder on
// 127.0.0.1 that answers Mono's SqlClient with the database of Belrevia.Cms.SQLDAL/Belrevia.sql.
// The data lives in SQLite (Mono.Data.Sqlite); a new data file gets the script's tables and its
// administrator, and each stored procedure runs as the script defines it, translated to SQLite.
// Usage: mono SqlServer.exe <port> <data file> <Belrevia.sql>
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Mono.Data.Sqlite;

/// <summary>
/// Serves SQL Server's tabular-data protocol on the loopback interface over a SQLite file. Each
/// connection gets its own SQLite connection and reads messages whole. RPC calls to the procedure
/// names handled in Run become SQLite statements, and their rows, counts, output value or error are
/// written back as TDS tokens and sent in packets of at most 4096 bytes. A new data file first gets
/// the script's CREATE TABLE and INSERT statements, rewritten for SQLite. RPCs from all connections
/// are serialized on one lock.
/// </summary>
class SqlServer
{
    static string connStr;
    static readonly object dbLock = new object();

    static void Main(string[] args)
    {
        bool isNew = !File.Exists(args[1]);
        connStr = "Data Source=" + args[1];
        if (isNew)
        {
            using (SqliteConnection db = Open())
            {
                // The script's tables and administrator; SQLite lacks IDENTITY, (max) and GETDATE().
                foreach (string part in Regex.Split(File.ReadAllText(args[2]), @"^GO\s*$", RegexOptions.Multiline))
                {
                    string sql = Regex.Replace(part, @"^--.*$", "", RegexOptions.Multiline).Trim();
                    if (!sql.StartsWith("CREATE TABLE") && !sql.StartsWith("INSERT"))
                        continue;
                    sql = sql.Replace("int IDENTITY(1,1) PRIMARY KEY", "INTEGER PRIMARY KEY AUTOINCREMENT").Replace("(max)", "").Replace("GETDATE()", "(datetime('now','localtime'))");
                    new SqliteCommand(sql, db).ExecuteNonQuery();
                }
            }
        }
        TcpListener listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
        listener.Start();
        Console.WriteLine("SQL Server stand-in on 127.0.0.1:" + args[0] + ", data in " + args[1]);
        while (true)
        {
            TcpClient client = listener.AcceptTcpClient();
            new Thread(() => Serve(client)).Start();
        }
    }

    static SqliteConnection Open()
    {
        SqliteConnection db = new SqliteConnection(connStr);
        db.Open();
        return db;
    }

    static void Serve(TcpClient client)
    {
        using (client)
        using (SqliteConnection db = Open())
        {
            NetworkStream stream = client.GetStream();
            byte type;
            byte[] msg;
            try
            {
                while ((msg = ReadMessage(stream, out type)) != null)
                {
                    Tds w = new Tds();
                    // A login packet is answered with success without reading the user, password
                    // or requested database, and the reply always names the Belrevia database,
                    // whereas SQL Server checks credentials and refuses a bad login. Any type
                    // other than prelogin, login or RPC, including a plain SQL batch, gets an
                    // empty DONE and runs nothing, where SQL Server would execute the batch and
                    // return its results.
                    if (type == 0x12)
                        w.Prelogin();
                    else if (type == 0x10)
                        w.LoginAck();
                    else if (type == 0x03)
                        lock (dbLock) Rpc(db, msg, w);
                    else
                        w.Done(0xFD, 0, 0, 0);
                    w.Send(stream);
                }
            }
            catch (IOException)
            {
                // The client went away.
            }
        }
    }

    static byte[] ReadMessage(Stream s, out byte type)
    {
        MemoryStream msg = new MemoryStream();
        byte[] head = new byte[8];
        type = 0;
        do
        {
            if (!ReadFull(s, head, 8))
                return null;
            type = head[0];
            byte[] body = new byte[(head[2] << 8 | head[3]) - 8];
            if (!ReadFull(s, body, body.Length))
                return null;
            msg.Write(body, 0, body.Length);
        } while ((head[1] & 1) == 0);
        return msg.ToArray();
    }

    static bool ReadFull(Stream s, byte[] buf, int n)
    {
        for (int got = 0, k; got < n; got += k)
            if ((k = s.Read(buf, got, n - got)) <= 0)
                return false;
        return true;
    }

    /// <summary>An RPC request; what fails is answered with an error.</summary>
    static void Rpc(SqliteConnection db, byte[] m, Tds w)
    {
        try
        {
            Call(db, m, w);
        }
        catch (Exception e)
        {
            w.Error(e.Message);
        }
    }

    /// <summary>Reads the procedure name and its parameters, runs it and writes the output value.</summary>
    static void Call(SqliteConnection db, byte[] m, Tds w)
    {
        int p = BitConverter.ToInt32(m, 0);
        int len = BitConverter.ToUInt16(m, p);
        string proc = Encoding.Unicode.GetString(m, p + 2, len * 2);
        p += 2 + len * 2 + 2;
        Dictionary<string, object> a = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        string outName = null;
        int outOrdinal = 0;
        for (int ordinal = 0; p < m.Length; ordinal++)
        {
            string name = Encoding.Unicode.GetString(m, p + 1, m[p] * 2);
            p += 1 + m[p] * 2;
            if ((m[p++] & 1) != 0)
            {
                outName = name;
                outOrdinal = ordinal;
            }
            byte type = m[p++];
            object v = null;
            if (type == 0x26)
            {
                int n = m[p + 1];
                p += 2;
                if (n > 0)
                    v = n == 8 ? BitConverter.ToInt64(m, p) : BitConverter.ToInt32(m, p);
                p += n;
            }
            else if (type == 0xE7)
            {
                int max = BitConverter.ToUInt16(m, p);
                p += 7;
                if (max == 0xFFFF)
                {
                    bool isNull = BitConverter.ToUInt64(m, p) == ulong.MaxValue;
                    p += 8;
                    MemoryStream text = new MemoryStream();
                    for (int n; !isNull && (n = BitConverter.ToInt32(m, p)) > 0; p += n)
                        text.Write(m, p += 4, n);
                    p += isNull ? 0 : 4;
                    v = isNull ? null : Encoding.Unicode.GetString(text.ToArray());
                }
                else
                {
                    int n = BitConverter.ToUInt16(m, p);
                    p += 2;
                    if (n != 0xFFFF)
                        v = Encoding.Unicode.GetString(m, p, n);
                    p += n == 0xFFFF ? 0 : n;
                }
            }
            else
            {
                throw new NotSupportedException("parameter type 0x" + type.ToString("X2"));
            }
            a[name] = v;
        }
        w.ReturnValue(outOrdinal, outName, Run(db, proc, a, w));
    }

    /// <summary>Runs stored procedure proc as Belrevia.sql defines it; returns its output value.</summary>
    static object Run(SqliteConnection db, string proc, Dictionary<string, object> a, Tds w)
    {
        // @Time comes as ISO 8601 text; SQLite keeps times as ISO text.
        if (a.ContainsKey("@Time"))
            a["@Time"] = DateTime.Parse((string)a["@Time"]).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        string tb = Arg(a, "@tbName"), fields = Arg(a, "@strFields"), where = Arg(a, "@strWhere");
        switch (proc)
        {
            case "OperateExec":
                switch (Convert.ToInt32(a["@SetExec"]))
                {
                    case 1:
                        // SQLite has LIMIT n at the end where SQL Server has TOP n after SELECT.
                        Match top = Regex.Match(fields, @"^TOP (\d+) (.*)$", RegexOptions.Singleline);
                        Exec(db, w, top.Success ? "SELECT " + top.Groups[2].Value + " FROM " + tb + " " + where + " LIMIT " + top.Groups[1].Value : "SELECT " + fields + " FROM " + tb + " " + where, null);
                        break;
                    case 2:
                        Exec(db, w, "UPDATE " + tb + " SET " + fields + " " + where, null);
                        break;
                    case 3:
                        Exec(db, w, "DELETE FROM " + tb + " " + where, null);
                        break;
                    case 4:
                        Exec(db, w, "DELETE FROM " + tb + " WHERE " + fields + " IN (" + where + ")", null);
                        break;
                }
                return null;
            case "ShowPage":
                where = where == "" ? "" : " WHERE " + where;
                int size = Convert.ToInt32(a["@PageSize"]);
                int count = Convert.ToInt32(new SqliteCommand("SELECT COUNT(*) FROM " + tb + where, db).ExecuteScalar());
                int pages = count == 0 ? 1 : (count + size - 1) / size;
                int page = Math.Max(1, Math.Min(Convert.ToInt32(a["@page"]), pages));
                Exec(db, w, "SELECT " + fields + " FROM (SELECT " + fields + ", ROW_NUMBER() OVER (ORDER BY " + a["@OrderFields"] + " DESC, ID DESC) AS RowNo FROM " + tb + where + ") AS P WHERE RowNo > " + (page - 1) * size + " AND RowNo <= " + page * size + " ORDER BY RowNo", null);
                return pages;
            case "ArtExec":
                switch (Convert.ToInt32(a["@SetExec"]))
                {
                    case 1:
                        Exec(db, w, "SELECT A.ClassName, B.ColumnName, C.Topic, C.Content, C.Author, C.ColumnId, C.ClassId, C.AddTime, C.ViewNum, C.Poster, C.Classic FROM BelreviaClass AS A, BelreviaColumn AS B, BelreviaArticle AS C WHERE C.ClassId = A.ID AND C.ColumnId = B.ID AND C.ID = @id", a);
                        break;
                    case 2:
                        Exec(db, w, "UPDATE BelreviaArticle SET ViewNum = ViewNum + 1 WHERE ID = @id", a);
                        Exec(db, w, "SELECT ID FROM BelreviaArticle WHERE ID = @id", a);
                        break;
                    case 3:
                        Exec(db, w, "UPDATE BelreviaArticle SET Topic = @topic, AddTime = @time, Content = @content, Author = @author, ColumnId = @columnid, ClassId = @classid, Classic = @classic WHERE ID = @id", a);
                        break;
                }
                return null;
            case "InsertArt":
                Exec(db, w, "INSERT INTO BelreviaArticle (Topic,AddTime,Content,Author,ColumnId,ClassId,Poster,Classic) VALUES (@Topic,@Time,@Content,@Author,@ColumnId,@ClassId,@Poster,@Classic)", a);
                return null;
            case "InsertRem":
                Exec(db, w, "INSERT INTO BelreviaRemark (ArtID,NickName,Content,IpAddress,AddTime) VALUES (@ArtID,@NickName,@Content,@IpAddress,datetime('now','localtime'))", a);
                return null;
            case "InsertClass":
                Exec(db, w, "INSERT INTO BelreviaClass (ColumnID,ClassName) VALUES (@ColumnID,@ClassName)", a);
                return null;
            case "InsertColumn":
                Exec(db, w, "INSERT INTO BelreviaColumn (ColumnName) VALUES (@ColumnName)", a);
                return null;
            case "InsertLink":
                Exec(db, w, "INSERT INTO BelreviaLink (WebName,WebLogo,WebUrl) VALUES (@WebName,@WebLogo,@WebUrl)", a);
                return null;
        }
        throw new InvalidOperationException("Could not find stored procedure '" + proc + "'.");
    }

    static string Arg(Dictionary<string, object> a, string name)
    {
        object v;
        return a.TryGetValue(name, out v) && v != null ? v.ToString() : "";
    }

    /// <summary>Runs one statement; a's values fill its @parameters.</summary>
    static void Exec(SqliteConnection db, Tds w, string sql, Dictionary<string, object> a)
    {
        using (SqliteCommand cmd = new SqliteCommand(sql, db))
        {
            if (a != null)
                foreach (Match name in Regex.Matches(sql, @"@\w+"))
                    if (!cmd.Parameters.Contains(name.Value))
                        cmd.Parameters.AddWithValue(name.Value, a[name.Value]);
            if (sql.StartsWith("SELECT"))
                using (SqliteDataReader r = cmd.ExecuteReader())
                    w.Rows(r);
            else
                w.Done(0xFF, 0x11, 0xC3, cmd.ExecuteNonQuery()); // 0xC3 (not SELECT): the count is rows affected
        }
    }
}

/// <summary>Builds the token stream of one reply and sends it as tabular-result packets.</summary>
class Tds
{
    readonly MemoryStream buf = new MemoryStream();
    readonly BinaryWriter w;
    static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };

    public Tds()
    {
        w = new BinaryWriter(buf);
    }

    void BVarchar(string s)
    {
        w.Write((byte)s.Length);
        w.Write(Encoding.Unicode.GetBytes(s));
    }

    public void Prelogin()
    {
        // VERSION, ENCRYPTION (not supported), INSTOPT, THREADID (empty), MARS (off).
        byte[][] opts = { new byte[] { 15, 0, 0x10, 0, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, new byte[0], new byte[] { 0 } };
        int offset = opts.Length * 5 + 1;
        for (int i = 0; i < opts.Length; i++)
        {
            w.Write((byte)i);
            w.Write((byte)(offset >> 8));
            w.Write((byte)offset);
            w.Write((byte)0);
            w.Write((byte)opts[i].Length);
            offset += opts[i].Length;
        }
        w.Write((byte)0xFF);
        foreach (byte[] o in opts)
            w.Write(o);
    }

    public void LoginAck()
    {
        EnvChange(1, "Belrevia", "master");
        w.Write((byte)0xE3);
        w.Write((ushort)8);
        w.Write((byte)7);
        w.Write((byte)5);
        w.Write(Collation);
        w.Write((byte)0);
        EnvChange(4, "4096", "4096");
        string prog = "Belrevia stand-in";
        w.Write((byte)0xAD);
        w.Write((ushort)(10 + prog.Length * 2));
        w.Write((byte)1);
        w.Write(new byte[] { 0x74, 0, 0, 4 });
        BVarchar(prog);
        w.Write(new byte[] { 15, 0, 0x10, 0 });
        Done(0xFD, 0, 0, 0);
    }

    void EnvChange(byte type, string now, string old)
    {
        w.Write((byte)0xE3);
        w.Write((ushort)(3 + (now.Length + old.Length) * 2));
        w.Write(type);
        BVarchar(now);
        BVarchar(old);
    }

    public void Done(byte token, ushort status, ushort cmd, long count)
    {
        w.Write(token);
        w.Write(status);
        w.Write(cmd);
        w.Write(count);
    }

    /// <summary>COLMETADATA, then a ROW for each row: integers as INTN, times as DATETIMN, the rest as NVARCHAR(MAX).</summary>
    public void Rows(SqliteDataReader r)
    {
        int n = r.FieldCount;
        char[] kinds = new char[n];
        w.Write((byte)0x81);
        w.Write((ushort)n);
        for (int i = 0; i < n; i++)
        {
            Type t = r.GetFieldType(i);
            // Only three wire types are used. Integers go as 4-byte INTN, DateTime values as
            // DATETIMN, and everything else, real numbers included, as NVARCHAR(MAX) text. SQL
            // Server instead sends each column in its declared type.
            kinds[i] = t == typeof(DateTime) ? 'd' : t == typeof(long) || t == typeof(int) ? 'i' : 's';
            w.Write(0);
            w.Write((ushort)1);
            if (kinds[i] == 'i')
                w.Write(new byte[] { 0x26, 4 });
            else if (kinds[i] == 'd')
                w.Write(new byte[] { 0x6F, 8 });
            else
            {
                w.Write(new byte[] { 0xE7, 0xFF, 0xFF });
                w.Write(Collation);
            }
            BVarchar(r.GetName(i));
        }
        int rows = 0;
        for (; r.Read(); rows++)
        {
            w.Write((byte)0xD1);
            for (int i = 0; i < n; i++)
            {
                object v = r.GetValue(i);
                if (v is DBNull)
                    w.Write(kinds[i] == 's' ? BitConverter.GetBytes(ulong.MaxValue) : new byte[1]);
                else if (kinds[i] == 'i')
                {
                    w.Write((byte)4);
                    // Every integer is narrowed to 32 bits, so a value outside the int range
                    // throws OverflowException here, whereas SQL Server would send a bigint column
                    // as 8 bytes.
                    w.Write(Convert.ToInt32(v));
                }
                else if (kinds[i] == 'd')
                {
                    DateTime d = (DateTime)v;
                    w.Write((byte)8);
                    w.Write((d.Date - new DateTime(1900, 1, 1)).Days);
                    w.Write((int)(d.TimeOfDay.Ticks * 300 / TimeSpan.TicksPerSecond));
                }
                else
                {
                    byte[] s = Encoding.Unicode.GetBytes(Convert.ToString(v, CultureInfo.InvariantCulture));
                    w.Write((long)s.Length);
                    if (s.Length > 0)
                    {
                        w.Write(s.Length);
                        w.Write(s);
                    }
                    w.Write(0);
                }
            }
        }
        Done(0xFF, 0x11, 0xC1, rows);
    }

    /// <summary>RETURNSTATUS 0, the output parameter if there is one, and DONEPROC.</summary>
    public void ReturnValue(int ordinal, string name, object value)
    {
        w.Write((byte)0x79);
        // The return status is always 0; the procedure's own return value is not computed.
        w.Write(0);
        if (name != null)
        {
            w.Write((byte)0xAC);
            w.Write((ushort)ordinal);
            BVarchar(name);
            w.Write((byte)1);
            w.Write(0);
            w.Write((ushort)1);
            w.Write(new byte[] { 0x26, 4, 4 });
            w.Write(Convert.ToInt32(value));
        }
        Done(0xFE, 0, 0, 0);
    }

    /// <summary>An ERROR token (class 16) and a DONEPROC that marks the error.</summary>
    public void Error(string text)
    {
        string server = "127.0.0.1";
        w.Write((byte)0xAA);
        w.Write((ushort)(4 + 1 + 1 + 2 + text.Length * 2 + 1 + server.Length * 2 + 1 + 4));
        // Every failure comes back as error number 50000, state 1, class 16, carrying the .NET
        // exception's message, whereas SQL Server reports its own error number and text for each
        // kind of failure.
        w.Write(50000);
        w.Write((byte)1);
        w.Write((byte)16);
        w.Write((ushort)text.Length);
        w.Write(Encoding.Unicode.GetBytes(text));
        BVarchar(server);
        w.Write((byte)0);
        w.Write(1);
        Done(0xFE, 2, 0, 0);
    }

    public void Send(Stream s)
    {
        byte[] data = buf.ToArray();
        int id = 1;
        for (int at = 0; at < data.Length || at == 0; at += 4088)
        {
            int n = Math.Min(4088, data.Length - at);
            s.Write(new byte[] { 4, (byte)(at + n >= data.Length ? 1 : 0), (byte)((n + 8) >> 8), (byte)(n + 8), 0, 0, (byte)id++, 0 }, 0, 8);
            s.Write(data, at, n);
            if (data.Length == 0)
                break;
        }
    }
}
