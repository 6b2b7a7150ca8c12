// Stand-in for Microsoft SQL Server, used where SQL Server can't be had.
// TDS 7.4 wire format (packets, tokens, TYPE_INFO and values), written from the MS-TDS
// specification, not from anyone's implementation.
using System.Buffers.Binary;
using System.Net.Sockets;
using System.Numerics;
using System.Text;
using NpgsqlTypes;

namespace SqlServerStub;

/// <summary>A TDS message: packet type, status of its first packet, payload.</summary>
record TdsMessage(byte Type, byte Status, byte[] Data);

static class Tds
{
    public const byte SqlBatch = 1, Rpc = 3, Reply = 4, Attention = 6, BulkLoad = 7, TransMgr = 14, Login7 = 16, PreLogin = 18;
    // SQL_Latin1_General_CP1_CI_AS
    public static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };

    public static TdsMessage ReadMessage(Stream s)
    {
        var hdr = new byte[8];
        var body = new MemoryStream();
        byte type = 0, status0 = 0; bool first = true;
        while (true)
        {
            if (!ReadFull(s, hdr, 8)) return null;
            int len = BinaryPrimitives.ReadUInt16BigEndian(hdr.AsSpan(2));
            var buf = new byte[Math.Max(0, len - 8)];
            if (!ReadFull(s, buf, buf.Length)) return null;
            if (first) { type = hdr[0]; status0 = hdr[1]; first = false; }
            body.Write(buf);
            if ((hdr[1] & 1) != 0) return new TdsMessage(type, status0, body.ToArray());
        }
    }

    static bool ReadFull(Stream s, byte[] b, int n)
    {
        int o = 0;
        while (o < n) { int r = s.Read(b, o, n - o); if (r <= 0) return false; o += r; }
        return true;
    }

    public static string Ucs2(byte[] d, int off, int chars) => Encoding.Unicode.GetString(d, off, chars * 2);

    public static string DecodePassword(byte[] d, int off, int chars)
    {
        var b = new byte[chars * 2];
        for (int i = 0; i < b.Length; i++)
        {
            int x = d[off + i] ^ 0xA5;
            b[i] = (byte)(((x & 0x0F) << 4) | (x >> 4));
        }
        return Encoding.Unicode.GetString(b);
    }
}

/// <summary>A SQL Server column/parameter type as TDS describes it.</summary>
class SqlType
{
    public byte Tds;          // TDS type byte
    public int Len;           // max length (0xFFFF = PLP for the USHORT-length types)
    public byte Prec, Scale;
    public string Name;       // T-SQL name, e.g. "int", "nvarchar"

    public bool Plp => Len == 0xFFFF && (Tds == 0xE7 || Tds == 0xA5 || Tds == 0xA7 || Tds == 0xF1 || Tds == 0xAD || Tds == 0xEF || Tds == 0xAF);

    public static SqlType Bit => new() { Tds = 0x68, Len = 1, Name = "bit" };
    public static SqlType TinyInt => new() { Tds = 0x26, Len = 1, Name = "tinyint" };
    public static SqlType SmallInt => new() { Tds = 0x26, Len = 2, Name = "smallint" };
    public static SqlType Int => new() { Tds = 0x26, Len = 4, Name = "int" };
    public static SqlType BigInt => new() { Tds = 0x26, Len = 8, Name = "bigint" };
    public static SqlType Float => new() { Tds = 0x6D, Len = 8, Name = "float" };
    public static SqlType Real => new() { Tds = 0x6D, Len = 4, Name = "real" };
    public static SqlType DateTime => new() { Tds = 0x6F, Len = 8, Name = "datetime" };
    public static SqlType Date => new() { Tds = 0x28, Len = 3, Name = "date" };
    public static SqlType Time => new() { Tds = 0x29, Scale = 7, Name = "time" };
    public static SqlType DateTime2 => new() { Tds = 0x2A, Scale = 7, Name = "datetime2" };
    public static SqlType Guid => new() { Tds = 0x24, Len = 16, Name = "uniqueidentifier" };
    public static SqlType Decimal(int p, int s) => new() { Tds = 0x6A, Len = 17, Prec = (byte)p, Scale = (byte)s, Name = "decimal" };
    public static SqlType NVarChar(int chars) => new() { Tds = 0xE7, Len = chars <= 0 || chars > 4000 ? 0xFFFF : chars * 2, Name = "nvarchar" };
    public static SqlType VarBinary(int n) => new() { Tds = 0xA5, Len = n <= 0 || n > 8000 ? 0xFFFF : n, Name = "varbinary" };

    /// <summary>The PostgreSQL type a value of this type is bound as.</summary>
    public NpgsqlDbType PgType => Tds switch
    {
        0x30 or 0x32 or 0x34 or 0x68 => NpgsqlDbType.Smallint,
        0x38 => NpgsqlDbType.Integer,
        0x7F => NpgsqlDbType.Bigint,
        0x26 => Len switch { 1 or 2 => NpgsqlDbType.Smallint, 4 => NpgsqlDbType.Integer, _ => NpgsqlDbType.Bigint },
        0x3B => NpgsqlDbType.Real,
        0x3E => NpgsqlDbType.Double,
        0x6D => Len == 4 ? NpgsqlDbType.Real : NpgsqlDbType.Double,
        0x6A or 0x6C or 0x3C or 0x7A or 0x6E => NpgsqlDbType.Numeric,
        0x3A or 0x3D or 0x6F or 0x2A or 0x2B => NpgsqlDbType.Timestamp,
        0x28 => NpgsqlDbType.Date,
        0x29 => NpgsqlDbType.Time,
        0x24 => NpgsqlDbType.Uuid,
        0xA5 or 0xAD or 0x22 or 0x25 or 0x2D => NpgsqlDbType.Bytea,
        _ => NpgsqlDbType.Text,
    };

    // ---- reading (RPC parameters, BULK LOAD) ----

    public static SqlType ReadTypeInfo(TdsReader r)
    {
        var t = new SqlType { Tds = r.Byte() };
        switch (t.Tds)
        {
            case 0x1F: t.Len = 0; break;
            case 0x30: t.Len = 1; t.Name = "tinyint"; break;
            case 0x32: t.Len = 1; t.Name = "bit"; break;
            case 0x34: t.Len = 2; t.Name = "smallint"; break;
            case 0x38: t.Len = 4; t.Name = "int"; break;
            case 0x7F: t.Len = 8; t.Name = "bigint"; break;
            case 0x3A: case 0x3B: case 0x7A: t.Len = 4; break;
            case 0x3C: case 0x3D: case 0x3E: t.Len = 8; break;
            case 0x24: case 0x26: case 0x68: case 0x6D: case 0x6E: case 0x6F:
            case 0x25: case 0x27: case 0x2D: case 0x2F:
                t.Len = r.Byte(); break;
            case 0x6A: case 0x6C: t.Len = r.Byte(); t.Prec = r.Byte(); t.Scale = r.Byte(); break;
            case 0x28: t.Len = 3; break;
            case 0x29: case 0x2A: case 0x2B: t.Scale = r.Byte(); break;
            case 0xA5: case 0xAD: t.Len = r.UShort(); break;
            // The five collation bytes a character type carries are skipped, so the client's
            // collation is never applied, and varchar/char/text bytes are always decoded as
            // Latin-1 by Decode. SQL Server instead takes the code page and comparison rules from
            // the collation it is sent.
            case 0xA7: case 0xAF: case 0xE7: case 0xEF: t.Len = r.UShort(); r.Skip(5); break;
            // For xml, the schema collection's database, owning schema and name are read past and
            // dropped. Typed and untyped xml are therefore treated alike, whereas SQL Server
            // validates a typed xml value against the named schema collection.
            case 0xF1: t.Len = 0xFFFF; if (r.Byte() != 0) { r.BVarChar(); r.BVarChar(); r.UsVarChar(); } break;
            case 0x22: t.Len = r.Int(); break;
            case 0x23: case 0x63: t.Len = r.Int(); r.Skip(5); break;
            default: throw new NotSupportedException($"TDS type 0x{t.Tds:X2} is not supported");
        }
        if (t.Tds == 0x26) t.Name = t.Len switch { 1 => "tinyint", 2 => "smallint", 4 => "int", _ => "bigint" };
        return t;
    }

    /// <summary>Reads one value of this type; textptr says whether text/ntext/image carry a text pointer (row data).</summary>
    public object ReadValue(TdsReader r, bool textptr = false)
    {
        switch (Tds)
        {
            case 0x1F: return null;
            case 0x30: return (short)r.Byte();
            case 0x32: return (short)(r.Byte() != 0 ? 1 : 0);
            case 0x34: return r.Short();
            case 0x38: return r.Int();
            case 0x7F: return r.Long();
            case 0x3B: return r.Float();
            case 0x3E: return r.Double();
            case 0x3C: return ReadMoney(r, 8);
            case 0x7A: return ReadMoney(r, 4);
            case 0x3D: return ReadDateTime(r, 8);
            case 0x3A: return ReadDateTime(r, 4);
        }
        if (Plp) return ReadPlp(r);
        if (Tds is 0x22 or 0x23 or 0x63)
        {
            if (textptr) { int pl = r.Byte(); if (pl == 0) return null; r.Skip(pl + 8); }
            int n = r.Int();
            if (n < 0) return null;
            return Decode(r.Bytes(n));
        }
        int len = Tds is 0xA5 or 0xAD or 0xA7 or 0xAF or 0xE7 or 0xEF ? r.UShort() : r.Byte();
        if (len == 0xFFFF && Len != 0xFFFF) return null;
        if (len == 0 && Tds is not (0xA5 or 0xAD or 0xA7 or 0xAF or 0xE7 or 0xEF)) return null;
        var b = r.Bytes(len);
        switch (Tds)
        {
            case 0x26:
                return len switch { 1 => (short)b[0], 2 => BitConverter.ToInt16(b), 4 => BitConverter.ToInt32(b), _ => (object)BitConverter.ToInt64(b) };
            case 0x68: return (short)(b[0] != 0 ? 1 : 0);
            case 0x6D: return len == 4 ? BitConverter.ToSingle(b) : BitConverter.ToDouble(b);
            case 0x6E: return ReadMoney(new TdsReader(b), len);
            case 0x6F: return ReadDateTime(new TdsReader(b), len);
            case 0x24: return new System.Guid(b);
            case 0x6A: case 0x6C:
                {
                    var mag = new BigInteger(b.AsSpan(1), isUnsigned: true);
                    var d = (decimal)mag / (decimal)Math.Pow(10, Scale);
                    return b[0] == 1 ? d : -d;
                }
            case 0x28: return new System.DateTime(1, 1, 1).AddDays(b[0] | b[1] << 8 | b[2] << 16);
            case 0x29: return new TimeSpan(ReadScaled(b, 0, len, Scale));
            case 0x2A: case 0x2B:
                {
                    int tl = len - (Tds == 0x2B ? 5 : 3);
                    long ticks = ReadScaled(b, 0, tl, Scale);
                    int days = b[tl] | b[tl + 1] << 8 | b[tl + 2] << 16;
                    var v = new System.DateTime(1, 1, 1).AddDays(days).AddTicks(ticks);
                    if (Tds == 0x2B) v = v.AddMinutes(BitConverter.ToInt16(b, tl + 3));
                    return v;
                }
        }
        return Decode(b);
    }

    static long ReadScaled(byte[] b, int off, int n, int scale)
    {
        long v = 0;
        for (int i = n - 1; i >= 0; i--) v = (v << 8) | b[off + i];
        for (int i = scale; i < 7; i++) v *= 10;
        return v;
    }

    object Decode(byte[] b) => Tds switch
    {
        0xE7 or 0xEF or 0x63 or 0xF1 => Encoding.Unicode.GetString(b),
        0xA7 or 0xAF or 0x23 or 0x27 or 0x2F => Encoding.Latin1.GetString(b),
        _ => b,
    };

    object ReadPlp(TdsReader r)
    {
        ulong total = r.ULong();
        if (total == ulong.MaxValue) return null;
        var ms = new MemoryStream();
        while (true) { int n = r.Int(); if (n == 0) break; ms.Write(r.Bytes(n)); }
        return Decode(ms.ToArray());
    }

    static decimal ReadMoney(TdsReader r, int len)
    {
        long v = len == 4 ? r.Int() : ((long)r.Int() << 32) | (uint)r.Int();
        return v / 10000m;
    }

    static System.DateTime ReadDateTime(TdsReader r, int len)
    {
        var epoch = new System.DateTime(1900, 1, 1);
        if (len == 4) { int days = r.UShort(); int mins = r.UShort(); return epoch.AddDays(days).AddMinutes(mins); }
        int d = r.Int(); uint t = (uint)r.Int();
        // 1/300 s ticks, rounded to whole microseconds as PostgreSQL stores them
        return epoch.AddDays(d).AddTicks((long)Math.Round(t * 10000000.0 / 300 / 10) * 10);
    }

    // ---- writing (COLMETADATA, ROW) ----

    /// <summary>The fixed-length form SQL Server uses for a NOT NULL column (clients expect it).</summary>
    public SqlType NotNull()
    {
        byte f = (Tds, Len) switch { (0x26, 1) => 0x30, (0x26, 2) => 0x34, (0x26, 4) => 0x38, (0x26, 8) => 0x7F, (0x68, _) => 0x32, (0x6D, 4) => 0x3B, (0x6D, 8) => 0x3E, (0x6F, 8) => 0x3D, _ => 0 };
        return f == 0 ? this : new SqlType { Tds = f, Len = Len, Name = Name };
    }

    public void WriteTypeInfo(TdsWriter w)
    {
        w.Byte(Tds);
        switch (Tds)
        {
            case 0x26: case 0x68: case 0x6D: case 0x6F: case 0x24: w.Byte((byte)Len); break;
            case 0x6A: w.Byte((byte)Len); w.Byte(Prec); w.Byte(Scale); break;
            case 0x29: case 0x2A: w.Byte(Scale); break;
            case 0x28: break;
            case 0xA5: case 0xAD: w.UShort(Len); break;
            // Every character column is described with the one fixed collation in Tds.Collation,
            // whatever the data. SQL Server reports each column's own collation here.
            case 0xE7: case 0xEF: case 0xA7: case 0xAF: w.UShort(Len); w.Bytes(SqlServerStub.Tds.Collation); break;
        }
    }

    public void WriteValue(TdsWriter w, object v)
    {
        if (v is DBNull) v = null;
        switch (Tds)
        {
            case 0x30: w.Byte((byte)Convert.ToInt64(v)); return;
            case 0x32: w.Byte((byte)(v is bool bf ? (bf ? 1 : 0) : Convert.ToInt64(v) != 0 ? 1 : 0)); return;
            case 0x34: w.Short((short)Convert.ToInt64(v)); return;
            case 0x38: w.Int((int)Convert.ToInt64(v)); return;
            case 0x7F: w.Long(Convert.ToInt64(v)); return;
            case 0x3B: w.Float(Convert.ToSingle(v)); return;
            case 0x3E: w.Double(Convert.ToDouble(v)); return;
            case 0x3D: { var (d, t) = DateTimeParts(v); w.Int(d); w.Int(t); return; }
            case 0x26:
                if (v == null) { w.Byte(0); return; }
                long l = Convert.ToInt64(v is bool bb ? (bb ? 1 : 0) : v);
                w.Byte((byte)Len);
                if (Len == 1) w.Byte((byte)l); else if (Len == 2) w.Short((short)l); else if (Len == 4) w.Int((int)l); else w.Long(l);
                return;
            case 0x68:
                if (v == null) { w.Byte(0); return; }
                w.Byte(1); w.Byte((byte)(v is bool b2 ? (b2 ? 1 : 0) : Convert.ToInt64(v) != 0 ? 1 : 0)); return;
            case 0x6D:
                if (v == null) { w.Byte(0); return; }
                w.Byte((byte)Len); if (Len == 4) w.Float(Convert.ToSingle(v)); else w.Double(Convert.ToDouble(v)); return;
            case 0x6F:
                {
                    if (v == null) { w.Byte(0); return; }
                    var (days, ticks) = DateTimeParts(v);
                    w.Byte(8); w.Int(days); w.Int(ticks); return;
                }
            case 0x28:
                if (v == null) { w.Byte(0); return; }
                { int days = (int)(ToDateTime(v).Date - System.DateTime.MinValue).TotalDays; w.Byte(3); w.Byte((byte)days); w.Byte((byte)(days >> 8)); w.Byte((byte)(days >> 16)); }
                return;
            case 0x29:
                if (v == null) { w.Byte(0); return; }
                { long t = v is TimeSpan ts ? ts.Ticks : ((TimeOnly)v).Ticks; w.Byte(5); for (int i = 0; i < 5; i++) w.Byte((byte)(t >> (8 * i))); }
                return;
            case 0x2A:
                if (v == null) { w.Byte(0); return; }
                {
                    var dt = ToDateTime(v); long t = dt.TimeOfDay.Ticks; int days = (int)(dt.Date - System.DateTime.MinValue).TotalDays;
                    w.Byte(8); for (int i = 0; i < 5; i++) w.Byte((byte)(t >> (8 * i)));
                    w.Byte((byte)days); w.Byte((byte)(days >> 8)); w.Byte((byte)(days >> 16));
                }
                return;
            case 0x24:
                if (v == null) { w.Byte(0); return; }
                w.Byte(16); w.Bytes(((System.Guid)v).ToByteArray()); return;
            case 0x6A:
                {
                    if (v == null) { w.Byte(0); return; }
                    decimal d = Math.Round(Convert.ToDecimal(v), Scale);
                    var mag = BigInteger.Abs(new BigInteger(d * (decimal)Math.Pow(10, Scale)));
                    var mb = new byte[16]; mag.TryWriteBytes(mb, out _, isUnsigned: true);
                    w.Byte(17); w.Byte((byte)(d < 0 ? 0 : 1)); w.Bytes(mb); return;
                }
        }
        byte[] data = v switch
        {
            null => null,
            byte[] bytes => bytes,
            string s => Tds is 0xA7 or 0xAF ? Encoding.Latin1.GetBytes(s) : Encoding.Unicode.GetBytes(s),
            System.DateTime dt => Encoding.Unicode.GetBytes(dt.ToString("yyyy-MM-dd HH:mm:ss.fff")),
            _ => Encoding.Unicode.GetBytes(Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture)),
        };
        if (Plp)
        {
            if (data == null) { w.Long(-1); return; }
            w.Long(data.Length);
            if (data.Length > 0) { w.Int(data.Length); w.Bytes(data); }
            w.Int(0);
            return;
        }
        if (data == null) { w.UShort(0xFFFF); return; }
        w.UShort(data.Length); w.Bytes(data);
    }

    static (int, int) DateTimeParts(object v)
    {
        var dt = ToDateTime(v);
        long ticks = (long)Math.Round(dt.TimeOfDay.Ticks * 300.0 / 10000000.0);
        int days = (int)(dt.Date - new System.DateTime(1900, 1, 1)).TotalDays;
        if (ticks >= 300L * 86400) { ticks = 0; days++; }
        return (days, (int)(uint)ticks);
    }

    static System.DateTime ToDateTime(object v) => v switch
    {
        System.DateTime d => d,
        DateTimeOffset o => o.LocalDateTime,
        DateOnly d => d.ToDateTime(TimeOnly.MinValue),
        _ => Convert.ToDateTime(v),
    };
}

class TdsReader
{
    readonly byte[] d; public int Pos;
    public TdsReader(byte[] data, int pos = 0) { d = data; Pos = pos; }
    public bool Eof => Pos >= d.Length;
    public byte Byte() => d[Pos++];
    public byte Peek() => d[Pos];
    public ushort UShort() { var v = BitConverter.ToUInt16(d, Pos); Pos += 2; return v; }
    public short Short() { var v = BitConverter.ToInt16(d, Pos); Pos += 2; return v; }
    public int Int() { var v = BitConverter.ToInt32(d, Pos); Pos += 4; return v; }
    public long Long() { var v = BitConverter.ToInt64(d, Pos); Pos += 8; return v; }
    public ulong ULong() { var v = BitConverter.ToUInt64(d, Pos); Pos += 8; return v; }
    public float Float() { var v = BitConverter.ToSingle(d, Pos); Pos += 4; return v; }
    public double Double() { var v = BitConverter.ToDouble(d, Pos); Pos += 8; return v; }
    public byte[] Bytes(int n) { var b = d.AsSpan(Pos, n).ToArray(); Pos += n; return b; }
    public void Skip(int n) => Pos += n;
    public string BVarChar() { int n = Byte(); var s = Encoding.Unicode.GetString(d, Pos, n * 2); Pos += n * 2; return s; }
    public string UsVarChar() { int n = UShort(); var s = Encoding.Unicode.GetString(d, Pos, n * 2); Pos += n * 2; return s; }
    public void SkipAllHeaders() { if (d.Length >= 4) { int total = BitConverter.ToInt32(d, 0); if (total >= 4 && total <= d.Length) Pos = total; } }
}

/// <summary>Builds token streams and sends them as packets of the negotiated size.</summary>
class TdsWriter
{
    readonly Action<byte[]> sink; readonly MemoryStream buf = new(); byte packetId = 1;
    public int PacketSize = 4096; public int Spid = 51;
    public TdsWriter(Action<byte[]> packetSink) { sink = packetSink; }

    public void Byte(byte b) => buf.WriteByte(b);
    public void Bytes(byte[] b) => buf.Write(b);
    public void UShort(int v) { Span<byte> t = stackalloc byte[2]; BinaryPrimitives.WriteUInt16LittleEndian(t, (ushort)v); buf.Write(t); }
    public void Short(short v) => UShort((ushort)v);
    public void Int(int v) { Span<byte> t = stackalloc byte[4]; BinaryPrimitives.WriteInt32LittleEndian(t, v); buf.Write(t); }
    public void Long(long v) { Span<byte> t = stackalloc byte[8]; BinaryPrimitives.WriteInt64LittleEndian(t, v); buf.Write(t); }
    public void Float(float v) => Int(BitConverter.SingleToInt32Bits(v));
    public void Double(double v) => Long(BitConverter.DoubleToInt64Bits(v));
    public void BVarChar(string v) { v ??= ""; Byte((byte)v.Length); Bytes(Encoding.Unicode.GetBytes(v)); }
    public void UsVarChar(string v) { v ??= ""; UShort(v.Length); Bytes(Encoding.Unicode.GetBytes(v)); }

    /// <summary>Writes a token whose body is prefixed by a USHORT length.</summary>
    public void LenToken(byte token, Action body)
    {
        Byte(token); long at = buf.Position; UShort(0); body();
        long end = buf.Position; buf.Position = at; UShort((int)(end - at - 2)); buf.Position = end;
    }

    public void EnvChange(byte type, string newV, string oldV) =>
        LenToken(0xE3, () => { Byte(type); BVarChar(newV); BVarChar(oldV); });

    public void EnvChangeBin(byte type, byte[] newV, byte[] oldV) =>
        LenToken(0xE3, () => { Byte(type); Byte((byte)(newV?.Length ?? 0)); if (newV != null) Bytes(newV); Byte((byte)(oldV?.Length ?? 0)); if (oldV != null) Bytes(oldV); });

    /// <summary>
    /// The server name in every INFO or ERROR token is always the fixed string shown, and the line
    /// number is always 1. SQL Server reports its own instance name and the line within the batch
    /// or procedure that raised the message.
    /// </summary>
    public void Message(bool error, int number, byte state, byte cls, string text, string proc = "") =>
        LenToken(error ? (byte)0xAA : (byte)0xAB, () => { Int(number); Byte(state); Byte(cls); UsVarChar(text.Length > 4000 ? text[..4000] : text); BVarChar("SQLSTUB"); BVarChar(proc); Int(1); });

    public void Done(byte token, int status, int curCmd, long count) { Byte(token); UShort(status); UShort(curCmd); Long(count); }

    public void ColMetadata(IList<(string Name, SqlType Type, int Flags)> cols)
    {
        Byte(0x81); UShort(cols.Count);
        foreach (var c in cols) { Int(0); UShort(c.Flags); c.Type.WriteTypeInfo(this); BVarChar(c.Name); }
    }

    /// <summary>Sends whole packets once the buffer holds more than one, keeping the rest.</summary>
    public void MaybeFlush()
    {
        int payload = PacketSize - 8;
        if (buf.Length <= payload * 4) return;
        var data = buf.ToArray(); int off = 0;
        while (data.Length - off > payload) { SendPacket(data, off, payload, false); off += payload; }
        buf.SetLength(0); buf.Write(data, off, data.Length - off);
    }

    public void Flush(byte type = Tds.Reply)
    {
        var data = buf.ToArray(); int payload = PacketSize - 8; int off = 0;
        do { int n = Math.Min(payload, data.Length - off); SendPacket(data, off, n, off + n >= data.Length, type); off += n; }
        while (off < data.Length);
        buf.SetLength(0);
    }

    public void Discard() => buf.SetLength(0);

    void SendPacket(byte[] data, int off, int n, bool last, byte type = Tds.Reply)
    {
        var p = new byte[n + 8];
        p[0] = type; p[1] = (byte)(last ? 1 : 0);
        BinaryPrimitives.WriteUInt16BigEndian(p.AsSpan(2), (ushort)(n + 8));
        BinaryPrimitives.WriteUInt16BigEndian(p.AsSpan(4), (ushort)Spid);
        p[6] = packetId++; p[7] = 0;
        Array.Copy(data, off, p, 8, n);
        sink(p);
    }
}

/// <summary>A stream of TDS messages: the whole connection, or one MARS (SMP) session of it.</summary>
class Channel
{
    public readonly ushort Sid; public readonly TdsWriter W; public volatile bool Attention;
    public readonly System.Collections.Concurrent.BlockingCollection<TdsMessage> Inbox = new();
    public uint SendSeq, SendHigh, RecvSeq, RecvHigh = 4; public volatile bool Closed;
    readonly Smp smp; readonly List<byte[]> outbox = new();
    byte[] pend = Array.Empty<byte>(); MemoryStream msg; byte mType, mStatus;

    public Channel(Stream plain, Smp smp, ushort sid, int spid, int packetSize)
    {
        this.smp = smp; Sid = sid;
        W = new TdsWriter(smp == null ? p => { lock (plain) plain.Write(p); } : p => { lock (outbox) outbox.Add(p); }) { Spid = spid, PacketSize = packetSize };
    }

    /// <summary>Sends what the last request produced, as the peer's receive window allows (MARS).</summary>
    public void Drain()
    {
        if (smp == null) return;
        List<byte[]> l; lock (outbox) { l = outbox.ToList(); outbox.Clear(); }
        foreach (var p in l) smp.SendData(this, p);
    }

    /// <summary>Reassembles TDS packets carried in SMP DATA into messages.</summary>
    public List<TdsMessage> Feed(byte[] data)
    {
        var res = new List<TdsMessage>(); pend = pend.Concat(data).ToArray();
        while (pend.Length >= 8)
        {
            int len = BinaryPrimitives.ReadUInt16BigEndian(pend.AsSpan(2));
            if (pend.Length < len) break;
            if (msg == null) { msg = new MemoryStream(); mType = pend[0]; mStatus = pend[1]; }
            msg.Write(pend, 8, len - 8);
            bool eom = (pend[1] & 1) != 0; pend = pend[len..];
            if (eom) { res.Add(new TdsMessage(mType, mStatus, msg.ToArray())); msg = null; }
        }
        return res;
    }
}

/// <summary>Session Multiplex Protocol (MC-SMP), which carries MARS sessions over one socket.</summary>
class Smp
{
    public const byte SYN = 1, ACK = 2, FIN = 4, DATA = 8;
    readonly Stream s; volatile bool closed;
    public readonly System.Collections.Concurrent.ConcurrentDictionary<ushort, Channel> Channels = new();
    public Smp(Stream stream) { s = stream; }

    public (byte Flags, ushort Sid, uint Seq, uint Wndw, byte[] Data)? Read()
    {
        var h = new byte[16];
        if (!ReadFull(h, 16) || h[0] != 0x53) return null;
        uint len = BitConverter.ToUInt32(h, 4);
        var d = new byte[len - 16];
        if (!ReadFull(d, d.Length)) return null;
        return (h[1], BitConverter.ToUInt16(h, 2), BitConverter.ToUInt32(h, 8), BitConverter.ToUInt32(h, 12), d);
    }

    bool ReadFull(byte[] b, int n)
    {
        int o = 0;
        while (o < n) { int r = s.Read(b, o, n - o); if (r <= 0) return false; o += r; }
        return true;
    }

    public void Send(byte flags, ushort sid, uint seq, uint wndw, byte[] data = null)
    {
        var p = new byte[16 + (data?.Length ?? 0)];
        p[0] = 0x53; p[1] = flags;
        BinaryPrimitives.WriteUInt16LittleEndian(p.AsSpan(2), sid);
        BinaryPrimitives.WriteUInt32LittleEndian(p.AsSpan(4), (uint)p.Length);
        BinaryPrimitives.WriteUInt32LittleEndian(p.AsSpan(8), seq);
        BinaryPrimitives.WriteUInt32LittleEndian(p.AsSpan(12), wndw);
        data?.CopyTo(p, 16);
        lock (s) s.Write(p);
    }

    public void SendData(Channel ch, byte[] packet)
    {
        uint seq;
        lock (ch)
        {
            while (ch.SendSeq + 1 > ch.SendHigh && !closed && !ch.Closed) Monitor.Wait(ch);
            if (closed) throw new IOException("connection closed");
            if (ch.Closed) return;      // the client ended this MARS session
            seq = ++ch.SendSeq;
        }
        Send(DATA, ch.Sid, seq, ch.RecvHigh, packet);
    }

    public void Window(Channel ch, uint wndw) { lock (ch) { if (wndw > ch.SendHigh) ch.SendHigh = wndw; Monitor.PulseAll(ch); } }

    /// <summary>Counts a received DATA packet and widens the peer's send window when it runs low.</summary>
    public void Received(Channel ch, uint seq)
    {
        ch.RecvSeq = seq;
        if (ch.RecvHigh - ch.RecvSeq < 2) { ch.RecvHigh = ch.RecvSeq + 16; Send(ACK, ch.Sid, ch.SendSeq, ch.RecvHigh); }
    }

    public void Close()
    {
        closed = true;
        foreach (var ch in Channels.Values) { lock (ch) Monitor.PulseAll(ch); ch.Inbox.CompleteAdding(); }
    }
}
