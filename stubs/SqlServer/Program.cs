// Stand-in for Microsoft SQL Server. A small TDS server on 127.0.0.1 that System.Data.SqlClient (Mono)
// connects to; it executes the SQL on SQLite (Microsoft.Data.Sqlite) and rewrites the few T-SQL bits that
// SQLite lacks (isnull, GETDATE(), DATEDIFF, + between strings, IDENTITY, @params case-insensitive).
// Start: dotnet run --project stubs/SqlServer -- [--port N] <dbfile> [sql files...]
// (port also from SQLSERVER_PORT, default 1433). The database file is made anew and the files are run in order.
using System.Collections.Concurrent;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Numerics;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

var list = args.ToList();
int port = int.TryParse(Environment.GetEnvironmentVariable("SQLSERVER_PORT"), out var envPort) ? envPort : 1433;
int pi = list.IndexOf("--port");
if (pi >= 0) { port = int.Parse(list[pi + 1]); list.RemoveRange(pi, 2); }
if (list.Count == 0) { Console.Error.WriteLine("usage: SqlServer [--port N] <dbfile> [sql files...]"); return 2; }
Tds.DbFile = Path.GetFullPath(list[0]);
Directory.CreateDirectory(Path.GetDirectoryName(Tds.DbFile)!);
foreach (var suffix in new[] { "", "-wal", "-shm", "-journal" }) File.Delete(Tds.DbFile + suffix);
using (var init = new Tds(null))
    foreach (var file in list.Skip(1))
        if (!init.RunScript(File.ReadAllText(file), file)) return 1;
var listener = new TcpListener(IPAddress.Loopback, port);
listener.Start();
Console.WriteLine($"SQL Server stand-in listening on 127.0.0.1:{port}, database {Tds.DbFile}");
while (true)
{
    var client = listener.AcceptTcpClient();
    new Thread(() => new Tds(client).Serve()) { IsBackground = true }.Start();
}

// One client connection (or, without a client, the start-up script runner) with its own SQLite connection.
// SQLite serializes the writers itself (WAL, one writer at a time, others wait up to 30 s).
class Tds : IDisposable
{
    public static string DbFile = "";
    /// <summary>
    /// Procedures are held only in this process's memory, shared by all connections, and are gone
    /// after a restart; SQL Server stores them in the database.
    /// </summary>
    static readonly ConcurrentDictionary<string, (string[] Params, string Body)> Procs = new(StringComparer.OrdinalIgnoreCase);
    static HashSet<string> textColumns = new(StringComparer.OrdinalIgnoreCase);
    static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 }; // SQL_Latin1_General_CP1_CI_AS
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
    const RegexOptions IC = RegexOptions.IgnoreCase | RegexOptions.Singleline;
    static readonly Regex Tok = new(@"N?'(?:[^']|'')*'|@@?\w+|\w+|\[[^\]]*\]|""[^""]*""|--[^\n]*|/\*.*?\*/|\s+|.", RegexOptions.Singleline);

    readonly TcpClient? client;
    readonly SqliteConnection db;
    BinaryWriter w = new(new MemoryStream());
    int packetSize = 4096;
    long tranId;

    public Tds(TcpClient? c)
    {
        client = c;
        db = new SqliteConnection($"Data Source={DbFile};Pooling=False;Default Timeout=30");
        db.Open();
        Run("PRAGMA journal_mode=WAL; PRAGMA foreign_keys=ON");
    }

    public void Dispose() { db.Dispose(); client?.Dispose(); }

    public bool RunScript(string sql, string file)
    {
        foreach (var st in Split(sql))
            try { Statement(st, new(), 0xFD); }
            catch (Exception e) { Console.Error.WriteLine($"{file}: {e.Message}\n  in: {st}"); return false; }
        return true;
    }

    public void Serve()
    {
        try
        {
            while (true)
            {
                var (type, status, data) = Read();
                w = new BinaryWriter(new MemoryStream());
                if ((status & 0x18) != 0) // reset connection (pool reuse): drop an open transaction
                {
                    if ((status & 0x08) != 0 && SQLitePCL.raw.sqlite3_get_autocommit(db.Handle) == 0) Run("ROLLBACK");
                    Env(18, [], []);
                }
                switch (type)
                {
                    case 0x12: PreLogin(); break;
                    case 0x10: Login(data); break;
                    case 0x01: int h = BitConverter.ToInt32(data, 0); Done(0xFD, Exec(Encoding.Unicode.GetString(data, h, data.Length - h), new(), false) ? 0 : 2, 0, 0); break;
                    case 0x03: Rpc(data); break;
                    case 0x0E: Transaction(data); break;
                    case 0x06: Done(0xFD, 0x20, 0, 0); break; // attention: acknowledge
                    default: throw new IOException($"unsupported TDS packet type {type}");
                }
                Send();
            }
        }
        catch (Exception e) when (e is IOException or EndOfStreamException or ObjectDisposedException) { }
        catch (Exception e) { Console.Error.WriteLine(e); }
        finally { Dispose(); }
    }

    // ---- packets ----
    (byte, byte, byte[]) Read()
    {
        var net = client!.GetStream();
        var ms = new MemoryStream();
        byte type = 0, status = 0;
        for (bool first = true; ; first = false)
        {
            var h = new byte[8];
            net.ReadExactly(h);
            if (first) { type = h[0]; status = h[1]; }
            var body = new byte[(h[2] << 8 | h[3]) - 8];
            net.ReadExactly(body);
            ms.Write(body);
            if ((h[1] & 1) != 0) return (type, status, ms.ToArray());
        }
    }

    void Send()
    {
        var net = client!.GetStream();
        var data = ((MemoryStream)w.BaseStream).ToArray();
        byte id = 1;
        for (int off = 0; ; off += packetSize - 8)
        {
            int n = Math.Min(packetSize - 8, data.Length - off);
            bool last = off + n >= data.Length;
            net.Write([4, (byte)(last ? 1 : 0), (byte)((n + 8) >> 8), (byte)(n + 8), 0, 0, id++, 0]);
            net.Write(data, off, n);
            if (last) return;
        }
    }

    // ---- login ----
    void PreLogin()
    {
        // Pre-login always answers that encryption is not supported, whereas SQL Server can offer
        // TLS for the login or the whole connection.
        byte[][] opts = [[11, 0, 0x08, 0x34, 0, 0], [2 /* ENCRYPT_NOT_SUP */], [0], [], [0]]; // VERSION, ENCRYPTION, INSTOPT, THREADID, MARS
        int off = opts.Length * 5 + 1;
        for (int i = 0; i < opts.Length; i++)
        {
            w.Write((byte)i); w.Write((byte)(off >> 8)); w.Write((byte)off); w.Write((byte)0); w.Write((byte)opts[i].Length);
            off += opts[i].Length;
        }
        w.Write((byte)0xFF);
        foreach (var o in opts) w.Write(o);
    }

    void Login(byte[] d)
    {
        // Only the packet size and the database name are read from the login; user name and
        // password are never checked, unlike SQL Server, which refuses a wrong login.
        packetSize = Math.Clamp(BitConverter.ToInt32(d, 8), 512, 32767);
        string database = Encoding.Unicode.GetString(d, BitConverter.ToUInt16(d, 68), BitConverter.ToUInt16(d, 70) * 2);
        // Any database name is accepted and reported as current, all of them sharing one SQLite
        // file, whereas SQL Server refuses a login to a database that does not exist.
        Env(1, U(database == "" ? "master" : database), U("master"), 2);
        Env(7, Collation, []);
        Env(4, U(packetSize.ToString()), U("4096"), 2);
        var name = U("Microsoft SQL Server");
        w.Write((byte)0xAD); w.Write((ushort)(10 + name.Length));
        w.Write((byte)1); w.Write([0x74, 0, 0, 4]); // TDS 7.4
        w.Write((byte)(name.Length / 2)); w.Write(name); w.Write([11, 0, 0x08, 0x34]);
        Done(0xFD, 0, 0, 0);
    }

    // ---- tokens ----
    static byte[] U(string s) => Encoding.Unicode.GetBytes(s);

    void Env(byte type, byte[] newValue, byte[] oldValue, int unit = 1)
    {
        w.Write((byte)0xE3); w.Write((ushort)(3 + newValue.Length + oldValue.Length)); w.Write(type);
        w.Write((byte)(newValue.Length / unit)); w.Write(newValue); w.Write((byte)(oldValue.Length / unit)); w.Write(oldValue);
    }

    void Done(byte token, int status, int curCmd, long count)
    {
        w.Write(token); w.Write((ushort)status); w.Write((ushort)curCmd); w.Write(count);
    }

    void Error(Exception e)
    {
        string msg = Regex.Replace(e.Message, @"^SQLite Error \d+: '(.*)'\.$", "$1", RegexOptions.Singleline);
        // Numbers other than the few mapped here become 50000, and the state is always 1 and the
        // severity 16; SQL Server sends each message's own number, state and severity.
        int number = msg.Contains("UNIQUE constraint") ? 2627 : msg.Contains("NOT NULL constraint") ? 515
            : msg.Contains("FOREIGN KEY") ? 547 : msg.Contains("no such table") ? 208 : msg.Contains("no such column") ? 207
            : msg.Contains("syntax error") ? 102 : e is KeyNotFoundException ? 2812 : 50000;
        byte[] m = U(msg.Length > 4000 ? msg[..4000] : msg), server = U("localhost");
        w.Write((byte)0xAA); w.Write((ushort)(14 + m.Length + server.Length));
        w.Write(number); w.Write((byte)1); w.Write((byte)16);
        w.Write((ushort)(m.Length / 2)); w.Write(m); w.Write((byte)(server.Length / 2)); w.Write(server); w.Write((byte)0); w.Write(1);
    }

    // ---- requests ----
    void Rpc(byte[] d)
    {
        var r = new BinaryReader(new MemoryStream(d));
        r.BaseStream.Position = BitConverter.ToInt32(d, 0);
        try
        {
            while (r.BaseStream.Position < d.Length)
            {
                int len = r.ReadUInt16();
                string proc = len != 0xFFFF ? Encoding.Unicode.GetString(r.ReadBytes(len * 2)) : r.ReadUInt16() == 10 ? "sp_executesql" : "(unsupported procedure id)";
                r.ReadUInt16(); // option flags
                var ps = new List<(string Name, object? Value)>();
                while (r.BaseStream.Position < d.Length)
                {
                    int nameLen = r.ReadByte();
                    if (nameLen == 0xFF) break; // next RPC in the same request
                    string name = Encoding.Unicode.GetString(r.ReadBytes(nameLen * 2)).TrimStart('@').ToLowerInvariant();
                    r.ReadByte(); // status (output parameters are not returned)
                    ps.Add((name, Param(r)));
                }
                bool ok = Call(proc, ps);
                // The return status is always 0, whereas SQL Server sends the value of the
                // procedure's RETURN statement.
                w.Write((byte)0x79); w.Write(0); // RETURNSTATUS
                Done(0xFE, (r.BaseStream.Position < d.Length ? 1 : 0) | (ok ? 0 : 2), 0xE0, 0);
            }
        }
        catch (Exception e) { Error(e); Done(0xFD, 2, 0, 0); }
    }

    bool Call(string proc, List<(string Name, object? Value)> ps)
    {
        var prm = new Dictionary<string, object?>();
        if (proc.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
        {
            foreach (var p in ps.Skip(2)) prm[p.Name] = p.Value;
            return Exec(ps[0].Value as string ?? "", prm, true);
        }
        if (!Procs.TryGetValue(ProcName(proc), out var body))
        {
            Error(new KeyNotFoundException($"Could not find stored procedure '{proc}'."));
            Done(0xFF, 2, 0, 0);
            return false;
        }
        for (int i = 0; i < ps.Count; i++) prm[ps[i].Name != "" ? ps[i].Name : body.Params.ElementAtOrDefault(i) ?? ""] = ps[i].Value;
        return Exec(body.Body, prm, true);
    }

    void Transaction(byte[] d)
    {
        int p = BitConverter.ToInt32(d, 0), req = BitConverter.ToUInt16(d, p);
        string name = req == 5 ? "" : Encoding.Unicode.GetString(d, p + 3, d[p + 2] * 2).Replace("\"", "");
        try
        {
            if (req == 5) Begin();
            else if (req == 9) Run($"SAVEPOINT \"{name}\"");
            else if (req == 8 && name != "") Run($"ROLLBACK TO \"{name}\"");
            else if (req is 7 or 8)
            {
                Run(req == 7 ? "COMMIT" : "ROLLBACK");
                Env((byte)(req == 7 ? 9 : 10), [], BitConverter.GetBytes(tranId));
                if ((d[p + 3 + d[p + 2] * 2] & 1) != 0) Begin(); // commit/rollback and begin a new one
            }
            else throw new NotSupportedException($"transaction manager request {req}");
            Done(0xFD, 0, 0, 0);
        }
        catch (Exception e) { Error(e); Done(0xFD, 2, 0, 0); }
    }

    /// <summary>
    /// Each transaction takes SQLite's write lock at its start, so a second connection's
    /// transaction waits, up to the 30 s timeout, where SQL Server would let both run on different
    /// rows.
    /// </summary>
    void Begin() { Run("BEGIN IMMEDIATE"); Env(8, BitConverter.GetBytes(++tranId), []); }

    void Run(string sql) { using var c = db.CreateCommand(); c.CommandText = sql; c.ExecuteNonQuery(); }

    // Runs the statements of a batch; each ends with DONE (DONEINPROC inside a procedure). Stops at the first error.
    bool Exec(string sql, Dictionary<string, object?> prm, bool inProc)
    {
        byte done = inProc ? (byte)0xFF : (byte)0xFD;
        foreach (var st in Split(sql))
        {
            var outer = w;
            var buf = new MemoryStream();
            w = new BinaryWriter(buf);
            try { Statement(st, prm, done); w = outer; w.Write(buf.ToArray()); }
            catch (Exception e) { w = outer; Error(e); Done(done, 3, 0, 0); return false; }
        }
        return true;
    }

    void Statement(string s, Dictionary<string, object?> prm, byte done)
    {
        Match m;
        // In SQL Server USE switches the database and SET changes session options such as NOCOUNT
        // or IDENTITY_INSERT; here neither has any effect.
        if (Regex.IsMatch(s, @"^(SET|USE)\s", IC)) return; // session settings: accepted, ignored
        if ((m = Regex.Match(s, @"^(?:CREATE|ALTER)\s+(?:OR\s+ALTER\s+)?PROC(?:EDURE)?\s+([^\s(]+)(.*?)\bAS\b(.*)$", IC)).Success)
        {
            var names = Regex.Matches(m.Groups[2].Value, @"@\w+").Select(x => x.Value[1..].ToLowerInvariant()).ToArray();
            Procs[ProcName(m.Groups[1].Value)] = (names, Regex.Replace(m.Groups[3].Value, @"^\s*BEGIN\b(.*)\bEND\s*;?\s*$", "$1", IC));
            Done(done, 1, 0, 0);
            return;
        }
        if ((m = Regex.Match(s, @"^DROP\s+PROC(?:EDURE)?\s+(?:IF\s+EXISTS\s+)?(\S+)", IC)).Success)
        {
            Procs.TryRemove(ProcName(m.Groups[1].Value), out _);
            Done(done, 1, 0, 0);
            return;
        }
        using var cmd = db.CreateCommand();
        cmd.CommandText = Rewrite(s, prm);
        foreach (var (k, v) in prm) cmd.Parameters.AddWithValue("@" + k, v ?? DBNull.Value);
        using var r = cmd.ExecuteReader();
        int n = r.FieldCount;
        if (n == 0)
        {
            bool dml = Regex.IsMatch(s, @"^(INSERT|UPDATE|DELETE)\b", IC);
            if (!dml) LoadTextColumns();
            Done(done, dml ? 0x11 : 1, dml ? 0xC3 : 0, dml ? r.RecordsAffected : 0);
            return;
        }
        var decl = new string[n];
        for (int i = 0; i < n; i++) try { decl[i] = r.GetDataTypeName(i).ToLowerInvariant(); } catch { decl[i] = ""; }
        var rows = new List<object[]>();
        while (r.Read()) { var row = new object[n]; r.GetValues(row); rows.Add(row); }
        var types = new char[n];
        var scales = new int[n];
        w.Write((byte)0x81); w.Write((ushort)n); // COLMETADATA
        for (int i = 0; i < n; i++)
        {
            var vals = rows.Select(x => x[i]).Where(v => v is not DBNull).ToList();
            types[i] = TypeOf(decl[i], vals);
            // Precision is always reported as 38 and the scale is the largest found among the
            // returned values (2 if none), not the declared precision and scale that SQL Server
            // reports.
            if (types[i] == 'm') scales[i] = vals.Select(v => (decimal.GetBits(Convert.ToDecimal(v, Inv))[3] >> 16) & 0xFF).DefaultIfEmpty(2).Max();
            w.Write(0); w.Write((ushort)1); // user type, nullable
            TypeInfo(types[i], scales[i]);
            var name = U(r.GetName(i).Length > 128 ? r.GetName(i)[..128] : r.GetName(i));
            w.Write((byte)(name.Length / 2)); w.Write(name);
        }
        foreach (var row in rows)
        {
            w.Write((byte)0xD1);
            for (int i = 0; i < n; i++) Value(types[i], row[i], scales[i]);
        }
        Done(done, 0x11, 0xC1, rows.Count);
    }

    void LoadTextColumns()
    {
        using var c = db.CreateCommand();
        c.CommandText = "SELECT p.name FROM sqlite_master m JOIN pragma_table_info(m.name) p WHERE m.type = 'table' AND (p.type LIKE '%char%' OR p.type LIKE '%text%')";
        var set = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        using var r = c.ExecuteReader();
        while (r.Read()) set.Add(r.GetString(0));
        textColumns = set;
    }

    static string ProcName(string n) => Regex.Replace(n.Replace("[", "").Replace("]", ""), @"^dbo\.", "", IC);

    // ---- SQL text ----
    static List<string> Split(string sql)
    {
        sql = Regex.Replace(sql, @"^\s*GO\s*$", ";", RegexOptions.Multiline | RegexOptions.IgnoreCase);
        var res = new List<string>();
        var cur = new StringBuilder();
        foreach (Match m in Tok.Matches(sql))
        {
            if (m.Value == ";") { res.Add(cur.ToString()); cur.Clear(); continue; }
            if (m.Value.StartsWith("--") || m.Value.StartsWith("/*")) { cur.Append(' '); continue; }
            if (Regex.IsMatch(m.Value, @"^(CREATE|ALTER)$", RegexOptions.IgnoreCase) && cur.ToString().Trim() == ""
                && Regex.IsMatch(sql[m.Index..], @"^\w+\s+(OR\s+ALTER\s+)?PROC", RegexOptions.IgnoreCase))
            {
                cur.Append(sql[m.Index..]); // CREATE PROCEDURE takes the rest of the batch
                break;
            }
            cur.Append(m.Value);
        }
        res.Add(cur.ToString());
        return res.Select(x => x.Trim()).Where(x => x != "").ToList();
    }

    string Rewrite(string s, Dictionary<string, object?> prm)
    {
        var t = Tok.Matches(s).Select(m => m.Value).ToList();
        bool IsText(int i) => i >= 0 && i < t.Count && (t[i].StartsWith('\'')
            || t[i].StartsWith('@') && prm.TryGetValue(t[i][1..].ToLowerInvariant(), out var v) && v is string
            || textColumns.Contains(t[i].Trim('[', ']', '"')));
        for (int i = 0; i < t.Count; i++)
        {
            string x = t[i];
            if (x.StartsWith("N'")) t[i] = x[1..];
            else if (x.Equals("@@IDENTITY", StringComparison.OrdinalIgnoreCase)) t[i] = "last_insert_rowid()";
            else if (x.StartsWith('@')) t[i] = x.ToLowerInvariant();
            else if (x.Equals("isnull", StringComparison.OrdinalIgnoreCase)) t[i] = "ifnull";
            else if (x.Equals("scope_identity", StringComparison.OrdinalIgnoreCase)) t[i] = "last_insert_rowid";
            else if (x == "+")
            {
                int a = i - 1, b = i + 1;
                while (a >= 0 && t[a].Trim() == "") a--;
                while (b < t.Count && t[b].Trim() == "") b++;
                if (IsText(a) || IsText(b)) t[i] = "||";
            }
        }
        s = string.Concat(t);
        s = Regex.Replace(s, @"\bGETDATE\s*\(\s*\)", "(strftime('%Y-%m-%d %H:%M:%f','now','localtime'))", IC);
        s = Regex.Replace(s, @"(\[dbo\]|\bdbo)\.", "", IC);
        s = DateDiff(s);
        if (!Regex.IsMatch(s, @"^CREATE\s+TABLE\b", IC)) return s;
        // an IDENTITY column becomes SQLite's INTEGER PRIMARY KEY AUTOINCREMENT (so it must be the table's key)
        var id = Regex.Match(s, @"\[?(\w+)\]?\s+(?:big|small|tiny)?int\s+(?:NOT\s+NULL\s+)?IDENTITY\b(?:\s*\(\s*\d+\s*,\s*\d+\s*\))?(?:\s+NOT\s+NULL)?(?:\s+PRIMARY\s+KEY(?:\s+(?:NON)?CLUSTERED)?)?", IC);
        if (id.Success)
            s = Regex.Replace(s[..id.Index] + id.Groups[1].Value + " INTEGER PRIMARY KEY AUTOINCREMENT" + s[(id.Index + id.Length)..],
                $@",\s*(?:CONSTRAINT\s+\S+\s+)?PRIMARY\s+KEY\s*(?:(?:NON)?CLUSTERED\s*)?\(\s*\[?{id.Groups[1].Value}\]?\s*(?:ASC\s*)?\)", "", IC);
        s = Regex.Replace(s, @"\(\s*max\s*\)", "", IC);
        s = Regex.Replace(s, @"\b(?:NON)?CLUSTERED\b|\b(?:TEXTIMAGE_)?ON\s+\[?PRIMARY\]?(?!\s+KEY)", "", IC);
        // text columns compare case-insensitively, as with SQL Server's default collation
        return Regex.Replace(s, @"(?<=[(,]\s*(?:\[[^\]]*\]|""[^""]*""|\w+)\s+)(?:n?(?:var)?char|n?text)\b(?:\s*\(\s*\d+\s*\))?", "$0 COLLATE NOCASE", IC);
    }

    static string DateDiff(string s)
    {
        var m = Regex.Match(s, @"\bDATEDIFF\s*\(", IC);
        if (!m.Success) return s;
        var args = new List<string>();
        int i = m.Index + m.Length, start = i, depth = 0;
        for (; i < s.Length; i++)
        {
            if (s[i] == '(') depth++;
            else if (s[i] == ')' && depth-- == 0) break;
            else if (s[i] == ',' && depth == 0) { args.Add(s[start..i]); start = i + 1; }
        }
        if (i >= s.Length || args.Count != 2) throw new ArgumentException("DATEDIFF needs three arguments");
        string a = args[1], b = s[start..i], unit = args[0].Trim().ToLowerInvariant();
        // Only day, hour, minute and second are handled; SQL Server also accepts units such as
        // year, month, week and millisecond, which throw here.
        string expr = unit switch
        {
            "dd" or "d" or "day" => $"julianday(date({b})) - julianday(date({a}))",
            "hh" or "hour" => $"strftime('%s',{b})/3600 - strftime('%s',{a})/3600",
            "mi" or "n" or "minute" => $"strftime('%s',{b})/60 - strftime('%s',{a})/60",
            "ss" or "s" or "second" => $"strftime('%s',{b}) - strftime('%s',{a})",
            _ => throw new NotSupportedException($"DATEDIFF unit {unit}")
        };
        return DateDiff(s[..m.Index] + $"CAST({expr} AS INTEGER)" + s[(i + 1)..]);
    }

    // ---- types and values ----
    // b tinyint, s smallint, i int, l bigint, x bit, f float, d datetime, m decimal, n nvarchar(max), v varbinary(max)
    static char TypeOf(string decl, List<object> vals)
    {
        switch (decl)
        {
            case "int": return 'i';
            case "integer": return vals.All(x => x is long l && l >= int.MinValue && l <= int.MaxValue) ? 'i' : 'l';
            case "bigint": return 'l';
            case "smallint": return 's';
            case "tinyint": return 'b';
            case "bit": return 'x';
            case "float" or "real" or "double": return 'f';
            case "decimal" or "numeric" or "money" or "smallmoney": return 'm';
            case "datetime" or "smalldatetime" or "date" or "datetime2": return 'd';
        }
        if (decl.Contains("char") || decl.Contains("text") || decl is "uniqueidentifier" or "xml") return 'n';
        if (decl.Contains("binary") || decl == "image") return 'v';
        var v = vals.FirstOrDefault();
        return v switch
        {
            long => vals.All(x => x is long l && l >= int.MinValue && l <= int.MaxValue) ? 'i' : 'l',
            double => 'f',
            byte[] => 'v',
            _ => 'n'
        };
    }

    void TypeInfo(char t, int scale)
    {
        switch (t)
        {
            case 'b' or 's' or 'i' or 'l': w.Write((byte)0x26); w.Write((byte)Size(t)); break;
            case 'x': w.Write((byte)0x68); w.Write((byte)1); break;
            case 'f': w.Write((byte)0x6D); w.Write((byte)8); break;
            case 'd': w.Write((byte)0x6F); w.Write((byte)8); break;
            case 'm': w.Write((byte)0x6A); w.Write((byte)17); w.Write((byte)38); w.Write((byte)scale); break;
            // Every text column is described as nvarchar(max), whatever type and length it was
            // declared with, whereas SQL Server describes the declared type.
            case 'n': w.Write((byte)0xE7); w.Write((ushort)0xFFFF); w.Write(Collation); break;
            default: w.Write((byte)0xA5); w.Write((ushort)0xFFFF); break;
        }
    }

    static int Size(char t) => t switch { 'b' => 1, 's' => 2, 'i' => 4, _ => 8 };

    void Value(char t, object v, int scale)
    {
        if (v is DBNull && t is not ('n' or 'v')) { w.Write((byte)0); return; }
        switch (t)
        {
            case 'b' or 's' or 'i' or 'l': w.Write((byte)Size(t)); w.Write(BitConverter.GetBytes(Convert.ToInt64(v, Inv)), 0, Size(t)); break;
            case 'x': bool on = v is string str ? str == "1" || str.Equals("true", StringComparison.OrdinalIgnoreCase) : Convert.ToDouble(v, Inv) != 0;
                w.Write((byte)1); w.Write((byte)(on ? 1 : 0)); break;
            case 'f': w.Write((byte)8); w.Write(Convert.ToDouble(v, Inv)); break;
            case 'd':
                var dt = Convert.ToDateTime(v, Inv);
                int days = (dt.Date - new DateTime(1900, 1, 1)).Days, ticks = (int)Math.Round(dt.TimeOfDay.Ticks * 3 / 100000.0);
                if (ticks >= 300 * 86400) { days++; ticks = 0; }
                w.Write((byte)8); w.Write(days); w.Write(ticks);
                break;
            case 'm':
                var dec = Math.Round(Convert.ToDecimal(v, Inv), scale);
                var mag = new BigInteger(Math.Abs(dec) * (decimal)Math.Pow(10, scale)).ToByteArray();
                w.Write((byte)17); w.Write((byte)(dec < 0 ? 0 : 1)); w.Write(mag.Concat(new byte[16]).Take(16).ToArray());
                break;
            default:
                byte[]? b = v is DBNull ? null : t == 'n' ? U(Convert.ToString(v, Inv)!) : v as byte[] ?? Encoding.UTF8.GetBytes(Convert.ToString(v, Inv)!);
                if (b == null) { w.Write(ulong.MaxValue); break; } // PLP NULL
                w.Write((ulong)b.Length);
                if (b.Length > 0) { w.Write(b.Length); w.Write(b); }
                w.Write(0);
                break;
        }
    }

    static string DateText(DateTime d) => d.ToString("yyyy-MM-dd HH:mm:ss.fff", Inv);

    // An RPC parameter's TYPE_INFO and value, as a value that SQLite can bind.
    static object? Param(BinaryReader r)
    {
        byte t = r.ReadByte();
        switch (t)
        {
            case 0x26 or 0x68 or 0x6D or 0x6F or 0x6E or 0x24: // INTN BITN FLTN DATETIMN MONEYN GUID
            {
                r.ReadByte();
                int n = r.ReadByte();
                if (n == 0) return null;
                var b = r.ReadBytes(n);
                var day0 = new DateTime(1900, 1, 1);
                return t switch
                {
                    0x26 => n switch { 1 => b[0], 2 => BitConverter.ToInt16(b), 4 => BitConverter.ToInt32(b), _ => BitConverter.ToInt64(b) },
                    0x68 => b[0] != 0,
                    0x6D => n == 4 ? BitConverter.ToSingle(b) : BitConverter.ToDouble(b),
                    0x6F => DateText(n == 4 ? day0.AddDays(BitConverter.ToUInt16(b)).AddMinutes(BitConverter.ToUInt16(b, 2))
                        : day0.AddDays(BitConverter.ToInt32(b)).AddTicks((long)Math.Round(BitConverter.ToUInt32(b, 4) * 100000.0 / 3))),
                    0x6E => (n == 4 ? BitConverter.ToInt32(b) : (long)BitConverter.ToInt32(b) << 32 | BitConverter.ToUInt32(b, 4)) / 10000.0,
                    _ => new Guid(b).ToString()
                };
            }
            case 0x6A or 0x6C: // DECIMALN NUMERICN
            {
                r.ReadByte(); r.ReadByte();
                int scale = r.ReadByte(), n = r.ReadByte();
                if (n == 0) return null;
                bool positive = r.ReadByte() == 1;
                var v = (double)new BigInteger(r.ReadBytes(n - 1), isUnsigned: true) / Math.Pow(10, scale);
                return positive ? v : -v;
            }
            case 0xE7 or 0xEF or 0xA7 or 0xAF or 0xA5 or 0xAD: // NVARCHAR NCHAR VARCHAR CHAR VARBINARY BINARY
            {
                int max = r.ReadUInt16();
                bool chars = t is not (0xA5 or 0xAD);
                if (chars) r.ReadBytes(5); // collation
                byte[]? b;
                if (max == 0xFFFF) b = Plp(r);
                else { int n = r.ReadUInt16(); b = n == 0xFFFF ? null : r.ReadBytes(n); }
                return b == null ? null : !chars ? b : t is 0xE7 or 0xEF ? Encoding.Unicode.GetString(b) : Encoding.Latin1.GetString(b);
            }
            case 0x63 or 0x23 or 0x22: // NTEXT TEXT IMAGE
            {
                r.ReadInt32();
                if (t != 0x22) r.ReadBytes(5);
                int n = r.ReadInt32();
                if (n == -1) return null;
                var b = r.ReadBytes(n);
                return t == 0x63 ? Encoding.Unicode.GetString(b) : t == 0x23 ? Encoding.Latin1.GetString(b) : b;
            }
            default: throw new NotSupportedException($"parameter type 0x{t:X2} is not supported by the SQL Server stand-in");
        }
    }

    static byte[]? Plp(BinaryReader r)
    {
        if (r.ReadUInt64() == ulong.MaxValue) return null;
        var ms = new MemoryStream();
        for (uint n; (n = r.ReadUInt32()) != 0;) ms.Write(r.ReadBytes((int)n));
        return ms.ToArray();
    }
}
