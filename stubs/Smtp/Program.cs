// Stand-in for the SMTP server that the product's mail settings (EmailSetting: Host, Port, Login,
// Password, EnableSsl) point at. Automation.Foundation.Email and the interface's ConfigEmail page
// send through System.Net.Mail.SmtpClient with credentials; this program accepts that session on
// 127.0.0.1 and stores each message it receives as a file instead of relaying it. It carries only
// what that client uses: EHLO/HELO, AUTH PLAIN/LOGIN, MAIL, RCPT, DATA, RSET, NOOP, QUIT; no
// STARTTLS, so the product's EnableSsl has to stay false against it.
//
// Usage: Smtp PORT FOLDER [--login NAME --password SECRET]
//   PORT      TCP port on 127.0.0.1
//   FOLDER    where each message is stored as <utc yyyyMMdd-HHmmss-fff>-<n>.eml: the raw DATA
//             (dot-unstuffed) after the envelope lines X-Envelope-From (MAIL FROM, "<>" when
//             empty), one X-Envelope-To per RCPT TO, and X-Authenticated-User when AUTH was used
//   --login/--password  when given, AUTH must use them and MAIL requires AUTH; when not given,
//             any AUTH is accepted and none is required
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Stubs.Smtp
{
    /// <summary>
    /// Runs a loopback SMTP listener. Options.Parse checks the arguments once, and Main accepts
    /// clients forever, handing each to Serve on its own task. Each Session keeps its own HELO,
    /// AUTH and envelope state while reading commands through a LineReader. The only state shared
    /// between connections is Program's counter, which is incremented atomically so stored file
    /// names stay distinct.
    /// </summary>
    sealed class Options
    {
        public int Port;
        public string Folder;
        public string Login;
        public string Password;

        public bool CheckCredentials => Login != null;

        public static Options Parse(string[] args)
        {
            var o = new Options();
            var positional = new List<string>();
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--login": o.Login = Next(args, ref i); break;
                    case "--password": o.Password = Next(args, ref i); break;
                    default:
                        if (args[i].StartsWith("--")) throw new ArgumentException("unknown option " + args[i]);
                        positional.Add(args[i]);
                        break;
                }
            }
            if (positional.Count != 2 || !int.TryParse(positional[0], out o.Port) || o.Port <= 0 || o.Port > 65535)
                throw new ArgumentException("expected PORT FOLDER");
            if ((o.Login == null) != (o.Password == null))
                throw new ArgumentException("--login and --password go together");
            o.Folder = Path.GetFullPath(positional[1]);
            Directory.CreateDirectory(o.Folder);
            return o;
        }

        static string Next(string[] args, ref int i)
        {
            if (i + 1 >= args.Length) throw new ArgumentException(args[i] + " needs a value");
            return args[++i];
        }
    }

    static class Program
    {
        static int counter;

        static async Task<int> Main(string[] args)
        {
            Options options;
            try
            {
                options = Options.Parse(args);
            }
            catch (ArgumentException e)
            {
                Console.Error.WriteLine("Smtp: " + e.Message);
                Console.Error.WriteLine("usage: Smtp PORT FOLDER [--login NAME --password SECRET]");
                return 2;
            }

            var listener = new TcpListener(IPAddress.Loopback, options.Port);
            listener.Start();
            Log("listening on 127.0.0.1:" + options.Port + ", storing in " + options.Folder +
                (options.CheckCredentials ? ", AUTH required" : ""));
            while (true)
            {
                TcpClient client = await listener.AcceptTcpClientAsync();
                _ = Task.Run(() => Serve(client, options));
            }
        }

        static async Task Serve(TcpClient client, Options options)
        {
            string peer = client.Client.RemoteEndPoint?.ToString();
            try
            {
                using (client)
                {
                    client.NoDelay = true;
                    await new Session(client.GetStream(), options, peer).RunAsync();
                }
            }
            catch (Exception e) when (e is IOException || e is SocketException || e is OperationCanceledException)
            {
                Log(peer + " dropped: " + e.Message + (e.InnerException != null ? " (" + e.InnerException.Message + ")" : ""));
            }
            catch (Exception e)
            {
                Log(peer + " failed: " + e);
            }
        }

        public static string Store(string folder, byte[] content)
        {
            int n = Interlocked.Increment(ref counter);
            string name = DateTime.UtcNow.ToString("yyyyMMdd-HHmmss-fff") + "-" + n.ToString("D4") + ".eml";
            // Written under a hidden name first, so that a reader never sees half a message.
            string temp = Path.Combine(folder, "." + name + ".part");
            File.WriteAllBytes(temp, content);
            File.Move(temp, Path.Combine(folder, name));
            return name;
        }

        public static void Log(string text) => Console.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + text);
    }

    /// <summary>One SMTP conversation (RFC 5321, with AUTH of RFC 4954).</summary>
    sealed class Session
    {
        /// <summary>
        /// Lines up to 1 MiB are accepted, far above the 1000-octet text-line limit of RFC 5321. A
        /// longer line closes the connection with an IOException instead of getting an SMTP reply.
        /// </summary>
        const int MaxLine = 1 << 20;
        static readonly TimeSpan Idle = TimeSpan.FromMinutes(5);

        readonly Options options;
        readonly string peer;
        readonly Stream stream;
        readonly LineReader reader;

        string helo;
        string authUser;
        string mailFrom;
        readonly List<string> rcpts = new List<string>();

        public Session(Stream stream, Options options, string peer)
        {
            this.stream = stream;
            this.options = options;
            this.peer = peer;
            reader = new LineReader(stream, MaxLine);
        }

        public async Task RunAsync()
        {
            Program.Log(peer + " connected");
            await Reply("220 localhost ESMTP stand-in ready");
            while (true)
            {
                byte[] raw = await ReadLine();
                if (raw == null) { Program.Log(peer + " closed"); return; }
                string line = Encoding.UTF8.GetString(raw);
                int sp = line.IndexOf(' ');
                string verb = (sp < 0 ? line : line.Substring(0, sp)).ToUpperInvariant();
                string arg = sp < 0 ? "" : line.Substring(sp + 1).Trim();
                switch (verb)
                {
                    case "EHLO": await Ehlo(arg, true); break;
                    case "HELO": await Ehlo(arg, false); break;
                    case "AUTH": await Auth(arg); break;
                    case "MAIL": await Mail(arg); break;
                    case "RCPT": await Rcpt(arg); break;
                    case "DATA": await Data(); break;
                    case "RSET": ResetTransaction(); await Reply("250 2.0.0 Ok"); break;
                    case "NOOP": await Reply("250 2.0.0 Ok"); break;
                    case "QUIT": await Reply("221 2.0.0 Bye"); Program.Log(peer + " quit"); return;
                    default: await Reply("500 5.5.2 Command not recognized"); break;
                }
            }
        }

        async Task Ehlo(string arg, bool extended)
        {
            if (arg.Length == 0) { await Reply("501 5.5.4 Domain name required"); return; }
            helo = arg;
            ResetTransaction();
            if (!extended) { await Reply("250 localhost"); return; }
            // SmtpClient reads only the AUTH line, and authenticates only when it is there.
            await Write("250-localhost greets " + arg + "\r\n250 AUTH PLAIN LOGIN\r\n");
        }

        async Task Auth(string arg)
        {
            if (helo == null) { await Reply("503 5.5.1 EHLO first"); return; }
            if (authUser != null) { await Reply("503 5.5.1 Already authenticated"); return; }
            if (mailFrom != null) { await Reply("503 5.5.1 AUTH not allowed during a mail transaction"); return; }
            string[] parts = arg.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) { await Reply("501 5.5.4 Mechanism required"); return; }
            string mechanism = parts[0].ToUpperInvariant();
            string initial = parts.Length > 1 ? parts[1].Trim() : null;
            string user, password;
            if (mechanism == "PLAIN")
            {
                // authzid NUL authcid NUL passwd
                string response = initial == "=" ? "" : initial ?? await Challenge("");
                if (response == null) return;
                string decoded = Decode(response);
                string[] fields = decoded?.Split('\0');
                if (fields == null || fields.Length != 3) { await Reply("501 5.5.2 Malformed PLAIN response"); return; }
                // The authzid in fields[0] is ignored; only the user and password are checked.
                user = fields[1];
                password = fields[2];
            }
            else if (mechanism == "LOGIN")
            {
                string u = initial ?? await Challenge("Username:");
                if (u == null) return;
                user = Decode(u);
                if (user == null) { await Reply("501 5.5.2 Malformed LOGIN response"); return; }
                string p = await Challenge("Password:");
                if (p == null) return;
                password = Decode(p);
                if (password == null) { await Reply("501 5.5.2 Malformed LOGIN response"); return; }
            }
            else
            {
                await Reply("504 5.5.4 Unrecognized authentication mechanism");
                return;
            }
            if (options.CheckCredentials && (user != options.Login || password != options.Password))
            {
                Program.Log(peer + " AUTH " + mechanism + " refused for '" + user + "'");
                await Reply("535 5.7.8 Authentication credentials invalid");
                return;
            }
            authUser = user;
            Program.Log(peer + " AUTH " + mechanism + " as '" + user + "'");
            await Reply("235 2.7.0 Authentication successful");
        }

        /// <summary>Sends a 334 challenge and returns the client's base64 answer, or null when the client cancelled (the reply is then already sent).</summary>
        async Task<string> Challenge(string text)
        {
            await Reply("334 " + Convert.ToBase64String(Encoding.UTF8.GetBytes(text)));
            byte[] raw = await ReadLine();
            if (raw == null) throw new IOException("connection closed during AUTH");
            string answer = Encoding.Latin1.GetString(raw).Trim();
            if (answer == "*") { await Reply("501 5.7.0 Authentication cancelled"); return null; }
            return answer;
        }

        static string Decode(string base64)
        {
            try { return Encoding.UTF8.GetString(Convert.FromBase64String(base64)); }
            catch (FormatException) { return null; }
        }

        async Task Mail(string arg)
        {
            if (helo == null) { await Reply("503 5.5.1 EHLO first"); return; }
            if (options.CheckCredentials && authUser == null) { await Reply("530 5.7.0 Authentication required"); return; }
            if (mailFrom != null) { await Reply("503 5.5.1 Nested MAIL command"); return; }
            // Any parameters after the address, such as SIZE or BODY, are ignored rather than
            // checked or refused.
            string address = Path(arg, "FROM:");
            if (address == null) { await Reply("501 5.5.4 Syntax: MAIL FROM:<address>"); return; }
            mailFrom = address;
            await Reply("250 2.1.0 Ok");
        }

        async Task Rcpt(string arg)
        {
            if (mailFrom == null) { await Reply("503 5.5.1 MAIL first"); return; }
            string address = Path(arg, "TO:");
            if (string.IsNullOrEmpty(address)) { await Reply("501 5.5.4 Syntax: RCPT TO:<address>"); return; }
            // Any non-empty address is accepted without checking its form or domain. A repeated
            // address is kept, giving a second X-Envelope-To line.
            rcpts.Add(address);
            await Reply("250 2.1.5 Ok");
        }

        /// <summary>The address of "FROM:&lt;a@b&gt; params" (brackets optional), "" for the null path, null when malformed.</summary>
        static string Path(string arg, string keyword)
        {
            if (!arg.StartsWith(keyword, StringComparison.OrdinalIgnoreCase)) return null;
            string rest = arg.Substring(keyword.Length).TrimStart();
            if (rest.StartsWith("<"))
            {
                int end = rest.IndexOf('>');
                return end < 0 ? null : rest.Substring(1, end - 1).Trim();
            }
            int sp = rest.IndexOf(' ');
            string address = sp < 0 ? rest : rest.Substring(0, sp);
            return address.Length == 0 ? null : address;
        }

        async Task Data()
        {
            if (mailFrom == null) { await Reply("503 5.5.1 MAIL first"); return; }
            if (rcpts.Count == 0) { await Reply("554 5.5.1 No valid recipients"); return; }
            await Reply("354 End data with <CR><LF>.<CR><LF>");

            var message = new MemoryStream();
            void Header(string text) { byte[] b = Encoding.UTF8.GetBytes(text + "\r\n"); message.Write(b, 0, b.Length); }
            Header("X-Envelope-From: " + (mailFrom.Length == 0 ? "<>" : mailFrom));
            foreach (string r in rcpts) Header("X-Envelope-To: " + r);
            if (authUser != null) Header("X-Authenticated-User: " + authUser);

            while (true)
            {
                byte[] line = await ReadLine();
                if (line == null) throw new IOException("connection closed during DATA");
                if (line.Length == 1 && line[0] == (byte)'.') break;
                int skip = line.Length > 0 && line[0] == (byte)'.' ? 1 : 0;
                message.Write(line, skip, line.Length - skip);
                message.WriteByte((byte)'\r');
                message.WriteByte((byte)'\n');
            }
            string name = Program.Store(options.Folder, message.ToArray());
            Program.Log(peer + " stored " + name + " from <" + mailFrom + "> to " + string.Join(", ", rcpts.ConvertAll(r => "<" + r + ">")));
            ResetTransaction();
            await Reply("250 2.0.0 Ok: queued as " + name);
        }

        void ResetTransaction()
        {
            mailFrom = null;
            rcpts.Clear();
        }

        async Task<byte[]> ReadLine()
        {
            using var timeout = new CancellationTokenSource(Idle);
            return await reader.ReadLineAsync(timeout.Token);
        }

        Task Reply(string line) => Write(line + "\r\n");

        async Task Write(string text)
        {
            byte[] b = Encoding.ASCII.GetBytes(text);
            await stream.WriteAsync(b, 0, b.Length);
            await stream.FlushAsync();
        }
    }

    /// <summary>Reads CRLF-ended lines (a bare LF is taken too) as bytes, without the line end.</summary>
    sealed class LineReader
    {
        readonly Stream stream;
        readonly int maxLine;
        readonly byte[] buffer = new byte[16384];
        int start, end;

        public LineReader(Stream stream, int maxLine)
        {
            this.stream = stream;
            this.maxLine = maxLine;
        }

        /// <returns>The line, or null at end of stream.</returns>
        public async Task<byte[]> ReadLineAsync(CancellationToken token)
        {
            var line = new MemoryStream();
            while (true)
            {
                if (start == end)
                {
                    start = 0;
                    end = await stream.ReadAsync(buffer.AsMemory(0, buffer.Length), token);
                    if (end == 0) return line.Length > 0 ? line.ToArray() : null;
                }
                int lf = Array.IndexOf(buffer, (byte)'\n', start, end - start);
                if (lf < 0)
                {
                    line.Write(buffer, start, end - start);
                    start = end;
                    if (line.Length > maxLine) throw new IOException("line too long");
                    continue;
                }
                line.Write(buffer, start, lf - start);
                start = lf + 1;
                byte[] result = line.ToArray();
                if (result.Length > 0 && result[result.Length - 1] == (byte)'\r') Array.Resize(ref result, result.Length - 1);
                return result;
            }
        }
    }
}
