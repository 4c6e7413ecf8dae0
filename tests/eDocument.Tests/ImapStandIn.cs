using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace eDocument.Tests
{
    /// <summary>
    /// Stands in for the IMAP server of the case mailbox: one account on 127.0.0.1 with an INBOX, serving the commands
    /// a mail client sends to read, flag and expunge its messages (IMAP4rev1 with UIDPLUS, no TLS).
    /// </summary>
    public sealed class ImapStandIn : IDisposable
    {
        private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
        private readonly string _user;
        private readonly string _password;
        private int _nextUid = 1;

        public ImapStandIn(string user, string password)
        {
            _user = user;
            _password = password;
            _listener.Start();
            Task.Run(Accept);
        }

        public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

        /// <summary>The INBOX: uid, flags and the message as sent.</summary>
        public List<(int Uid, HashSet<string> Flags, string Text)> Inbox { get; } = new List<(int, HashSet<string>, string)>();

        /// <summary>Set when a client logs out.</summary>
        public ManualResetEventSlim LoggedOut { get; } = new ManualResetEventSlim();

        public void Deliver(string from, string subject, string body)
        {
            string text = $"From: {from}\r\nTo: case@example.org\r\nSubject: {subject}\r\nDate: {DateTime.Now.ToUniversalTime():ddd, dd MMM yyyy HH:mm:ss} +0000\r\n" +
                          $"Message-ID: <{Guid.NewGuid():N}@example.org>\r\nMIME-Version: 1.0\r\nContent-Type: text/plain; charset=us-ascii\r\n\r\n{body}";
            lock (Inbox)
                Inbox.Add((_nextUid++, new HashSet<string>(), text));
        }

        public void Dispose()
        {
            _listener.Stop();
        }

        private async Task Accept()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = await _listener.AcceptTcpClientAsync().ConfigureAwait(false);
                }
                catch (Exception)
                {
                    return;
                }
                _ = Task.Run(() => Serve(client));
            }
        }

        private void Serve(TcpClient client)
        {
            using (client)
            using (NetworkStream stream = client.GetStream())
            {
                var reader = new StreamReader(stream, Encoding.ASCII);
                void send(string line)
                {
                    byte[] bytes = Encoding.ASCII.GetBytes(line + "\r\n");
                    stream.Write(bytes, 0, bytes.Length);
                }

                send("* OK [CAPABILITY IMAP4rev1 UIDPLUS] ready");
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    string[] parts = line.Split(new[] { ' ' }, 3);
                    string tag = parts[0];
                    string command = parts.Length > 1 ? parts[1].ToUpperInvariant() : string.Empty;
                    string arguments = parts.Length > 2 ? parts[2] : string.Empty;
                    bool byUid = command == "UID";
                    if (byUid)
                    {
                        string[] inner = arguments.Split(new[] { ' ' }, 2);
                        command = inner[0].ToUpperInvariant();
                        arguments = inner.Length > 1 ? inner[1] : string.Empty;
                    }

                    lock (Inbox)
                    {
                        switch (command)
                        {
                            case "CAPABILITY":
                                send("* CAPABILITY IMAP4rev1 UIDPLUS");
                                break;
                            case "LOGIN":
                                string[] credentials = Regex.Matches(arguments, "\"((?:[^\"\\\\]|\\\\.)*)\"|(\\S+)").Cast<Match>()
                                    .Select(m => m.Groups[1].Success ? Regex.Unescape(m.Groups[1].Value) : m.Groups[2].Value).ToArray();
                                if (credentials.Length != 2 || credentials[0] != _user || credentials[1] != _password)
                                {
                                    send(tag + " NO [AUTHENTICATIONFAILED] wrong user or password");
                                    continue;
                                }
                                break;
                            case "LIST":
                                send(arguments.EndsWith("\"\"") ? "* LIST (\\Noselect) \"/\" \"\"" : "* LIST (\\HasNoChildren) \"/\" INBOX");
                                break;
                            case "SELECT":
                            case "EXAMINE":
                                send("* FLAGS (\\Seen \\Deleted)");
                                send($"* {Inbox.Count} EXISTS");
                                send("* 0 RECENT");
                                send("* OK [UIDVALIDITY 1] uids valid");
                                send($"* OK [UIDNEXT {_nextUid}] next uid");
                                send(tag + " OK [READ-WRITE] selected");
                                continue;
                            case "FETCH":
                                foreach (int i in Select(arguments.Split(' ')[0], byUid))
                                {
                                    var message = Inbox[i];
                                    string items = arguments.ToUpperInvariant();
                                    if (items.Contains("BODY.PEEK[]") || items.Contains("BODY[]"))
                                    {
                                        byte[] bytes = Encoding.ASCII.GetBytes(message.Text);
                                        send($"* {i + 1} FETCH (UID {message.Uid} BODY[] {{{bytes.Length}}}");
                                        stream.Write(bytes, 0, bytes.Length);
                                        send(")");
                                    }
                                    else
                                    {
                                        send($"* {i + 1} FETCH (UID {message.Uid} FLAGS ({string.Join(" ", message.Flags)}) ENVELOPE {Envelope(message.Text)} BODYSTRUCTURE {BodyStructure(message.Text)})");
                                    }
                                }
                                break;
                            case "STORE":
                                string[] store = arguments.Split(new[] { ' ' }, 3);
                                foreach (int i in Select(store[0], byUid))
                                {
                                    foreach (string flag in store[2].Trim('(', ')').Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                                        Inbox[i].Flags.Add(flag);
                                    if (!store[1].ToUpperInvariant().EndsWith(".SILENT"))
                                        send($"* {i + 1} FETCH (UID {Inbox[i].Uid} FLAGS ({string.Join(" ", Inbox[i].Flags)}))");
                                }
                                break;
                            case "EXPUNGE":
                                foreach (int i in Select(byUid ? arguments : "1:*", true).Reverse().Where(i => Inbox[i].Flags.Contains("\\Deleted")).ToList())
                                {
                                    Inbox.RemoveAt(i);
                                    send($"* {i + 1} EXPUNGE");
                                }
                                break;
                            case "LOGOUT":
                                send("* BYE logging out");
                                send(tag + " OK logged out");
                                LoggedOut.Set();
                                return;
                            case "NOOP":
                            case "CHECK":
                                break;
                            default:
                                send(tag + " BAD unknown command");
                                continue;
                        }
                    }
                    send(tag + " OK done");
                }
            }
        }

        /// <summary>The indexes of the INBOX a sequence or uid set (e.g. "1:*", "2,4:5") names.</summary>
        private IEnumerable<int> Select(string set, bool byUid)
        {
            int last = byUid ? (Inbox.Count == 0 ? 0 : Inbox.Max(m => m.Uid)) : Inbox.Count;
            var numbers = new HashSet<int>();
            foreach (string range in set.Split(','))
            {
                string[] ends = range.Split(':');
                int from = ends[0] == "*" ? last : int.Parse(ends[0]);
                int to = ends.Length == 1 ? from : ends[1] == "*" ? last : int.Parse(ends[1]);
                for (int n = Math.Min(from, to); n <= Math.Max(from, to); n++)
                    numbers.Add(n);
            }
            return Enumerable.Range(0, Inbox.Count).Where(i => numbers.Contains(byUid ? Inbox[i].Uid : i + 1));
        }

        private static string Header(string text, string name)
        {
            Match match = Regex.Match(text, "^" + name + ": (.*)$", RegexOptions.Multiline | RegexOptions.IgnoreCase);
            return match.Success ? match.Groups[1].Value.TrimEnd('\r') : null;
        }

        private static string Quote(string value)
        {
            return value == null ? "NIL" : "\"" + value.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
        }

        private static string Address(string value)
        {
            Match match = Regex.Match(value ?? string.Empty, "^(?:(.*) )?<?([^@<]+)@([^>]+)>?$");
            return match.Success ? $"(({Quote(match.Groups[1].Success ? match.Groups[1].Value : null)} NIL {Quote(match.Groups[2].Value)} {Quote(match.Groups[3].Value)}))" : "NIL";
        }

        private static string Envelope(string text)
        {
            string from = Address(Header(text, "From"));
            return $"({Quote(Header(text, "Date"))} {Quote(Header(text, "Subject"))} {from} {from} {from} {Address(Header(text, "To"))} NIL NIL NIL {Quote(Header(text, "Message-ID"))})";
        }

        private static string BodyStructure(string text)
        {
            string body = text.Substring(text.IndexOf("\r\n\r\n", StringComparison.Ordinal) + 4);
            int lines = body.Split('\n').Length;
            return $"(\"TEXT\" \"PLAIN\" (\"CHARSET\" \"us-ascii\") NIL NIL \"7BIT\" {Encoding.ASCII.GetByteCount(body)} {lines})";
        }
    }
}
