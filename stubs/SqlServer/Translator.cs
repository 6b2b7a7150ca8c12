// Stand-in for Microsoft SQL Server, used where SQL Server can't be had.
// Translates T-SQL text to PostgreSQL: a tokenizer, a statement splitter that knows where
// T-SQL statements begin without separators, and a token-level rewriter. Written from the
// T-SQL and PostgreSQL language documentation, not from anyone's implementation.
using System.Text;

namespace SqlServerStub;

enum K { Word, QId, Str, Num, Var, Op, Bin, Raw }

record Tok(K Kind, string Text)
{
    public string Up => Text.ToUpperInvariant();
    public bool Is(string word) => Kind == K.Word && string.Equals(Text, word, StringComparison.OrdinalIgnoreCase);
    public bool IsOp(string op) => Kind == K.Op && Text == op;
    public bool IsIdent => Kind == K.QId || (Kind == K.Word && !Translator.Keywords.Contains(Up));
}

abstract class Unit { }
class StmtUnit : Unit { public List<Tok> Toks; }
class IfUnit : Unit { public List<Tok> Cond; public Unit Then, Else; }
class BlockUnit : Unit { public List<Unit> Body = new(); }

/// <summary>One translated statement.</summary>
class Stmt
{
    public string Kind;              // select, insert, update, delete, ddl, assign, declare, setvar-like, exec, use, begin, commit, rollback, save, fmtonly, nocount, insertbulk, createdb, noop
    public string Sql;
    public List<string> Params = new();              // variable names bound as $1..$n
    public Dictionary<int, SqlType> Hints = new();   // select-list ordinal -> SQL Server type
    public string Table;                              // insert/insert bulk target (PostgreSQL text)
    public List<string> Columns;                      // insert column list
    public List<string> Targets;                      // assign / declare variable names
    public List<string> TargetTypes;                  // declare: T-SQL type names
    public string Arg;                                // use/exec/fmtonly/nocount/rollback argument
    public List<string> Args;                         // exec arguments (string literals)
}

static class Translator
{
    public static readonly HashSet<string> Keywords = new(StringComparer.OrdinalIgnoreCase)
    {
        "SELECT","FROM","WHERE","AND","OR","NOT","NULL","IS","IN","EXISTS","CASE","WHEN","THEN","ELSE","END","AS","ON",
        "JOIN","INNER","LEFT","RIGHT","OUTER","FULL","CROSS","APPLY","UPDATE","SET","DELETE","INSERT","INTO","VALUES",
        "ORDER","BY","GROUP","HAVING","ASC","DESC","TOP","DISTINCT","UNION","ALL","EXCEPT","INTERSECT","LIKE","ESCAPE",
        "BETWEEN","OVER","PARTITION","ROWS","RANGE","PRECEDING","FOLLOWING","UNBOUNDED","CURRENT","ROW","OFFSET","FETCH",
        "NEXT","FIRST","ONLY","TIES","PERCENT","CREATE","TABLE","ALTER","ADD","DROP","CONSTRAINT","PRIMARY","KEY",
        "FOREIGN","REFERENCES","CASCADE","NO","ACTION","DEFAULT","CHECK","UNIQUE","INDEX","VIEW","WITH","COLUMN",
        "IDENTITY","COLLATE","ANY","SOME","TRUNCATE","IF","TRAN","TRANSACTION","BEGIN","COMMIT","ROLLBACK","DECLARE",
        "EXEC","EXECUTE","USE","CLUSTERED","NONCLUSTERED","INCLUDE","FOR","REPLICATION","TO","OF","NOCHECK","DATABASE",
        "PROCEDURE","PROC","FUNCTION","RETURN","PRINT","BULK","WORK","CURRENT_TIMESTAMP","CURRENT_USER","OPTION","SAVE",
    };

    // ------------------------------------------------------------------ tokenizer
    public static List<Tok> Tokenize(string s)
    {
        var l = new List<Tok>(); int i = 0, n = s.Length;
        while (i < n)
        {
            char c = s[i];
            if (char.IsWhiteSpace(c)) { i++; continue; }
            if (c == '-' && i + 1 < n && s[i + 1] == '-') { while (i < n && s[i] != '\n') i++; continue; }
            if (c == '/' && i + 1 < n && s[i + 1] == '*')
            {
                int depth = 0;
                do
                {
                    if (i + 1 < n && s[i] == '/' && s[i + 1] == '*') { depth++; i += 2; }
                    else if (i + 1 < n && s[i] == '*' && s[i + 1] == '/') { depth--; i += 2; }
                    else i++;
                } while (depth > 0 && i < n);
                continue;
            }
            if ((c == 'N' || c == 'n') && i + 1 < n && s[i + 1] == '\'') { i++; c = '\''; }
            if (c == '\'' || c == '[' || c == '"')
            {
                char close = c == '[' ? ']' : c; var sb = new StringBuilder(); i++;
                while (i < n)
                {
                    if (s[i] == close) { if (i + 1 < n && s[i + 1] == close) { sb.Append(close); i += 2; continue; } i++; break; }
                    sb.Append(s[i++]);
                }
                l.Add(new Tok(c == '\'' ? K.Str : K.QId, sb.ToString()));
                continue;
            }
            if (c == '0' && i + 1 < n && (s[i + 1] == 'x' || s[i + 1] == 'X'))
            {
                int st = i += 2; while (i < n && Uri.IsHexDigit(s[i])) i++;
                l.Add(new Tok(K.Bin, s[st..i])); continue;
            }
            if (char.IsDigit(c) || (c == '.' && i + 1 < n && char.IsDigit(s[i + 1])))
            {
                int st = i; while (i < n && (char.IsDigit(s[i]) || s[i] == '.')) i++;
                if (i < n && (s[i] == 'e' || s[i] == 'E') && i + 1 < n && (char.IsDigit(s[i + 1]) || ((s[i + 1] == '-' || s[i + 1] == '+') && i + 2 < n && char.IsDigit(s[i + 2]))))
                { i += 2; while (i < n && char.IsDigit(s[i])) i++; }
                l.Add(new Tok(K.Num, s[st..i])); continue;
            }
            if (c == '@' || char.IsLetter(c) || c == '_' || c == '#')
            {
                int st = i++; while (i < n && (char.IsLetterOrDigit(s[i]) || s[i] == '_' || s[i] == '@' || s[i] == '#' || s[i] == '$')) i++;
                l.Add(new Tok(c == '@' ? K.Var : K.Word, s[st..i])); continue;
            }
            string two = i + 1 < n ? s.Substring(i, 2) : "";
            if (two is "<=" or ">=" or "<>" or "!=" or "!<" or "!>" or "+=" or "-=" or "*=" or "/=") { l.Add(new Tok(K.Op, two)); i += 2; continue; }
            l.Add(new Tok(K.Op, c.ToString())); i++;
        }
        return l;
    }

    // ------------------------------------------------------------------ splitting
    public static List<Unit> Parse(string sql)
    {
        var t = Tokenize(sql); int p = 0; var l = new List<Unit>();
        while (p < t.Count) { var u = ParseUnit(t, ref p); if (u != null) l.Add(u); }
        return l;
    }

    static Unit ParseUnit(List<Tok> t, ref int p)
    {
        while (p < t.Count && t[p].IsOp(";")) p++;
        if (p >= t.Count) return null;
        if (t[p].Is("BEGIN") && !(p + 1 < t.Count && (t[p + 1].Is("TRAN") || t[p + 1].Is("TRANSACTION") || t[p + 1].Is("DISTRIBUTED"))))
        {
            p++; var b = new BlockUnit();
            while (p < t.Count && !t[p].Is("END")) { var u = ParseUnit(t, ref p); if (u != null) b.Body.Add(u); while (p < t.Count && t[p].IsOp(";")) p++; }
            p++; return b;
        }
        if (t[p].Is("IF"))
        {
            var iu = new IfUnit { Cond = new() }; p++; int depth = 0;
            while (p < t.Count && !(depth == 0 && (IsStartWord(t[p]) || t[p].Is("BEGIN"))))
            {
                if (t[p].IsOp("(")) depth++; else if (t[p].IsOp(")")) depth--;
                iu.Cond.Add(t[p++]);
            }
            iu.Then = ParseUnit(t, ref p);
            while (p < t.Count && t[p].IsOp(";")) p++;
            if (p < t.Count && t[p].Is("ELSE")) { p++; iu.Else = ParseUnit(t, ref p); }
            return iu;
        }
        if (t[p].Is("ELSE") || t[p].Is("END")) { p++; return null; }
        var s = new List<Tok> { t[p++] }; int d = 0, cases = 0;
        while (p < t.Count)
        {
            var k = t[p];
            if (d == 0 && k.IsOp(";")) { p++; break; }
            if (d == 0 && cases == 0 && (k.Is("ELSE") || k.Is("END") || IsStart(t, p, s))) break;
            if (k.IsOp("(")) d++; else if (k.IsOp(")")) d--;
            else if (k.Is("CASE")) cases++; else if (k.Is("END")) cases--;
            s.Add(k); p++;
        }
        return new StmtUnit { Toks = s };
    }

    static readonly HashSet<string> StartWords = new(StringComparer.OrdinalIgnoreCase)
    { "SELECT","INSERT","UPDATE","DELETE","CREATE","ALTER","DROP","SET","DECLARE","EXEC","EXECUTE","USE","BEGIN","COMMIT","ROLLBACK","SAVE","PRINT","TRUNCATE","IF","GRANT","DBCC","RETURN","MERGE" };
    static bool IsStartWord(Tok k) => k.Kind == K.Word && StartWords.Contains(k.Text);

    static bool IsStart(List<Tok> t, int p, List<Tok> cur)
    {
        var k = t[p]; if (!IsStartWord(k)) return false;
        var prev = t[p - 1]; string first = cur[0].Up; Tok next = p + 1 < t.Count ? t[p + 1] : null;
        bool Seen(string w) { int d = 0; foreach (var x in cur) { if (x.IsOp("(")) d++; else if (x.IsOp(")")) d--; else if (d == 0 && x.Is(w)) return true; } return false; }
        switch (k.Up)
        {
            case "SELECT":
                if (prev.Is("UNION") || prev.Is("ALL") || prev.Is("EXCEPT") || prev.Is("INTERSECT") || prev.Is("FOR")) return false;
                if (first == "INSERT" && !Seen("VALUES") && !Seen("SELECT")) return false;
                if (first == "CREATE" && prev.Is("AS")) return false;
                return true;
            case "UPDATE": case "DELETE": return !(prev.Is("ON") || prev.Is("FOR"));
            case "SET":
                if (first == "UPDATE" && !Seen("SET")) return false;
                return !(prev.Is("DELETE") || prev.Is("UPDATE"));
            case "ALTER": return !(next != null && next.Is("COLUMN"));
            case "DROP": return !(next != null && (next.Is("CONSTRAINT") || next.Is("COLUMN")));
            case "EXEC": case "EXECUTE": return first != "INSERT";
            default: return true;
        }
    }

    // ------------------------------------------------------------------ statements
    public static Stmt Translate(List<Tok> t)
    {
        var e = new Emitter(t); var st = new Stmt { Params = e.Params };
        string w0 = t[0].Up, w1 = t.Count > 1 ? t[1].Up : "";
        switch (w0)
        {
            case "SELECT":
                if (t.Count > 2 && t[1].Kind == K.Var && t[2].IsOp("=")) return Assign(e, st, 1);
                st.Kind = "select"; st.Sql = e.Emit(0, t.Count); SelectHints(t, st); return st;
            case "WITH": st.Kind = "select"; st.Sql = e.Emit(0, t.Count); return st;
            case "INSERT":
                if (w1 == "BULK") { st.Kind = "insertbulk"; st.Table = e.Emit(2, NameEnd(t, 2)); st.Arg = t.Any(x => x.Is("KEEP_NULLS")) ? "KEEP_NULLS" : ""; return st; }
                {
                    st.Kind = "insert"; int i = 1; if (t[i].Is("INTO")) i++;
                    int ne = NameEnd(t, i); st.Table = e.Emit(i, ne);   // Arg: the rest after the table name
                    if (ne < t.Count && t[ne].IsOp("(")) { int m = Match(t, ne); st.Columns = t.Skip(ne + 1).Take(m - ne - 1).Where(x => x.IsIdent).Select(x => x.Text).ToList(); }
                    st.Arg = e.Emit(ne, t.Count);
                    st.Sql = $"INSERT INTO {st.Table} {st.Arg}"; return st;
                }
            case "UPDATE": st.Kind = "update"; st.Sql = Update(e, t); return st;
            case "DELETE": st.Kind = "delete"; st.Sql = Delete(e, t); return st;
            case "CREATE":
                st.Kind = "ddl";
                if (w1 == "TABLE") { st.Sql = e.Emit(CreateTable(t)); return st; }
                if (w1 == "DATABASE") { st.Kind = "createdb"; st.Arg = t[2].Text; return st; }
                if (t.Skip(1).TakeWhile(x => !x.Is("ON")).Any(x => x.Is("INDEX"))) { st.Sql = e.Emit(Filter(t, 0, t.Count)); return st; }
                if (w1 == "VIEW") { st.Sql = e.Emit(0, t.Count); return st; }
                // CREATE of anything but TABLE, DATABASE, an INDEX or VIEW throws here, unlike SQL
                // Server, which also creates procedures, functions, triggers and other objects.
                throw new TsqlException(2812, $"CREATE {w1} is not supported by this server.");
            case "ALTER":
                // ALTER of anything but a table throws here, while SQL Server also alters views,
                // procedures, functions and other objects.
                if (w1 != "TABLE") throw new TsqlException(2812, $"ALTER {w1} is not supported by this server.");
                return AlterTable(e, t, st);
            case "DROP": st.Kind = "ddl"; st.Sql = e.Emit(0, t.Count); return st;
            case "TRUNCATE": st.Kind = "ddl"; st.Sql = e.Emit(0, t.Count) + " RESTART IDENTITY"; return st;
            case "SET":
                if (t.Count > 2 && t[1].Kind == K.Var) return Assign(e, st, 1);
                if (w1 is "FMTONLY" or "NOCOUNT") { st.Kind = w1.ToLowerInvariant(); st.Arg = t[2].Up; return st; }
                // Every other SET option is accepted and does nothing in this stub, whereas SQL
                // Server changes session behaviour for settings such as XACT_ABORT or ANSI_NULLS.
                st.Kind = "noop"; return st;      // ANSI_NULLS, QUOTED_IDENTIFIER, IDENTITY_INSERT, XACT_ABORT, ...
            case "DECLARE": return Declare(e, t, st);
            case "EXEC": case "EXECUTE":
                {
                    int i = 1; string proc = null;
                    while (i < t.Count && (t[i].IsIdent || t[i].IsOp(".") || t[i].Kind == K.Word)) { if (!t[i].IsOp(".")) proc = t[i].Text; i++; }
                    // Only string-literal arguments are collected, so numeric, variable and named
                    // arguments are not passed on, unlike SQL Server, which passes all of them to
                    // the procedure.
                    st.Kind = "exec"; st.Arg = proc?.ToLowerInvariant(); st.Args = t.Skip(i).Where(x => x.Kind == K.Str).Select(x => x.Text).ToList();
                    return st;
                }
            case "USE": st.Kind = "use"; st.Arg = t[1].Text; return st;
            case "BEGIN": st.Kind = "begin"; return st;
            case "COMMIT": st.Kind = "commit"; return st;
            case "ROLLBACK": st.Kind = "rollback"; st.Arg = t.Skip(1).FirstOrDefault(x => x.IsIdent && !x.Is("TRAN") && !x.Is("TRANSACTION") && !x.Is("WORK"))?.Text; return st;
            case "SAVE": st.Kind = "save"; st.Arg = t.Last().Text; return st;
            // These statements have no effect here, unlike SQL Server, where PRINT sends a message
            // to the client, GRANT changes permissions and RETURN ends the batch.
            case "PRINT": case "GRANT": case "DBCC": case "RETURN": st.Kind = "noop"; return st;
        }
        throw new TsqlException(102, $"Incorrect syntax near '{t[0].Text}'.");
    }

    /// <summary>SELECT @a = x, @b = y [FROM ...] and SET @a = x.</summary>
    static Stmt Assign(Emitter e, Stmt st, int i)
    {
        var t = e.T; st.Kind = "assign"; st.Targets = new(); var exprs = new List<string>(); int end = t.Count;
        for (int j = i, d = 0; j < t.Count; j++)
        {
            if (t[j].IsOp("(")) d++; else if (t[j].IsOp(")")) d--;
            else if (d == 0 && (t[j].Is("FROM") || t[j].Is("WHERE"))) { end = j; break; }
        }
        foreach (var (a, b) in SplitCommas(t, i, end))
        {
            st.Targets.Add(t[a].Text);
            int x = a + 2; string op = t[a + 1].Text;
            string v = e.Emit(x, b);
            if (op.Length == 2) v = $"{e.Param(t[a].Text)} {op[0]} ({v})";
            exprs.Add(v);
        }
        st.Sql = "SELECT " + string.Join(", ", exprs) + (end < t.Count ? " " + e.Emit(end, t.Count) : "");
        return st;
    }

    static Stmt Declare(Emitter e, List<Tok> t, Stmt st)
    {
        st.Kind = "declare"; st.Targets = new(); st.TargetTypes = new(); var exprs = new List<string>();
        foreach (var (a, b) in SplitCommas(t, 1, t.Count))
        {
            int i = a + 1; if (t[i].Is("AS")) i++;
            // Table variables and cursors are rejected here, while SQL Server supports both in
            // DECLARE.
            if (t[i].Is("TABLE") || t[i].Is("CURSOR")) throw new TsqlException(2812, "Table variables and cursors are not supported by this server.");
            int te = i + 1; if (te < b && t[te].IsOp("(")) te = Match(t, te) + 1;
            string pg = PgType(t, i, te);
            st.Targets.Add(t[a].Text); st.TargetTypes.Add(t[i].Text.ToLowerInvariant());
            exprs.Add(te < b && t[te].IsOp("=") ? $"CAST(({e.Emit(te + 1, b)}) AS {pg})" : $"CAST(NULL AS {pg})");
        }
        st.Sql = "SELECT " + string.Join(", ", exprs);
        return st;
    }

    /// <summary>Marks select-list items that are CONVERT/CAST to a type PostgreSQL can't report (bit, tinyint...).</summary>
    static void SelectHints(List<Tok> t, Stmt st)
    {
        int i = 1; if (t.Count > i && (t[i].Is("DISTINCT") || t[i].Is("ALL"))) i++;
        if (t.Count > i && t[i].Is("TOP")) { i++; i = t[i].IsOp("(") ? Match(t, i) + 1 : i + 1; if (t.Count > i && t[i].Is("PERCENT")) i++; }
        int end = t.Count;
        for (int j = i, d = 0; j < t.Count; j++)
        {
            if (t[j].IsOp("(")) d++; else if (t[j].IsOp(")")) d--;
            else if (d == 0 && (t[j].Is("FROM") || t[j].Is("UNION") || t[j].Is("ORDER") || t[j].Is("WHERE"))) { end = j; break; }
        }
        int ord = 0;
        foreach (var (a, b) in SplitCommas(t, i, end))
        {
            if (t[b - 1].IsOp("*")) return;
            if (b - a > 2 && (t[a].Is("CONVERT") || t[a].Is("CAST")) && t[a + 1].IsOp("("))
            {
                int m = Match(t, a + 1);
                if (m + 1 == b || (m + 1 < b && (t[m + 1].Is("AS") || t[m + 1].IsIdent) && b - m <= 3))
                {
                    string ty = t[a].Is("CONVERT") ? t[a + 2].Up : t.Take(m).Skip(a).LastOrDefault(x => x.Kind is K.Word or K.QId && !x.Is("AS") && !x.Is("MAX"))?.Up;
                    if (t[a].Is("CAST")) { int asAt = LastTopLevel(t, a + 2, m, "AS"); ty = asAt > 0 ? t[asAt + 1].Up : null; }
                    SqlType h = ty switch { "BIT" => SqlType.Bit, "TINYINT" => SqlType.TinyInt, "DATETIME2" => SqlType.DateTime2, _ => null };
                    if (h != null) st.Hints[ord] = h;
                }
            }
            ord++;
        }
    }

    static int LastTopLevel(List<Tok> t, int a, int b, string word)
    {
        int found = -1;
        for (int j = a, d = 0; j < b; j++) { if (t[j].IsOp("(")) d++; else if (t[j].IsOp(")")) d--; else if (d == 0 && t[j].Is(word)) found = j; }
        return found;
    }

    public static int Match(List<Tok> t, int open)
    {
        for (int j = open, d = 0; j < t.Count; j++)
        {
            if (t[j].IsOp("(")) d++;
            else if (t[j].IsOp(")") && --d == 0) return j;
        }
        throw new TsqlException(102, "Incorrect syntax: missing ')'.");
    }

    public static List<(int, int)> SplitCommas(List<Tok> t, int a, int b)
    {
        var l = new List<(int, int)>(); int st = a;
        for (int j = a, d = 0; j < b; j++)
        {
            if (t[j].IsOp("(")) d++; else if (t[j].IsOp(")")) d--;
            else if (d == 0 && t[j].IsOp(",")) { l.Add((st, j)); st = j + 1; }
        }
        if (b > st) l.Add((st, b));
        return l;
    }

    /// <summary>End (exclusive) of a possibly qualified name starting at i.</summary>
    static int NameEnd(List<Tok> t, int i)
    {
        while (i < t.Count && (t[i].Kind is K.QId or K.Word || t[i].IsOp(".")))
        {
            if (!t[i].IsOp(".") && i + 1 < t.Count && !t[i + 1].IsOp(".")) return i + 1;
            i++;
        }
        return i;
    }

    static string LastPart(List<Tok> t, int a, int b) => t.Skip(a).Take(b - a).Last(x => !x.IsOp(".")).Text;

    // ------------------------------------------------------------------ UPDATE / DELETE with FROM
    record Factor(int NameA, int NameB, string Table, string Alias);

    static List<Factor> Factors(List<Tok> t, int a, int b)
    {
        var l = new List<Factor>(); int i = a;
        while (i < b)
        {
            int na = i, nb; string table = null;
            if (t[i].IsOp("(")) { nb = Match(t, i) + 1; } else { nb = NameEnd(t, i); table = LastPart(t, na, nb); }
            i = nb; string alias = null;
            if (i < b && t[i].Is("AS")) i++;
            if (i < b && t[i].IsIdent) alias = t[i++].Text;
            l.Add(new Factor(na, nb, table, alias));
            for (int d = 0; i < b; i++)   // skip to the next factor
            {
                if (t[i].IsOp("(")) d++; else if (t[i].IsOp(")")) d--;
                else if (d == 0 && (t[i].IsOp(",") || t[i].Is("JOIN") || t[i].Is("APPLY"))) { i++; break; }
            }
        }
        return l;
    }

    static Factor FindTarget(List<Factor> fs, string target)
    {
        var f = fs.FirstOrDefault(x => string.Equals(x.Alias, target, StringComparison.OrdinalIgnoreCase));
        if (f != null) return f;
        var byName = fs.Where(x => string.Equals(x.Table, target, StringComparison.OrdinalIgnoreCase)).ToList();
        return byName.Count == 1 ? byName[0] : byName.FirstOrDefault(x => x.Alias == null);
    }

    static int FindTop(List<Tok> t, int a, int b, string word)
    {
        for (int j = a, d = 0; j < b; j++) { if (t[j].IsOp("(")) d++; else if (t[j].IsOp(")")) d--; else if (d == 0 && t[j].Is(word)) return j; }
        return -1;
    }

    static string Update(Emitter e, List<Tok> t)
    {
        int i = 1; if (t[i].Is("TOP")) i = Match(t, i + 1) + 1;
        int ne = NameEnd(t, i); string target = LastPart(t, i, ne);
        if (!t[ne].Is("SET")) throw new TsqlException(102, $"Incorrect syntax near '{t[ne].Text}'.");
        int end = t.Count, opt = FindTop(t, ne, t.Count, "OPTION"); if (opt > 0) end = opt;
        int from = FindTop(t, ne, end, "FROM"), where = FindTop(t, from > 0 ? from : ne, end, "WHERE");
        int setEnd = from > 0 ? from : where > 0 ? where : end;
        var sets = SplitCommas(t, ne + 1, setEnd).Select(r =>
        {
            int eq = r.Item1; while (!(t[eq].Kind == K.Op && t[eq].Text.EndsWith("="))) eq++;
            string col = Q(t[eq - 1].Text), rhs = e.Emit(eq + 1, r.Item2);
            if (t[eq].Text.Length == 2) rhs = $"{col} {t[eq].Text[0]} ({rhs})";
            return (col, rhs);
        }).ToList();
        string whereSql = where > 0 ? " WHERE " + e.Emit(where + 1, end) : "";
        var f = from > 0 ? FindTarget(Factors(t, from + 1, where > 0 ? where : end), target) : null;
        if (from < 0)
            return $"UPDATE {e.Emit(i, ne)} SET {string.Join(", ", sets.Select(s => s.col + " = " + s.rhs))}{whereSql}";
        string fromSql = e.Emit(from + 1, where > 0 ? where : end);
        if (f == null)
            return $"UPDATE {e.Emit(i, ne)} SET {string.Join(", ", sets.Select(s => s.col + " = " + s.rhs))} FROM {fromSql}{whereSql}";
        string real = e.Emit(f.NameA, f.NameB), reference = f.Alias != null ? Q(f.Alias) : real;
        return $"UPDATE {real} SET {string.Join(", ", sets.Select((s, k) => $"{s.col} = \"__s\".\"__v{k}\""))} FROM (SELECT {reference}.ctid AS \"__ctid\", "
             + string.Join(", ", sets.Select((s, k) => $"({s.rhs}) AS \"__v{k}\"")) + $" FROM {fromSql}{whereSql}) AS \"__s\" WHERE {real}.ctid = \"__s\".\"__ctid\"";
    }

    static string Delete(Emitter e, List<Tok> t)
    {
        int i = 1; if (t[i].Is("TOP")) i = Match(t, i + 1) + 1;
        if (t[i].Is("FROM")) i++;
        int ne = NameEnd(t, i); string target = LastPart(t, i, ne);
        int end = t.Count, opt = FindTop(t, ne, t.Count, "OPTION"); if (opt > 0) end = opt;
        int from = ne < end && t[ne].Is("FROM") ? ne : -1, where = FindTop(t, ne, end, "WHERE");
        string whereSql = where > 0 ? " WHERE " + e.Emit(where + 1, end) : "";
        if (from < 0) return $"DELETE FROM {e.Emit(i, ne)}{whereSql}";
        var f = FindTarget(Factors(t, from + 1, where > 0 ? where : end), target);
        string fromSql = e.Emit(from + 1, where > 0 ? where : end);
        if (f == null) return $"DELETE FROM {e.Emit(i, ne)} USING {fromSql}{whereSql}";
        string real = e.Emit(f.NameA, f.NameB), reference = f.Alias != null ? Q(f.Alias) : real;
        return $"DELETE FROM {real} WHERE ctid IN (SELECT {reference}.ctid FROM {fromSql}{whereSql})";
    }

    // ------------------------------------------------------------------ DDL
    static List<Tok> CreateTable(List<Tok> t)
    {
        int ne = NameEnd(t, 2), open = ne, close = Match(t, open);
        var o = t.Take(open + 1).ToList();
        bool firstItem = true;
        foreach (var (a, b) in SplitCommas(t, open + 1, close))
        {
            if (!firstItem) o.Add(new Tok(K.Op, ",")); firstItem = false;
            o.AddRange(TableItem(t, a, b));
        }
        o.Add(new Tok(K.Op, ")"));
        return o;     // ON [PRIMARY] TEXTIMAGE_ON [PRIMARY] WITH (...) after the list are dropped
    }

    static bool IsConstraintStart(Tok k) => k.Is("CONSTRAINT") || k.Is("PRIMARY") || k.Is("UNIQUE") || k.Is("FOREIGN") || k.Is("CHECK");

    /// <summary>A column definition or table constraint, as PostgreSQL tokens.</summary>
    static List<Tok> TableItem(List<Tok> t, int a, int b)
    {
        if (IsConstraintStart(t[a])) return Filter(t, a, b);
        int ty = a + 1, te = ty + 1;
        if (te < b && t[te].IsOp("(")) te = Match(t, te) + 1;
        var o = new List<Tok> { t[a], new Tok(K.Raw, PgType(t, ty, te)) };
        o.AddRange(Filter(t, te, b));
        return o;
    }

    /// <summary>Drops SQL Server-only DDL options and rewrites IDENTITY.</summary>
    static List<Tok> Filter(List<Tok> t, int a, int b)
    {
        var o = new List<Tok>();
        bool inKeyList = false;
        for (int i = a; i < b; i++)
        {
            var k = t[i];
            if (k.Is("CLUSTERED") || k.Is("NONCLUSTERED") || k.Is("ROWGUIDCOL") || k.Is("SPARSE")) continue;
            // The COLLATE clause and its collation name are dropped, so the column takes the
            // PostgreSQL default, unlike SQL Server, which applies the named collation to
            // comparisons and sorting.
            if (k.Is("COLLATE")) { i++; continue; }
            if (k.Is("NOT") && i + 2 < b && t[i + 1].Is("FOR") && t[i + 2].Is("REPLICATION")) { i += 2; continue; }
            if (k.Is("WITH") && i + 1 < b && t[i + 1].IsOp("(")) { i = Match(t, i + 1); continue; }
            if (k.Is("ON") && i + 1 < b && !(t[i + 1].Is("DELETE") || t[i + 1].Is("UPDATE")) && o.Any(x => x.IsOp(")")))
            { i++; if (i + 1 < b && t[i + 1].IsOp("(")) i = Match(t, i + 1); continue; }   // ON [PRIMARY] / ON scheme(col)
            if (k.Is("TEXTIMAGE_ON") || k.Is("FILESTREAM_ON")) { i++; continue; }
            if (k.Is("IDENTITY"))
            {
                string seed = "1", inc = "1";
                if (i + 1 < b && t[i + 1].IsOp("(")) { int m = Match(t, i + 1); var ps = SplitCommas(t, i + 2, m); seed = string.Concat(t.Skip(ps[0].Item1).Take(ps[0].Item2 - ps[0].Item1).Select(x => x.Text)); if (ps.Count > 1) inc = string.Concat(t.Skip(ps[1].Item1).Take(ps[1].Item2 - ps[1].Item1).Select(x => x.Text)); i = m; }
                o.Add(new Tok(K.Raw, $"GENERATED BY DEFAULT AS IDENTITY (START WITH {seed} INCREMENT BY {inc})")); continue;
            }
            if (k.Is("PRIMARY") || k.Is("UNIQUE")) inKeyList = true;
            if (inKeyList && (k.Is("ASC") || k.Is("DESC"))) continue;
            if (inKeyList && k.IsOp(")")) inKeyList = false;
            o.Add(k);
        }
        return o;
    }

    static Stmt AlterTable(Emitter e, List<Tok> t, Stmt st)
    {
        st.Kind = "ddl"; int ne = NameEnd(t, 2), i = ne; string name = e.Emit(2, ne);
        bool noCheck = false;
        if (t[i].Is("WITH")) { noCheck = t[i + 1].Is("NOCHECK"); i += 2; }
        if (t[i].Is("CHECK") || t[i].Is("NOCHECK")) { st.Kind = "noop"; return st; }   // (NO)CHECK CONSTRAINT x
        if (t[i].Is("ADD"))
        {
            i++;
            int c = i; if (t[c].Is("CONSTRAINT")) c += 2;
            if (t[c].Is("DEFAULT"))
            {
                int f = FindTop(t, c, t.Count, "FOR");
                st.Sql = $"ALTER TABLE {name} ALTER COLUMN {Q(t[f + 1].Text)} SET DEFAULT {e.Emit(c + 1, f)}"; return st;
            }
            var parts = SplitCommas(t, i, t.Count).Select(r => IsConstraintStart(t[r.Item1])
                ? "ADD " + e.Emit(Filter(t, r.Item1, r.Item2)) + (noCheck && !t[c].Is("PRIMARY") && !t[c].Is("UNIQUE") ? " NOT VALID" : "")
                : "ADD COLUMN " + e.Emit(TableItem(t, r.Item1, r.Item2)));
            st.Sql = $"ALTER TABLE {name} " + string.Join(", ", parts); return st;
        }
        if (t[i].Is("ALTER") && t[i + 1].Is("COLUMN"))
        {
            string col = Q(t[i + 2].Text); int ty = i + 3, te = ty + 1;
            if (te < t.Count && t[te].IsOp("(")) te = Match(t, te) + 1;
            string pg = PgType(t, ty, te);
            st.Sql = $"ALTER TABLE {name} ALTER COLUMN {col} TYPE {pg} USING {col}::{pg}";
            if (te < t.Count && t[te].Is("NOT")) st.Sql += $", ALTER COLUMN {col} SET NOT NULL";
            else if (te < t.Count && t[te].Is("NULL")) st.Sql += $", ALTER COLUMN {col} DROP NOT NULL";
            return st;
        }
        st.Sql = e.Emit(0, t.Count); return st;   // DROP CONSTRAINT / DROP COLUMN
    }

    /// <summary>PostgreSQL type for the T-SQL type spelled by tokens [a,b).</summary>
    public static string PgType(List<Tok> t, int a, int b)
    {
        string name = t[a].Text.ToLowerInvariant();
        var args = t.Skip(a + 1).Take(b - a - 1).Where(x => x.Kind is K.Num or K.Word).Select(x => x.Text.ToLowerInvariant()).ToList();
        return PgType(name, args);
    }

    public static string PgType(string name, List<string> args)
    {
        string arg0 = args.Count > 0 ? args[0] : null;
        // A missing length counts as max, so varchar or nvarchar without a length becomes
        // unbounded TEXT, whereas SQL Server uses length 1 in declarations and 30 in CAST and
        // CONVERT.
        bool max = arg0 == null || arg0 == "max";
        return name switch
        {
            "bit" => "mssql_bit",
            "tinyint" => "mssql_tinyint",
            "smallint" => "SMALLINT",
            "int" or "integer" => "INTEGER",
            "bigint" => "BIGINT",
            "nvarchar" or "varchar" => max ? "TEXT" : $"VARCHAR({arg0})",
            "nchar" or "char" => max ? "CHAR(1)" : $"CHAR({arg0})",
            "sysname" => "VARCHAR(128)",
            "ntext" or "text" or "xml" or "sql_variant" => "TEXT",
            "varbinary" or "binary" or "image" or "rowversion" or "timestamp" => "BYTEA",
            "datetime" or "datetime2" or "smalldatetime" => "TIMESTAMP",
            "date" => "DATE",
            "time" => "TIME",
            "datetimeoffset" => "TIMESTAMPTZ",
            "float" => arg0 != null && int.TryParse(arg0, out var fp) && fp <= 24 ? "REAL" : "DOUBLE PRECISION",
            "real" => "REAL",
            "decimal" or "numeric" => args.Count == 0 ? "NUMERIC(18,0)" : $"NUMERIC({string.Join(",", args)})",
            "money" => "NUMERIC(19,4)",
            "smallmoney" => "NUMERIC(10,4)",
            "uniqueidentifier" => "UUID",
            _ => throw new TsqlException(2715, $"Column, parameter, or variable: Cannot find data type {name}."),
        };
    }

    public static string Q(string ident) => "\"" + ident.Replace("\"", "\"\"") + "\"";
}

class TsqlException : Exception
{
    public int Number;
    public TsqlException(int number, string message) : base(message) { Number = number; }
}

/// <summary>Rewrites a token range to PostgreSQL text; variables become $n parameters.</summary>
class Emitter
{
    public readonly List<Tok> T; public readonly List<string> Params = new();
    public Emitter(List<Tok> t) { T = t; }

    public string Param(string name)
    {
        int k = Params.FindIndex(p => string.Equals(p, name, StringComparison.OrdinalIgnoreCase));
        if (k < 0) { Params.Add(name); k = Params.Count - 1; }
        return "$" + (k + 1);
    }

    public string Emit(List<Tok> toks) { var e = new Emitter(toks); e.Params.AddRange(Params); var s = e.Emit(0, toks.Count); Params.Clear(); Params.AddRange(e.Params); return s; }

    public string Emit(int a, int b) => Emit(T, a, b);

    string Emit(List<Tok> t, int a, int b)
    {
        var sb = new StringBuilder(); string limit = null; bool orderBy = false; string dir = null;
        void Put(string s) { if (sb.Length > 0 && !(sb[^1] is '(' or '.') && !s.StartsWith('.') && !s.StartsWith(')')) sb.Append(' '); sb.Append(s); }
        void EndItem() { if (orderBy) { Put(dir == "DESC" ? "NULLS LAST" : "NULLS FIRST"); dir = null; } }
        for (int i = a; i < b; i++)
        {
            var k = t[i]; var nx = i + 1 < b ? t[i + 1] : null;
            switch (k.Kind)
            {
                case K.Op when k.Text == "(":
                    { int m = Translator.Match(t, i); Put("(" + Emit(t, i + 1, m) + ")"); i = m; continue; }
                case K.Op when k.Text == ",":
                    EndItem(); sb.Append(','); continue;
                case K.Op:
                    Put(k.Text switch { "^" => "#", "!<" => ">=", "!>" => "<=", _ => k.Text }); continue;
                case K.Str: Put("'" + k.Text.Replace("'", "''") + "'"); continue;
                case K.Num: Put(k.Text); continue;
                case K.Bin: Put($"'\\x{k.Text}'::bytea"); continue;
                case K.Raw: Put(k.Text); continue;
                case K.Var: Put(Param(k.Text)); continue;
                case K.QId: Put(Name(t, ref i, b)); continue;
            }
            string up = k.Up;
            var pv = i > 0 ? t[i - 1] : null;
            bool tableCtx = pv != null && (pv.Is("INTO") || pv.Is("TABLE") || pv.Is("REFERENCES") || pv.Is("INSERT") || (pv.Is("ON") && t[0].Is("CREATE")));
            if (nx != null && nx.IsOp("(") && !tableCtx && (!Translator.Keywords.Contains(up) || up is "LEFT" or "RIGHT" or "IDENTITY"))
            { i = Function(t, i, sb, Put); continue; }
            if (!Translator.Keywords.Contains(up)) { Put(Name(t, ref i, b)); continue; }
            switch (up)
            {
                case "SELECT":
                    Put("SELECT");
                    if (nx != null && (nx.Is("DISTINCT") || nx.Is("ALL"))) { Put(nx.Up); i++; nx = i + 1 < b ? t[i + 1] : null; }
                    if (nx != null && nx.Is("TOP"))
                    {
                        i += 2;
                        if (t[i].IsOp("(")) { int m = Translator.Match(t, i); limit = Emit(t, i + 1, m); i = m; }
                        else limit = t[i].Kind == K.Var ? Param(t[i].Text) : t[i].Text;
                        // TOP with PERCENT throws here, unlike SQL Server, which returns that
                        // percentage of the result rows.
                        if (i + 1 < b && t[i + 1].Is("PERCENT")) throw new TsqlException(102, "TOP ... PERCENT is not supported by this server.");
                        // WITH TIES is skipped, so LIMIT stops at exactly the given count, whereas
                        // SQL Server also returns further rows whose ORDER BY values tie with the
                        // last row.
                        if (i + 2 < b && t[i + 1].Is("WITH") && t[i + 2].Is("TIES")) i += 2;
                    }
                    continue;
                case "ORDER": EndItem(); Put("ORDER"); orderBy = true; dir = null; continue;
                case "ASC": case "DESC": Put(up); if (orderBy) dir = up; continue;
                case "OFFSET": case "FOR": case "OPTION": case "UNION": case "EXCEPT": case "INTERSECT":
                    EndItem(); orderBy = false;
                    if (up == "OPTION") { i = b; continue; }
                    Put(up); continue;
                // ILIKE always matches case-insensitively, unlike SQL Server's LIKE, which follows
                // the collation and is case-sensitive under a case-sensitive collation.
                case "LIKE": Put("ILIKE"); continue;
                case "APPLY": continue;
                case "CROSS" when nx != null && nx.Is("APPLY"): Put("CROSS JOIN LATERAL"); continue;
                case "OUTER" when nx != null && nx.Is("APPLY"):
                    {
                        Put("LEFT JOIN LATERAL"); i += 2;
                        int fe = t[i].IsOp("(") ? Translator.Match(t, i) + 1 : t.FindIndex(i, x => x.IsOp("(")) is var p && p >= 0 ? Translator.Match(t, p) + 1 : i + 1;
                        if (fe < b && t[fe].Is("AS")) fe++;
                        if (fe < b && t[fe].IsIdent) fe++;
                        Put(Emit(t, i, fe) + " ON TRUE"); i = fe - 1; continue;
                    }
                case "WITH" when nx != null && nx.IsOp("(") && i + 2 < b && t[i + 2].Kind == K.Word && !Translator.Keywords.Contains(t[i + 2].Text):
                    i = Translator.Match(t, i + 1); continue;   // table hints WITH (NOLOCK)
                case "COLLATE": i++; continue;
                case "CURRENT_TIMESTAMP": Put("getdate()"); continue;
                case "TRAN": Put("TRANSACTION"); continue;
                default: Put(up); continue;
            }
        }
        EndItem();
        if (limit != null) Put("LIMIT " + limit);
        return sb.ToString();
    }

    /// <summary>A (possibly qualified) name; db.schema.obj and db..obj lose the database part.</summary>
    string Name(List<Tok> t, ref int i, int b)
    {
        int j = i; var parts = new List<string>();
        while (true)
        {
            if (t[j].IsOp(".")) { parts.Add(null); }
            else parts.Add(t[j].Text);
            if (j + 1 < b && t[j + 1].IsOp(".") && j + 2 < b && (t[j + 2].Kind is K.QId or K.Word || t[j + 2].IsOp(".")))
            { j += t[j].IsOp(".") ? 1 : 2; if (t[j].IsOp(".")) { parts.Add(null); j++; } continue; }
            break;
        }
        // parts may contain null for "db..obj"
        var names = parts.ToList();
        if (names.Count >= 3) names = names.Skip(names.Count - 2).ToList();
        if (names.Count == 2 && names[0] == null) names[0] = "dbo";
        i = j;
        return string.Join(".", names.Select(n => n == "*" ? "*" : Translator.Q(n)));
    }

    static readonly Dictionary<string, string> Renames = new(StringComparer.OrdinalIgnoreCase)
    {
        ["ISNULL"] = "COALESCE", ["CEILING"] = "CEIL", ["REPLICATE"] = "REPEAT", ["NEWID"] = "GEN_RANDOM_UUID", ["COUNT_BIG"] = "COUNT",
        ["GETUTCDATE"] = "getutcdate", ["SYSUTCDATETIME"] = "getutcdate",
    };

    int Function(List<Tok> t, int i, StringBuilder sb, Action<string> put)
    {
        string name = t[i].Up; int open = i + 1, close = Translator.Match(t, open);
        var args = Translator.SplitCommas(t, open + 1, close);
        string Arg(int n) => Emit(t, args[n].Item1, args[n].Item2);
        switch (name)
        {
            case "CONVERT": case "TRY_CONVERT":
                {
                    var ty = args[0]; put($"CAST({Arg(1)} AS {Translator.PgType(t, ty.Item1, ty.Item2)})"); return close;
                }
            case "CAST": case "TRY_CAST":
                {
                    int asAt = -1; for (int j = open + 1, d = 0; j < close; j++) { if (t[j].IsOp("(")) d++; else if (t[j].IsOp(")")) d--; else if (d == 0 && t[j].Is("AS")) asAt = j; }
                    put($"CAST({Emit(t, open + 1, asAt)} AS {Translator.PgType(t, asAt + 1, close)})"); return close;
                }
            case "COUNT": put($"CAST(COUNT({Emit(t, open + 1, close)}) AS INTEGER)"); return close;
            case "SCOPE_IDENTITY": put(Param("@@IDENTITY")); return close;
            case "SYSDATETIME": put("LOCALTIMESTAMP"); return close;
            case "GETDATE": put("getdate()"); return close;   // rounded to datetime's 1/300 s, as SQL Server stores it
            case "DATEADD": case "DATEDIFF": case "DATEPART": case "DATENAME":
                put($"{name.ToLowerInvariant()}('{t[args[0].Item1].Text.ToLowerInvariant()}', {string.Join(", ", args.Skip(1).Select(r => Emit(t, r.Item1, r.Item2)))})"); return close;
            case "YEAR": case "MONTH": case "DAY": put($"datepart('{name.ToLowerInvariant()}', {Arg(0)})"); return close;
            case "IIF": put($"(CASE WHEN {Arg(0)} THEN {Arg(1)} ELSE {Arg(2)} END)"); return close;
            case "SPACE": put($"REPEAT(' ', {Arg(0)})"); return close;
        }
        string pgName = Renames.TryGetValue(name, out var r) ? r : t[i].Text;
        put(pgName + "(" + Emit(t, open + 1, close) + ")");
        return close;
    }
}
