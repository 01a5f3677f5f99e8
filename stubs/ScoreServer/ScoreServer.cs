// Stand-in for the game's score server: a small HTTP server on 127.0.0.1. POST
// /bia_submitscore.php stores a LeaderboardEntry; POST /bia_requestleaderboard.php with {type,count}
// answers that type's entries as a JSON array, best score first, at most 15. The game reaches it
// through http_proxy, so a request line may carry the full address.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

public class ScoreServer
{
    public class Entry
    {
        public int type { get; set; }
        public string username { get; set; }
        public int score { get; set; }
        public int stage { get; set; }
        public int wave { get; set; }
        public int boss { get; set; }
    }

    private readonly List<Entry> entries = new List<Entry>();
    private readonly TcpListener listener;

    public int Port { get { return ((IPEndPoint)listener.LocalEndpoint).Port; } }

    public ScoreServer(int port)
    {
        listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Task.Run(Accept);
    }

    public static void Main(string[] args)
    {
        ScoreServer server = new ScoreServer(args.Length > 0 ? int.Parse(args[0]) : 8080);
        Console.WriteLine("Score server on 127.0.0.1:" + server.Port);
        Task.Delay(-1).Wait();
    }

    private async Task Accept()
    {
        while (true)
        {
            TcpClient client = await listener.AcceptTcpClientAsync();
            _ = Task.Run(() => Serve(client));
        }
    }

    private void Serve(TcpClient client)
    {
        using (client)
        using (NetworkStream stream = client.GetStream())
        {
            string[] request = ReadLine(stream).Split(' ');
            int length = 0;
            for (string header = ReadLine(stream); header != ""; header = ReadLine(stream))
            {
                if (header.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase)) length = int.Parse(header.Substring(15).Trim());
            }
            byte[] body = new byte[length];
            for (int read = 0; read < length;) read += stream.Read(body, read, length - read);

            string path = request.Length > 1 ? request[1] : "";
            string status = "200 OK", answer;
            try { answer = Handle(path.Substring(path.LastIndexOf('/') + 1), Encoding.UTF8.GetString(body)); }
            catch (Exception e) when (e is JsonException || e is KeyNotFoundException) { status = "400 Bad Request"; answer = e.Message; }
            if (answer == null) { status = "404 Not Found"; answer = ""; }

            byte[] bytes = Encoding.UTF8.GetBytes(answer);
            byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 " + status + "\r\nContent-Type: application/json\r\nContent-Length: " + bytes.Length + "\r\nConnection: close\r\n\r\n");
            stream.Write(head, 0, head.Length);
            stream.Write(bytes, 0, bytes.Length);
        }
    }

    private string Handle(string page, string body)
    {
        if (page == "bia_submitscore.php")
        {
            Entry entry = JsonSerializer.Deserialize<Entry>(body);
            lock (entries) entries.Add(entry);
            return "ok";
        }
        if (page == "bia_requestleaderboard.php")
        {
            int type = JsonDocument.Parse(body).RootElement.GetProperty("type").GetInt32();
            lock (entries) return JsonSerializer.Serialize(entries.Where(e => e.type == type).OrderByDescending(e => e.score).Take(15));
        }
        return null;
    }

    private static string ReadLine(Stream stream)
    {
        StringBuilder line = new StringBuilder();
        for (int b = stream.ReadByte(); b != -1 && b != '\n'; b = stream.ReadByte())
        {
            if (b != '\r') line.Append((char)b);
        }
        return line.ToString();
    }
}
