// Stand-in for Microsoft SQL Server, used where SQL Server can't be had.
// One TDS client connection: login, SQL batches, RPC (sp_executesql), transactions, bulk load,
// carried out on PostgreSQL through Npgsql. Written from the MS-TDS specification, not from
// anyone's implementation.
using System.Collections.Concurrent;
using System.Data;
using System.Net.Sockets;
using System.Text;
using Npgsql;
using Npgsql.Schema;
using NpgsqlTypes;

namespace SqlServerStub;

/// <summary>
/// Handles one client connection. Run answers PRELOGIN and LOGIN7 in plain TDS, then serves either
/// a single channel or one channel per MARS stream. Every channel's requests run one at a time
/// under a lock on the Session, sharing one PostgreSQL connection, transaction and set of options.
/// Batches and sp_executesql are parsed by Translator into units, run through Npgsql, and answered
/// with TDS tokens through the current channel's writer. Every statement's DONE token is held back
/// until the next output is written, so that it can carry the MORE bit.
/// </summary>
class Var { public NpgsqlDbType Type; public object Value; public SqlType Tds; public bool Output; }

class Session
{
    const int DONE_MORE = 1, DONE_ERROR = 2, DONE_COUNT = 0x10, DONE_ATTN = 0x20;
    const int CMD_SELECT = 0xC1, CMD_INSERT = 0xC3, CMD_DELETE = 0xC4, CMD_UPDATE = 0xC5;
    static readonly ConcurrentDictionary<string, ConcurrentDictionary<string, object>> caches = new();

    readonly TcpClient client; readonly NetworkStream ns; readonly int spid;
    TdsWriter w; Channel ch;          // the channel whose request is being carried out (under lock)
    int packetSize = 4096;
    NpgsqlConnection pg; string db, pgDb, loginDb, user;
    NpgsqlTransaction tx; int tranCount; long txId;
    bool fmtOnly, noCount, inRpc, error;
    Dictionary<string, Var> vars = new(StringComparer.OrdinalIgnoreCase);
    object scopeIdentity; long rowCount;
    (int Status, int Cmd, long Count)? pending;
    volatile NpgsqlCommand current;
    (string Table, bool KeepNulls)? bulk;

    public Session(TcpClient c, int spid) { client = c; ns = c.GetStream(); this.spid = spid; }

    ConcurrentDictionary<string, object> Cache => caches.GetOrAdd(pgDb, _ => new());

    public void Run()
    {
        try
        {
            var m = Tds.ReadMessage(ns);
            if (m == null) return;
            bool mars = false;
            if (m.Type == Tds.PreLogin) { mars = PreLogin(m); m = null; }
            if (Program.Log) Console.Error.WriteLine($"[{spid}] prelogin mars={mars}");
            // LOGIN7 and its answer are plain TDS even with MARS; SMP framing starts after the login
            m ??= Tds.ReadMessage(ns);
            var plain = new Channel(ns, null, 0, spid, packetSize);
            bool ok;
            lock (this) { ch = plain; w = plain.W; ok = m != null && m.Type == Tds.Login7 && Login(m); ch = null; }
            if (!ok) return;
            if (!mars)
            {
                plain.W.PacketSize = packetSize;
                new Thread(() =>
                {
                    try { TdsMessage x; while ((x = Tds.ReadMessage(ns)) != null) Received(plain, x); } catch { }
                    plain.Inbox.CompleteAdding();
                }) { IsBackground = true }.Start();
                Serve(plain);
                return;
            }
            var smp = new Smp(ns);
            try
            {
                while (smp.Read() is { } p)
                {
                    smp.Channels.TryGetValue(p.Sid, out var c);
                    if (Program.Log) Console.Error.WriteLine($"[{spid}] smp flags {p.Flags} sid {p.Sid} seq {p.Seq} wndw {p.Wndw} ({p.Data.Length} bytes)");
                    switch (p.Flags)
                    {
                        case Smp.SYN:
                            c = new Channel(ns, smp, p.Sid, spid, packetSize) { SendHigh = p.Wndw };
                            smp.Channels[p.Sid] = c;
                            new Thread(() => Serve(c)) { IsBackground = true }.Start();
                            break;
                        case Smp.ACK: if (c != null) smp.Window(c, p.Wndw); break;
                        case Smp.FIN:
                            if (c == null) break;
                            c.Inbox.CompleteAdding(); smp.Channels.TryRemove(p.Sid, out _);
                            c.Closed = true; smp.Window(c, 0);
                            smp.Send(Smp.FIN, p.Sid, c.SendSeq, c.RecvHigh);
                            break;
                        case Smp.DATA:
                            if (c == null) break;
                            smp.Window(c, p.Wndw);
                            foreach (var x in c.Feed(p.Data)) Received(c, x);
                            smp.Received(c, p.Seq);
                            break;
                    }
                }
            }
            finally { smp.Close(); }
        }
        catch (Exception e) when (e is IOException or SocketException or ObjectDisposedException) { }
        catch (Exception e) { Console.Error.WriteLine($"session {spid}: {e}"); }
        finally
        {
            lock (this) { try { pg?.Dispose(); } catch { } pg = null; }
            client.Dispose();
        }
    }

    void Received(Channel c, TdsMessage m)
    {
        if (Program.Log) Console.Error.WriteLine($"[{spid}:{c.Sid}] message type {m.Type} status {m.Status} ({m.Data.Length} bytes)");
        if (m.Type == Tds.Attention)
        {
            c.Attention = true;
            if (ch == c) try { current?.Cancel(); } catch (Exception e) { if (Program.Log) Console.Error.WriteLine("cancel: " + e.Message); }
        }
        c.Inbox.Add(m);
    }

    /// <summary>Carries out one channel's requests in order; requests of all channels share the connection's state.</summary>
    void Serve(Channel c)
    {
        try
        {
            foreach (var m in c.Inbox.GetConsumingEnumerable())
            {
                if (m.Type == Tds.Attention) { c.W.Done(0xFD, DONE_ATTN, 0, 0); c.W.Flush(); c.Attention = false; c.Drain(); continue; }
                lock (this)
                {
                    if (pg == null) return;
                    ch = c; w = c.W;
                    if ((m.Status & 0x18) != 0) ResetConnection((m.Status & 0x10) != 0);
                    Handle(m);
                    ch = null;
                }
                c.Drain();
            }
        }
        catch (Exception e) when (e is IOException or SocketException or ObjectDisposedException or InvalidOperationException) { }
        catch (Exception e) { Console.Error.WriteLine($"session {spid}: {e}"); client.Close(); }
    }

    // ------------------------------------------------------------------ login
    /// <summary>Answers PRELOGIN: no encryption; MARS as the client asks. Returns whether MARS is on.</summary>
    bool PreLogin(TdsMessage m)
    {
        bool mars = false;
        for (int i = 0; i < m.Data.Length && m.Data[i] != 0xFF; i += 5)
        {
            int off = m.Data[i + 1] << 8 | m.Data[i + 2], len = m.Data[i + 3] << 8 | m.Data[i + 4];
            if (m.Data[i] == 4 && len > 0 && off < m.Data.Length) mars = m.Data[off] == 1;
        }
        var pw = new TdsWriter(p => ns.Write(p)) { Spid = spid };
        byte[] ver = { 11, 0, 0x0B, 0xB8, 0, 0 };
        // Option 1 is set to 2 (encryption not supported), so every connection stays unencrypted;
        // SQL Server can negotiate TLS here.
        var opts = new (byte Token, byte[] Data)[] { (0, ver), (1, new byte[] { 2 }), (2, new byte[] { 0 }), (3, BitConverter.GetBytes(spid)), (4, new byte[] { (byte)(mars ? 1 : 0) }) };
        int o = opts.Length * 5 + 1;
        foreach (var (tok, data) in opts) { pw.Byte(tok); pw.Byte((byte)(o >> 8)); pw.Byte((byte)o); pw.Byte(0); pw.Byte((byte)data.Length); o += data.Length; }
        pw.Byte(0xFF);
        foreach (var x in opts) pw.Bytes(x.Data);
        pw.Flush();
        return mars;
    }

    bool Login(TdsMessage m)
    {
        var d = m.Data;
        int requested = BitConverter.ToInt32(d, 8);
        string Field(int at) => Tds.Ucs2(d, BitConverter.ToUInt16(d, at), BitConverter.ToUInt16(d, at + 2));
        user = Field(40);
        string password = Tds.DecodePassword(d, BitConverter.ToUInt16(d, 44), BitConverter.ToUInt16(d, 46));
        string database = Field(68);
        if (Program.Log) Console.Error.WriteLine($"[{spid}] login {user} database '{database}' packet {requested}");
        // Only the one login and password given on the command line are accepted; there are no
        // other server logins or permissions.
        if (user != Program.Login || password != Program.Password)
        {
            w.Message(true, 18456, 1, 14, $"Login failed for user '{user}'.");
            w.Done(0xFD, DONE_ERROR, 0, 0); w.Flush(); return false;
        }
        string target = string.IsNullOrEmpty(database) ? "master" : database;
        string found = Program.FindDatabase(target);
        if (found == null)
        {
            w.Message(true, 4060, 1, 11, $"Cannot open database \"{target}\" requested by the login. The login failed.");
            w.Message(true, 18456, 1, 14, $"Login failed for user '{user}'.");
            w.Done(0xFD, DONE_ERROR, 0, 0); w.Flush(); return false;
        }
        Open(found);
        db = loginDb = found == "postgres" ? "master" : found;
        w.EnvChange(1, db, "master");
        w.Message(false, 5701, 2, 0, $"Changed database context to '{db}'.");
        w.EnvChangeBin(7, Tds.Collation, null);
        w.EnvChange(2, "us_english", "");
        if (requested >= 512 && requested <= 32767) { packetSize = requested; w.EnvChange(4, packetSize.ToString(), "4096"); }
        w.LenToken(0xAD, () =>
        {
            w.Byte(1); w.Bytes(new byte[] { 0x74, 0x00, 0x00, 0x04 });
            w.BVarChar("Microsoft SQL Server"); w.Bytes(new byte[] { 11, 0, 0x0B, 0xB8 });
        });
        w.Done(0xFD, 0, 0, 0);
        w.Flush();
        w.PacketSize = packetSize;
        return true;
    }

    void Open(string pgName)
    {
        Program.EnsureHelpers(pgName);
        var c = new NpgsqlConnection(Program.ConnString(pgName));
        c.Open();
        pg?.Dispose();
        pg = c; pgDb = pgName;
    }

    void ResetConnection(bool keepTran)
    {
        if (!keepTran && tx != null) { try { tx.Rollback(); } catch { } tx = null; tranCount = 0; }
        fmtOnly = noCount = false; scopeIdentity = null; bulk = null;
        string was = db;
        if (!string.Equals(db, loginDb, StringComparison.OrdinalIgnoreCase)) { Open(Program.FindDatabase(loginDb)); db = loginDb; }
        w.EnvChangeBin(18, null, null);
        if (was != db) w.EnvChange(1, db, was);
    }

    // ------------------------------------------------------------------ dispatch
    void Handle(TdsMessage m)
    {
        error = false; pending = null;
        var r = new TdsReader(m.Data);
        switch (m.Type)
        {
            case Tds.SqlBatch:
                r.SkipAllHeaders();
                inRpc = false; vars = new(StringComparer.OrdinalIgnoreCase);
                RunBatch(Encoding.Unicode.GetString(m.Data, r.Pos, m.Data.Length - r.Pos));
                Finish();
                break;
            case Tds.Rpc: r.SkipAllHeaders(); Rpc(r); break;
            case Tds.TransMgr: r.SkipAllHeaders(); TransactionRequest(r); Finish(); break;
            case Tds.BulkLoad: inRpc = false; BulkLoad(r); Finish(); break;
            default: Error(new TsqlException(102, $"Unsupported TDS message type {m.Type}.")); Finish(); break;
        }
    }

    void Finish()
    {
        if (pending is { } p) { w.Done(inRpc ? (byte)0xFF : (byte)0xFD, p.Status | (error ? DONE_ERROR : 0), p.Cmd, p.Count); pending = null; }
        else w.Done(0xFD, error ? DONE_ERROR : 0, 0, 0);
        w.Flush();
    }

    /// <summary>Writes the previous statement's DONE with the MORE bit before anything else is written.</summary>
    void FlushPending()
    {
        if (pending is { } p) { w.Done(inRpc ? (byte)0xFF : (byte)0xFD, p.Status | DONE_MORE, p.Cmd, p.Count); pending = null; }
    }

    void Done(int cmd, long? count)
    {
        FlushPending();
        pending = (count != null && !noCount ? DONE_COUNT : 0, cmd, count ?? 0);
        if (count != null) rowCount = count.Value;
        w.MaybeFlush();
    }

    void Error(Exception e)
    {
        FlushPending();
        int number = 50000; string msg = e.Message;
        switch (e)
        {
            case TsqlException t: number = t.Number; break;
            case PostgresException p:
                msg = p.MessageText + (p.Detail != null ? " " + p.Detail : "");
                // PostgreSQL error codes missing from this table are reported as 50000. Every
                // error is also sent with state 1, severity 16 and PostgreSQL's own message text,
                // not SQL Server's wording.
                number = p.SqlState switch
                {
                    "23505" => 2627, "23503" => 547, "23502" => 515, "42P01" => 208, "42703" => 207, "42601" => 102,
                    "22001" => 8152, "22003" => 8115, "22P02" => 245, "57014" => 3621, "42883" => 195, "40P01" => 1205, _ => 50000,
                };
                break;
        }
        if (Program.Log) Console.Error.WriteLine($"  error {number}: {msg}");
        w.Message(true, number, 1, 16, msg);
        error = true;
        pending = (DONE_ERROR, 0, 0);
    }

    // ------------------------------------------------------------------ batches
    void RunBatch(string sql)
    {
        if (Program.Log) Console.Error.WriteLine($"[{spid}] {(inRpc ? "rpc" : "batch")}: {sql}");
        List<Unit> units;
        try { units = Translator.Parse(sql); }
        catch (Exception e) { Error(e); return; }
        foreach (var u in units) if (!Exec(u) || ch.Attention) return;
    }

    bool Exec(Unit u)
    {
        switch (u)
        {
            case BlockUnit b: return b.Body.All(Exec);
            case IfUnit i:
                {
                    var toks = new List<Tok> { new(K.Word, "SELECT"), new(K.Word, "CASE"), new(K.Word, "WHEN") };
                    toks.AddRange(i.Cond); toks.AddRange(new Tok[] { new(K.Word, "THEN"), new(K.Num, "1"), new(K.Word, "ELSE"), new(K.Num, "0"), new(K.Word, "END") });
                    try
                    {
                        var st = Translator.Translate(toks);
                        using var cmd = Command(st);
                        bool yes = Convert.ToInt32(cmd.ExecuteScalar()) == 1;
                        var next = yes ? i.Then : i.Else;
                        return next == null || Exec(next);
                    }
                    catch (Exception e) { Error(e); return false; }
                }
            case StmtUnit s:
                {
                    Stmt st;
                    try { st = Translator.Translate(s.Toks); }
                    catch (Exception e) { Error(e); return false; }
                    if (Program.Log) Console.Error.WriteLine($"  -> [{st.Kind}] {st.Sql}");
                    bool savepoint = tx != null && st.Kind is "select" or "insert" or "update" or "delete" or "ddl" or "assign" or "declare";
                    try
                    {
                        if (savepoint) tx.Save("__stmt");
                        ExecStmt(st);
                        if (savepoint) tx.Release("__stmt");
                        return true;
                    }
                    catch (Exception e) when (e is PostgresException or TsqlException or NpgsqlException or InvalidCastException or OverflowException or FormatException or OperationCanceledException)
                    {
                        if (savepoint && e is PostgresException) try { tx.Rollback("__stmt"); } catch { }
                        Error(e); return false;
                    }
                }
        }
        return true;
    }

    NpgsqlCommand Command(Stmt st, string sql = null)
    {
        var cmd = new NpgsqlCommand(sql ?? st.Sql, pg);
        foreach (var name in st.Params)
        {
            var v = Lookup(name);
            cmd.Parameters.Add(new NpgsqlParameter { NpgsqlDbType = v.Type, Value = v.Value ?? DBNull.Value });
        }
        return cmd;
    }

    Var Lookup(string name)
    {
        switch (name.ToUpperInvariant())
        {
            case "@@IDENTITY": return new Var { Type = NpgsqlDbType.Numeric, Value = scopeIdentity };
            case "@@TRANCOUNT": return new Var { Type = NpgsqlDbType.Integer, Value = tranCount };
            case "@@ROWCOUNT": return new Var { Type = NpgsqlDbType.Integer, Value = (int)rowCount };
            case "@@SPID": return new Var { Type = NpgsqlDbType.Smallint, Value = (short)spid };
            // @@ERROR is always 0 here, whereas SQL Server returns the number of the last error.
            case "@@ERROR": return new Var { Type = NpgsqlDbType.Integer, Value = 0 };
            // @@VERSION, @@SERVERNAME and @@LANGUAGE are fixed values.
            case "@@VERSION": return new Var { Type = NpgsqlDbType.Text, Value = "Microsoft SQL Server 2012 (stand-in on PostgreSQL)" };
            case "@@SERVERNAME": return new Var { Type = NpgsqlDbType.Text, Value = "SQLSTUB" };
            case "@@LANGUAGE": return new Var { Type = NpgsqlDbType.Text, Value = "us_english" };
        }
        if (vars.TryGetValue(name, out var v)) return v;
        throw new TsqlException(137, $"Must declare the scalar variable \"{name}\".");
    }

    void ExecStmt(Stmt st)
    {
        switch (st.Kind)
        {
            case "select": Select(st); break;
            case "insert": Insert(st); break;
            case "update": case "delete":
                {
                    using var cmd = Command(st); current = cmd;
                    long n = cmd.ExecuteNonQuery(); current = null;
                    Done(st.Kind == "update" ? CMD_UPDATE : CMD_DELETE, n);
                    break;
                }
            case "ddl":
                {
                    using var cmd = Command(st); cmd.ExecuteNonQuery(); Cache.Clear();
                    Done(0, null); break;
                }
            case "assign": case "declare":
                {
                    if (st.Kind == "declare")
                        for (int i = 0; i < st.Targets.Count; i++)
                            vars[st.Targets[i]] = new Var { Type = NpgType(st.TargetTypes[i]) };
                    foreach (var t in st.Targets) Lookup(t);
                    using var cmd = Command(st);
                    using var rd = cmd.ExecuteReader();
                    object[] last = null;
                    while (rd.Read()) { last = new object[rd.FieldCount]; rd.GetValues(last); }
                    if (last != null)
                        for (int i = 0; i < st.Targets.Count; i++) vars[st.Targets[i]].Value = last[i] is DBNull ? null : last[i];
                    break;
                }
            case "fmtonly": fmtOnly = st.Arg == "ON"; break;
            case "nocount": noCount = st.Arg == "ON"; break;
            case "noop": break;
            case "use": Use(st.Arg); break;
            case "createdb":
                if (tx != null) throw new TsqlException(226, "CREATE DATABASE statement not allowed within multi-statement transaction.");
                Program.CreateDatabase(st.Arg); Done(0, null); break;
            case "begin": BeginTran(); break;
            case "commit": CommitTran(); break;
            case "rollback": RollbackTran(st.Arg); break;
            case "save":
                if (tx == null) throw new TsqlException(628, "Cannot issue SAVE TRANSACTION when there is no active transaction.");
                tx.Save(st.Arg); break;
            case "exec": Exec(st); break;
            case "insertbulk":
                bulk = (st.Table, st.Arg == "KEEP_NULLS");
                Done(0, null); break;
            default: throw new TsqlException(102, $"Unsupported statement {st.Kind}.");
        }
    }

    static NpgsqlDbType NpgType(string tsql) => tsql switch
    {
        "int" or "integer" => NpgsqlDbType.Integer,
        "bigint" => NpgsqlDbType.Bigint,
        "smallint" or "tinyint" or "bit" => NpgsqlDbType.Smallint,
        "varbinary" or "binary" or "image" => NpgsqlDbType.Bytea,
        "datetime" or "datetime2" or "smalldatetime" => NpgsqlDbType.Timestamp,
        "date" => NpgsqlDbType.Date,
        "time" => NpgsqlDbType.Time,
        "float" => NpgsqlDbType.Double,
        "real" => NpgsqlDbType.Real,
        "decimal" or "numeric" or "money" or "smallmoney" => NpgsqlDbType.Numeric,
        "uniqueidentifier" => NpgsqlDbType.Uuid,
        _ => NpgsqlDbType.Text,
    };

    // ------------------------------------------------------------------ SELECT and results
    void Select(Stmt st)
    {
        using var cmd = Command(st); current = cmd;
        var rows = new List<object[]>();
        System.Collections.ObjectModel.ReadOnlyCollection<NpgsqlDbColumn> schema;
        using (var rd = cmd.ExecuteReader(fmtOnly ? CommandBehavior.SchemaOnly : CommandBehavior.Default))
        {
            schema = rd.GetColumnSchema();
            if (!fmtOnly)
                while (rd.Read())
                {
                    if (ch.Attention) break;
                    var vals = new object[rd.FieldCount]; rd.GetValues(vals); rows.Add(vals);
                }
        }
        current = null;
        SendResult(schema, rows, st.Hints);
        Done(CMD_SELECT, rows.Count);
    }

    record ColInfo(string TypName, bool NotNull, bool Identity);

    void SendResult(IList<NpgsqlDbColumn> schema, List<object[]> rows, Dictionary<int, SqlType> hints)
    {
        var info = ColumnCatalog(schema.Where(c => c.TableOID != 0).Select(c => c.TableOID).Distinct().ToList());
        var cols = new List<(string, SqlType, int)>();
        for (int i = 0; i < schema.Count; i++)
        {
            var c = schema[i];
            info.TryGetValue((c.TableOID, c.ColumnAttributeNumber ?? 0), out var ci);
            SqlType t = hints != null && hints.TryGetValue(i, out var h) ? h : MapType(c, ci?.TypName, rows, i);
            // NOT NULL as the table declares it, unless an outer join brought NULLs into this result
            bool notNull = ci is { NotNull: true } && rows.All(r => r[i] is not DBNull && r[i] != null);
            int flags = 0x08 | (notNull ? 0 : 1) | (ci is { Identity: true } ? 0x10 : 0);
            if (notNull) t = t.NotNull();
            cols.Add((c.ColumnName, t, flags));
        }
        FlushPending();
        w.ColMetadata(cols);
        foreach (var row in rows)
        {
            w.Byte(0xD1);
            for (int i = 0; i < cols.Count; i++) cols[i].Item2.WriteValue(w, row[i]);
            w.MaybeFlush();
        }
    }

    Dictionary<(uint, short), ColInfo> ColumnCatalog(List<uint> oids)
    {
        var res = new Dictionary<(uint, short), ColInfo>();
        var missing = new List<long>();
        foreach (var oid in oids)
        {
            if (Cache.TryGetValue("cols:" + oid, out var o)) foreach (var kv in (Dictionary<(uint, short), ColInfo>)o) res[kv.Key] = kv.Value;
            else missing.Add(oid);
        }
        if (missing.Count == 0) return res;
        using var cmd = new NpgsqlCommand("SELECT a.attrelid::int8, a.attnum, t.typname::text, a.attnotnull, a.attidentity <> '' FROM pg_attribute a JOIN pg_type t ON t.oid = a.atttypid WHERE a.attrelid = ANY($1::int8[]::oid[]) AND a.attnum > 0", pg);
        cmd.Parameters.Add(new NpgsqlParameter { Value = missing.ToArray() });
        var fresh = missing.ToDictionary(m => (uint)m, _ => new Dictionary<(uint, short), ColInfo>());
        using (var rd = cmd.ExecuteReader())
            while (rd.Read())
            {
                var key = ((uint)rd.GetInt64(0), rd.GetInt16(1));
                var ci = new ColInfo(rd.GetString(2), rd.GetBoolean(3), rd.GetBoolean(4));
                fresh[key.Item1][key] = ci; res[key] = ci;
            }
        foreach (var kv in fresh) Cache["cols:" + kv.Key] = kv.Value;
        return res;
    }

    static SqlType MapType(NpgsqlDbColumn c, string catalogType, List<object[]> rows, int i)
    {
        if (catalogType == "mssql_bit") return SqlType.Bit;
        if (catalogType == "mssql_tinyint") return SqlType.TinyInt;
        int size = c.ColumnSize ?? -1;
        switch (c.TypeOID)
        {
            case 16: return SqlType.Bit;
            case 21: return SqlType.SmallInt;
            case 23: case 26: return SqlType.Int;
            case 20: return SqlType.BigInt;
            case 700: return SqlType.Real;
            case 701: return SqlType.Float;
            case 1700:
                {
                    if (c.NumericPrecision is int p && p > 0) return SqlType.Decimal(Math.Min(p, 38), c.NumericScale ?? 0);
                    int scale = 0;
                    foreach (var r in rows) if (r[i] is decimal d) scale = Math.Max(scale, (decimal.GetBits(d)[3] >> 16) & 0xFF);
                    return SqlType.Decimal(38, Math.Min(scale, 38));
                }
            case 17: return SqlType.VarBinary(-1);
            case 1114: case 1184: return SqlType.DateTime;
            case 1082: return SqlType.Date;
            case 1083: return SqlType.Time;
            case 2950: return SqlType.Guid;
            case 1043: case 1042: return SqlType.NVarChar(size);
            case 19: return SqlType.NVarChar(128);
            default: return SqlType.NVarChar(-1);
        }
    }

    // ------------------------------------------------------------------ INSERT
    string IdentityColumn(string table)
    {
        if (Cache.TryGetValue("id:" + table, out var o)) return (string)o;
        using var cmd = new NpgsqlCommand("SELECT attname::text FROM pg_attribute WHERE attrelid = to_regclass($1) AND attidentity <> '' AND NOT attisdropped", pg);
        cmd.Parameters.Add(new NpgsqlParameter { Value = table });
        var col = cmd.ExecuteScalar() as string;
        Cache["id:" + table] = col;
        return col;
    }

    void Insert(Stmt st)
    {
        string id = IdentityColumn(st.Table);
        long n = 0;
        if (id != null && st.Columns == null && !st.Arg.StartsWith("DEFAULT"))
        {
            // T-SQL fills the non-identity columns when no column list is given
            using var cc = new NpgsqlCommand("SELECT string_agg(quote_ident(attname), ', ' ORDER BY attnum) FROM pg_attribute WHERE attrelid = to_regclass($1) AND attnum > 0 AND NOT attisdropped AND attidentity = ''", pg);
            cc.Parameters.Add(new NpgsqlParameter { Value = st.Table });
            st.Sql = $"INSERT INTO {st.Table} ({cc.ExecuteScalar()}) {st.Arg}";
        }
        if (id == null)
        {
            using var cmd = Command(st); current = cmd; n = cmd.ExecuteNonQuery();
        }
        else
        {
            using var cmd = Command(st, st.Sql + " RETURNING " + Translator.Q(id)); current = cmd;
            object last = null;
            using (var rd = cmd.ExecuteReader()) while (rd.Read()) { n++; last = rd.GetValue(0); }
            if (last != null) scopeIdentity = Convert.ToDecimal(last);
            if (st.Columns != null && st.Columns.Any(c => c.Equals(id, StringComparison.OrdinalIgnoreCase))) Reseed(st.Table, id);
        }
        current = null;
        Done(CMD_INSERT, n);
    }

    void Reseed(string table, string col)
    {
        using var cmd = new NpgsqlCommand("SELECT mssql_reseed($1, $2)", pg);
        cmd.Parameters.Add(new NpgsqlParameter { Value = table });
        cmd.Parameters.Add(new NpgsqlParameter { Value = col });
        cmd.ExecuteNonQuery();
    }

    // ------------------------------------------------------------------ EXEC, USE
    void Exec(Stmt st)
    {
        switch (st.Arg)
        {
            case "sp_tablecollations_100": case "sp_tablecollations_90": case "sp_tablecollations":
                {
                    var e = new Emitter(Translator.Tokenize((st.Args.FirstOrDefault() ?? "").TrimStart('.')));
                    string table = e.Emit(0, e.T.Count);
                    using var cmd = new NpgsqlCommand(
                        "SELECT a.attnum::int AS colid, a.attname::text AS name, " +
                        $"CASE WHEN t.typcategory = 'S' THEN '\\x0904d00034'::bytea END AS tds_collation_{(st.Arg.EndsWith("_90") ? "90" : st.Arg.EndsWith("_100") ? "100" : "28")}, " +
                        "CASE WHEN t.typcategory = 'S' THEN 'SQL_Latin1_General_CP1_CI_AS' END AS collation_name " +
                        "FROM pg_attribute a JOIN pg_type t ON t.oid = a.atttypid WHERE a.attrelid = to_regclass($1) AND a.attnum > 0 AND NOT a.attisdropped ORDER BY a.attnum", pg);
                    cmd.Parameters.Add(new NpgsqlParameter { Value = table });
                    var rows = new List<object[]>();
                    System.Collections.ObjectModel.ReadOnlyCollection<NpgsqlDbColumn> schema;
                    using (var rd = cmd.ExecuteReader())
                    {
                        schema = rd.GetColumnSchema();
                        while (rd.Read()) { var v = new object[rd.FieldCount]; rd.GetValues(v); rows.Add(v); }
                    }
                    var hints = new Dictionary<int, SqlType> { [1] = SqlType.NVarChar(128), [2] = SqlType.VarBinary(5), [3] = SqlType.NVarChar(128) };
                    SendResult(schema, rows, hints);
                    Done(CMD_SELECT, rows.Count);
                    break;
                }
            // The extended-property procedures do nothing and store nothing, whereas SQL Server
            // keeps the properties so they can be read back.
            case "sp_addextendedproperty": case "sp_updateextendedproperty": case "sp_dropextendedproperty": break;   // descriptions only
            // Every other stored procedure, including the system ones, fails with 2812.
            default: throw new TsqlException(2812, $"Could not find stored procedure '{st.Arg}'.");
        }
    }

    void Use(string name)
    {
        string found = Program.FindDatabase(name);
        if (found == null) throw new TsqlException(911, $"Database '{name}' does not exist. Make sure that the name is entered correctly.");
        // USE is refused inside a transaction, which SQL Server allows.
        if (tx != null) throw new TsqlException(3906, "Cannot change database inside a transaction on this server.");
        string was = db;
        Open(found);
        db = found == "postgres" ? "master" : found;
        FlushPending();
        w.EnvChange(1, db, was);
        w.Message(false, 5701, 1, 0, $"Changed database context to '{db}'.");
    }

    // ------------------------------------------------------------------ transactions
    byte[] Descriptor => BitConverter.GetBytes(txId);

    void BeginTran(IsolationLevel level = IsolationLevel.ReadCommitted)
    {
        if (tranCount++ > 0) return;
        tx = pg.BeginTransaction(level); txId++;
        FlushPending();
        w.EnvChangeBin(8, Descriptor, null);
    }

    void CommitTran()
    {
        if (tranCount == 0) throw new TsqlException(3902, "The COMMIT TRANSACTION request has no corresponding BEGIN TRANSACTION.");
        if (--tranCount > 0) return;
        var t = tx; tx = null;
        try { t.Commit(); }
        finally { FlushPending(); w.EnvChangeBin(9, null, Descriptor); }
    }

    void RollbackTran(string savepoint)
    {
        if (tranCount == 0) throw new TsqlException(3903, "The ROLLBACK TRANSACTION request has no corresponding BEGIN TRANSACTION.");
        if (!string.IsNullOrEmpty(savepoint)) { tx.Rollback(savepoint); return; }
        var t = tx; tx = null; tranCount = 0;
        try { t.Rollback(); } catch (Exception e) when (e is NpgsqlException or InvalidOperationException) { }
        FlushPending();
        w.EnvChangeBin(10, null, Descriptor);
    }

    void TransactionRequest(TdsReader r)
    {
        inRpc = false;
        int type = r.UShort();
        try
        {
            switch (type)
            {
                case 5: // TM_BEGIN_XACT
                    {
                        int iso = r.Byte();
                        var level = iso switch { 1 => IsolationLevel.ReadUncommitted, 3 => IsolationLevel.RepeatableRead, 4 => IsolationLevel.Serializable, 5 => IsolationLevel.Snapshot, _ => IsolationLevel.ReadCommitted };
                        BeginTran(level); break;
                    }
                case 7: // TM_COMMIT_XACT
                    {
                        r.BVarChar(); int flags = r.Eof ? 0 : r.Byte();
                        tranCount = Math.Min(tranCount, 1); CommitTran();
                        if ((flags & 1) != 0) BeginTran();
                        break;
                    }
                case 8: // TM_ROLLBACK_XACT
                    {
                        string name = r.BVarChar(); int flags = r.Eof ? 0 : r.Byte();
                        RollbackTran(name);
                        if ((flags & 1) != 0) BeginTran();
                        break;
                    }
                // TM_SAVE_XACT with no open transaction is silently ignored, while the SAVE
                // TRANSACTION statement raises 628 as SQL Server does.
                case 9: tx?.Save(r.BVarChar()); break;  // TM_SAVE_XACT
                default: throw new TsqlException(50000, $"Transaction manager request {type} is not supported.");
            }
        }
        catch (Exception e) { Error(e); }
    }

    // ------------------------------------------------------------------ RPC
    void Rpc(TdsReader r)
    {
        inRpc = true;
        while (!r.Eof)
        {
            int nameLen = r.UShort(); string proc; int procId = 0;
            // Of the procedure IDs MS-TDS defines, only 10 (sp_executesql) is served; sp_prepare,
            // sp_execute and the cursor procedures fail with 2812.
            if (nameLen == 0xFFFF) { procId = r.UShort(); proc = procId == 10 ? "sp_executesql" : "#" + procId; }
            else { proc = Encoding.Unicode.GetString(r.Bytes(nameLen * 2)); }
            r.UShort();
            var ps = new List<(string Name, Var V)>();
            while (!r.Eof && r.Peek() != 0x80 && r.Peek() != 0xFF && r.Peek() != 0xFE)
            {
                string name = r.BVarChar(); byte status = r.Byte();
                var t = SqlType.ReadTypeInfo(r);
                var v = t.ReadValue(r);
                ps.Add((name, new Var { Type = t.PgType, Value = v, Tds = t, Output = (status & 1) != 0 }));
            }
            if (!r.Eof) r.Byte();
            error = false; pending = null;
            vars = new(StringComparer.OrdinalIgnoreCase);
            string p = proc.ToLowerInvariant(); int dot = p.LastIndexOf('.'); if (dot >= 0) p = p[(dot + 1)..];
            if (p == "sp_executesql" && ps.Count > 0)
            {
                // The parameter declaration string is never parsed. Each variable keeps the type
                // the client sent, whereas SQL Server converts values to the declared types.
                for (int i = 2; i < ps.Count; i++) vars[ps[i].Name] = ps[i].V;
                RunBatch(ps[0].V.Value as string ?? "");
            }
            else if (p == "sp_reset_connection") { }
            else Error(new TsqlException(2812, $"Could not find stored procedure '{proc}'."));
            FlushPending();
            if (!error)
            {
                w.Byte(0x79); w.Int(0);
                for (int i = 2; i < ps.Count; i++)
                {
                    if (!ps[i].V.Output) continue;
                    var v = vars[ps[i].Name];
                    var t = ps[i].V.Tds; if (t.Tds is 0x29 or 0x2A) t.Scale = 7;
                    w.Byte(0xAC); w.UShort(i); w.BVarChar(ps[i].Name); w.Byte(1); w.Int(0); w.UShort(0x09);
                    t.WriteTypeInfo(w); t.WriteValue(w, v.Value);
                }
            }
            w.Done(0xFE, (error ? DONE_ERROR : 0) | (r.Eof ? 0 : DONE_MORE), 0, 0);
        }
        w.Flush();
    }

    // ------------------------------------------------------------------ BULK LOAD
    void BulkLoad(TdsReader r)
    {
        if (bulk == null) { Error(new TsqlException(4804, "BULK LOAD without a preceding INSERT BULK.")); return; }
        var (table, keepNulls) = bulk.Value; bulk = null;
        var cols = new List<(string Name, SqlType Type)>();
        long n = 0; bool ownTx = false;
        try
        {
            if (r.Byte() != 0x81) throw new TsqlException(4804, "BULK LOAD data must start with COLMETADATA.");
            int count = r.UShort();
            for (int i = 0; i < count; i++)
            {
                r.Int(); r.UShort();
                var t = SqlType.ReadTypeInfo(r);
                if (t.Tds is 0x22 or 0x23 or 0x63) { int parts = r.Byte(); for (int k = 0; k < parts; k++) r.UsVarChar(); }
                cols.Add((r.BVarChar(), t));
            }
            if (tx == null) { tx = pg.BeginTransaction(); ownTx = true; }
            string colList = string.Join(", ", cols.Select(c => Translator.Q(c.Name)));
            while (!r.Eof)
            {
                byte tok = r.Byte();
                if (tok != 0xD1) break;
                var vals = cols.Select(c => c.Type.ReadValue(r, textptr: true)).ToArray();
                using var cmd = new NpgsqlCommand("", pg);
                var values = new List<string>();
                for (int i = 0; i < cols.Count; i++)
                {
                    if (vals[i] == null && !keepNulls) { values.Add("DEFAULT"); continue; }   // without KEEP_NULLS a NULL takes the column default
                    cmd.Parameters.Add(new NpgsqlParameter { NpgsqlDbType = cols[i].Type.PgType, Value = vals[i] ?? DBNull.Value });
                    values.Add("$" + cmd.Parameters.Count);
                }
                cmd.CommandText = $"INSERT INTO {table} ({colList}) VALUES ({string.Join(", ", values)})";
                cmd.ExecuteNonQuery(); n++;
            }
            string id = IdentityColumn(table);
            if (id != null && cols.Any(c => c.Name.Equals(id, StringComparison.OrdinalIgnoreCase))) Reseed(table, id);
            if (ownTx) { tx.Commit(); tx = null; }
            Done(0, n);
        }
        catch (Exception e)
        {
            if (ownTx) { try { tx.Rollback(); } catch { } tx = null; }
            Error(e);
        }
    }
}
