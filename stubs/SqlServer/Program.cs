// Stand-in for Microsoft SQL Server, used where SQL Server can't be had: a TDS listener on
// 127.0.0.1 that carries out what SqlClient / LINQ to SQL / SqlBulkCopy send on a local
// PostgreSQL. Written from the MS-TDS specification, not from anyone's implementation.
//   SqlServer --port 14330 --login sa --password Secret1 --pg "Host=/var/run/postgresql;Username=postgres" [--log]
//   SqlServer --pg "..." --create-db NAME
using System.Net;
using System.Net.Sockets;
using Npgsql;

namespace SqlServerStub;

/// <summary>
/// Serves SQL Server's network protocol on top of a local PostgreSQL. Main either creates a single
/// database and exits, or accepts connections and runs one Session thread for each. The helper SQL
/// adds a dbo schema, imitations of some catalog views and T-SQL functions to each database the
/// first time the database is used.
/// </summary>
static class Program
{
    public static string Login = "sa", Password = "", PgBase = "Host=/var/run/postgresql;Username=postgres";
    public static bool Log;
    static int nextSpid = 51;

    static int Main(string[] args)
    {
        int port = 14330; string createDb = null;
        for (int i = 0; i < args.Length; i++)
        {
            string v() => args[++i];
            switch (args[i])
            {
                case "--port": port = int.Parse(v()); break;
                case "--login": Login = v(); break;
                case "--password": Password = v(); break;
                case "--pg": PgBase = v(); break;
                case "--create-db": createDb = v(); break;
                case "--log": Log = true; break;
                default: Console.Error.WriteLine($"unknown argument {args[i]}"); return 2;
            }
        }
        if (createDb != null)
        {
            try { CreateDatabase(createDb); Console.WriteLine($"created database {createDb}"); return 0; }
            catch (Exception e) { Console.Error.WriteLine(e.Message); return 1; }
        }
        // Only the loopback address is listened on, so remote clients can't connect, whereas SQL
        // Server listens on whatever addresses it is configured for.
        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Console.WriteLine($"SQL Server stand-in listening on 127.0.0.1,{port}");
        while (true)
        {
            var client = listener.AcceptTcpClient();
            client.NoDelay = true;
            var s = new Session(client, Interlocked.Increment(ref nextSpid));
            new Thread(s.Run) { IsBackground = true }.Start();
        }
    }

    public static string ConnString(string pgDb) =>
        new NpgsqlConnectionStringBuilder(PgBase) { Database = pgDb, SearchPath = "dbo,public", IncludeErrorDetail = true }.ConnectionString;

    /// <summary>The PostgreSQL database behind a SQL Server database name (case-insensitive), or null.</summary>
    public static string FindDatabase(string name)
    {
        // An empty name and "master" both resolve to the PostgreSQL database "postgres"; every
        // other name must match an existing PostgreSQL database, ignoring case.
        if (string.IsNullOrEmpty(name) || name.Equals("master", StringComparison.OrdinalIgnoreCase)) return "postgres";
        using var c = new NpgsqlConnection(ConnString("postgres")); c.Open();
        using var cmd = new NpgsqlCommand("SELECT datname FROM pg_database WHERE lower(datname) = lower($1) AND datallowconn ORDER BY datname = $1 DESC LIMIT 1", c);
        cmd.Parameters.Add(new NpgsqlParameter { Value = name });
        return cmd.ExecuteScalar() as string;
    }

    public static void CreateDatabase(string name)
    {
        using (var c = new NpgsqlConnection(ConnString("postgres")))
        {
            c.Open();
            if (FindDatabase(name) != null) throw new TsqlException(1801, $"Database '{name}' already exists. Choose a different database name.");
            using var cmd = new NpgsqlCommand($"CREATE DATABASE {Translator.Q(name)} TEMPLATE template0 ENCODING 'UTF8' LOCALE_PROVIDER icu ICU_LOCALE 'und' LOCALE 'C.UTF-8'", c);
            try { cmd.ExecuteNonQuery(); }
            catch (PostgresException)
            {
                cmd.CommandText = $"CREATE DATABASE {Translator.Q(name)} TEMPLATE template0 ENCODING 'UTF8'"; cmd.ExecuteNonQuery();
            }
        }
        EnsureHelpers(name);
    }

    static readonly HashSet<string> prepared = new();

    /// <summary>Creates, once per database, the objects the translation relies on.</summary>
    public static void EnsureHelpers(string pgDb)
    {
        lock (prepared)
        {
            if (prepared.Contains(pgDb)) return;
            using var c = new NpgsqlConnection(ConnString(pgDb)); c.Open();
            using var cmd = new NpgsqlCommand(HelperSql, c);
            cmd.ExecuteNonQuery();
            prepared.Add(pgDb);
        }
    }

    /// <summary>
    /// object_id here ignores its second argument, whereas SQL Server uses it to filter by object
    /// type. sys.objects lists only tables, views and key, unique and check constraints.
    /// datalength(text) always counts two bytes per character, as for nvarchar, even where SQL
    /// Server would count one byte per character for varchar.
    /// </summary>
    const string HelperSql = """
        SELECT pg_advisory_xact_lock(14330);
        CREATE SCHEMA IF NOT EXISTS dbo;
        DO $$ BEGIN
          IF to_regtype('public.mssql_bit') IS NULL THEN CREATE DOMAIN public.mssql_bit AS smallint CHECK (VALUE IN (0, 1)); END IF;
          IF to_regtype('public.mssql_tinyint') IS NULL THEN CREATE DOMAIN public.mssql_tinyint AS smallint CHECK (VALUE BETWEEN 0 AND 255); END IF;
          IF NOT EXISTS (SELECT 1 FROM pg_operator WHERE oprname = '+' AND oprleft = 'text'::regtype AND oprright = 'text'::regtype) THEN
            CREATE OPERATOR public.+ (LEFTARG = text, RIGHTARG = text, FUNCTION = textcat);
          END IF;
        END $$;
        CREATE SCHEMA IF NOT EXISTS "INFORMATION_SCHEMA";
        CREATE OR REPLACE VIEW "INFORMATION_SCHEMA"."TABLES" AS
          SELECT current_database()::text AS "TABLE_CATALOG", table_schema::text AS "TABLE_SCHEMA", table_name::text AS "TABLE_NAME",
                 (CASE table_type WHEN 'VIEW' THEN 'VIEW' ELSE 'BASE TABLE' END)::text AS "TABLE_TYPE"
          FROM information_schema.tables WHERE table_schema NOT IN ('pg_catalog', 'information_schema', 'INFORMATION_SCHEMA', 'sys');
        CREATE OR REPLACE VIEW "INFORMATION_SCHEMA"."COLUMNS" AS
          SELECT current_database()::text AS "TABLE_CATALOG", table_schema::text AS "TABLE_SCHEMA", table_name::text AS "TABLE_NAME",
                 column_name::text AS "COLUMN_NAME", ordinal_position::int AS "ORDINAL_POSITION", is_nullable::text AS "IS_NULLABLE",
                 (CASE WHEN domain_name = 'mssql_bit' THEN 'bit' WHEN domain_name = 'mssql_tinyint' THEN 'tinyint' ELSE data_type END)::text AS "DATA_TYPE"
          FROM information_schema.columns WHERE table_schema NOT IN ('pg_catalog', 'information_schema', 'INFORMATION_SCHEMA', 'sys');
        CREATE SCHEMA IF NOT EXISTS sys;
        CREATE OR REPLACE VIEW sys.objects AS
          SELECT c.oid::int AS object_id, c.relname::text AS name, c.relnamespace::int AS schema_id, 0 AS parent_object_id,
                 (CASE c.relkind WHEN 'v' THEN 'V' ELSE 'U' END)::text AS type
          FROM pg_class c WHERE c.relkind IN ('r', 'v', 'p')
          UNION ALL
          SELECT k.oid::int, k.conname::text, k.connamespace::int, k.conrelid::int,
                 (CASE k.contype WHEN 'f' THEN 'F' WHEN 'p' THEN 'PK' WHEN 'u' THEN 'UQ' ELSE 'C' END)::text
          FROM pg_constraint k WHERE k.contype IN ('f', 'p', 'u', 'c');
        CREATE OR REPLACE VIEW sys.tables AS SELECT * FROM sys.objects WHERE type = 'U';
        CREATE OR REPLACE VIEW sys.foreign_keys AS SELECT * FROM sys.objects WHERE type = 'F';
        CREATE OR REPLACE FUNCTION public.object_id(name text, kind text DEFAULT NULL) RETURNS int LANGUAGE sql STABLE AS $f$
          WITH p AS (SELECT string_agg(quote_ident(trim(both '[]"' from x)), '.' ORDER BY o) AS q,
                            (array_agg(trim(both '[]"' from x) ORDER BY o DESC))[1] AS last
                     FROM unnest(string_to_array(name, '.')) WITH ORDINALITY AS u(x, o) WHERE x <> '')
          SELECT COALESCE(to_regclass(p.q)::oid::int, (SELECT k.oid::int FROM pg_constraint k WHERE k.conname = p.last LIMIT 1)) FROM p
        $f$;
        CREATE OR REPLACE FUNCTION public.len(text) RETURNS int LANGUAGE sql IMMUTABLE AS $f$ SELECT length(rtrim($1, ' ')) $f$;
        CREATE OR REPLACE FUNCTION public.datalength(text) RETURNS int LANGUAGE sql IMMUTABLE AS $f$ SELECT 2 * length($1) $f$;
        CREATE OR REPLACE FUNCTION public.datalength(bytea) RETURNS int LANGUAGE sql IMMUTABLE AS $f$ SELECT length($1) $f$;
        CREATE OR REPLACE FUNCTION public.charindex(text, text, int DEFAULT 1) RETURNS int LANGUAGE sql IMMUTABLE AS $f$
          SELECT CASE WHEN p = 0 THEN 0 ELSE p + GREATEST($3, 1) - 1 END FROM strpos(substr($2, GREATEST($3, 1)), $1) AS p $f$;
        CREATE OR REPLACE FUNCTION public.mssql_datetime(t timestamp) RETURNS timestamp LANGUAGE sql IMMUTABLE AS $f$
          SELECT date_trunc('day', t) + round(extract(epoch FROM t - date_trunc('day', t)) * 300) / 300 * interval '1 second' $f$;
        CREATE OR REPLACE FUNCTION public.getutcdate() RETURNS timestamp LANGUAGE sql STABLE AS $f$ SELECT mssql_datetime(now() AT TIME ZONE 'UTC') $f$;
        CREATE OR REPLACE FUNCTION public.getdate() RETURNS timestamp LANGUAGE sql STABLE AS $f$ SELECT mssql_datetime(LOCALTIMESTAMP) $f$;
        CREATE OR REPLACE FUNCTION public.db_name() RETURNS text LANGUAGE sql STABLE AS $f$ SELECT current_database()::text $f$;
        CREATE OR REPLACE FUNCTION public.square(double precision) RETURNS double precision LANGUAGE sql IMMUTABLE AS $f$ SELECT $1 * $1 $f$;
        CREATE OR REPLACE FUNCTION public.round(double precision, int) RETURNS double precision LANGUAGE sql IMMUTABLE AS $f$ SELECT round($1::numeric, $2)::double precision $f$;
        CREATE OR REPLACE FUNCTION public.mssql_unit(p text) RETURNS text LANGUAGE sql IMMUTABLE AS $f$
          SELECT CASE lower(p) WHEN 'yy' THEN 'year' WHEN 'yyyy' THEN 'year' WHEN 'qq' THEN 'quarter' WHEN 'q' THEN 'quarter'
            WHEN 'mm' THEN 'month' WHEN 'm' THEN 'month' WHEN 'dy' THEN 'dayofyear' WHEN 'y' THEN 'dayofyear' WHEN 'dd' THEN 'day'
            WHEN 'd' THEN 'day' WHEN 'wk' THEN 'week' WHEN 'ww' THEN 'week' WHEN 'dw' THEN 'weekday' WHEN 'w' THEN 'weekday'
            WHEN 'hh' THEN 'hour' WHEN 'mi' THEN 'minute' WHEN 'n' THEN 'minute' WHEN 'ss' THEN 'second' WHEN 's' THEN 'second'
            WHEN 'ms' THEN 'millisecond' WHEN 'mcs' THEN 'microsecond' ELSE lower(p) END $f$;
        CREATE OR REPLACE FUNCTION public.dateadd(p text, n double precision, d timestamp) RETURNS timestamp LANGUAGE sql IMMUTABLE AS $f$
          SELECT d + trunc(n) * (CASE mssql_unit(p) WHEN 'year' THEN interval '1 year' WHEN 'quarter' THEN interval '3 months'
            WHEN 'month' THEN interval '1 month' WHEN 'week' THEN interval '1 week' WHEN 'hour' THEN interval '1 hour'
            WHEN 'minute' THEN interval '1 minute' WHEN 'second' THEN interval '1 second' WHEN 'millisecond' THEN interval '1 millisecond'
            WHEN 'microsecond' THEN interval '1 microsecond' ELSE interval '1 day' END) $f$;
        CREATE OR REPLACE FUNCTION public.datepart(p text, d timestamp) RETURNS int LANGUAGE sql IMMUTABLE AS $f$
          SELECT (CASE mssql_unit(p) WHEN 'year' THEN extract(year FROM d) WHEN 'quarter' THEN extract(quarter FROM d)
            WHEN 'month' THEN extract(month FROM d) WHEN 'dayofyear' THEN extract(doy FROM d) WHEN 'day' THEN extract(day FROM d)
            WHEN 'week' THEN floor((extract(doy FROM d) + extract(dow FROM date_trunc('year', d)) - 1) / 7) + 1
            WHEN 'weekday' THEN extract(dow FROM d) + 1 WHEN 'hour' THEN extract(hour FROM d) WHEN 'minute' THEN extract(minute FROM d)
            WHEN 'second' THEN floor(extract(second FROM d)) WHEN 'millisecond' THEN floor(extract(microseconds FROM d) / 1000) % 1000
            ELSE extract(microseconds FROM d) % 1000000 END)::int $f$;
        CREATE OR REPLACE FUNCTION public.datediff(p text, a timestamp, b timestamp) RETURNS int LANGUAGE sql IMMUTABLE AS $f$
          SELECT (CASE mssql_unit(p)
            WHEN 'year' THEN extract(year FROM b) - extract(year FROM a)
            WHEN 'quarter' THEN (extract(year FROM b) * 4 + extract(quarter FROM b)) - (extract(year FROM a) * 4 + extract(quarter FROM a))
            WHEN 'month' THEN (extract(year FROM b) * 12 + extract(month FROM b)) - (extract(year FROM a) * 12 + extract(month FROM a))
            WHEN 'week' THEN ((b::date - extract(dow FROM b)::int) - (a::date - extract(dow FROM a)::int)) / 7
            WHEN 'hour' THEN (extract(epoch FROM date_trunc('hour', b)) - extract(epoch FROM date_trunc('hour', a))) / 3600
            WHEN 'minute' THEN (extract(epoch FROM date_trunc('minute', b)) - extract(epoch FROM date_trunc('minute', a))) / 60
            WHEN 'second' THEN extract(epoch FROM date_trunc('second', b)) - extract(epoch FROM date_trunc('second', a))
            WHEN 'millisecond' THEN (extract(epoch FROM date_trunc('milliseconds', b)) - extract(epoch FROM date_trunc('milliseconds', a))) * 1000
            ELSE b::date - a::date END)::int $f$;
        CREATE OR REPLACE FUNCTION public.mssql_reseed(tbl text, col text) RETURNS void LANGUAGE plpgsql AS $f$
          DECLARE seq text := pg_get_serial_sequence(tbl, col); mx bigint; cur bigint; called bool;
          BEGIN
            IF seq IS NULL THEN RETURN; END IF;
            EXECUTE format('SELECT max(%I) FROM %s', col, tbl) INTO mx;
            IF mx IS NULL THEN RETURN; END IF;
            EXECUTE format('SELECT last_value, is_called FROM %s', seq) INTO cur, called;
            IF NOT called THEN cur := cur - 1; END IF;
            IF mx > cur THEN PERFORM setval(seq, mx); END IF;
          END $f$;
        """;
}
