// Stands in for the game's info server (GameManager.INFO_URL_ANDROID, UINotice): a small HTTP server on
// 127.0.0.1 that answers GET /info with the info line
//   yyyy-MM-dd HH:mm:ss@<version>@<update flag>@<image url>@<link>@...@<notices to show>
// from the current UTC time and its settings, and GET /notice/<image> with a blank PNG.
// Settings: <data folder>/infoserver.json if there is one, else stubs/Services/infoserver.json.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;

public static class InfoServer
{
    public sealed class Setting
    {
        public int Port = 18642;
        public string Version = "1.0.0";
        public int Update;                          // > 0: the client compares versions and asks to update
        public List<Notice> Notices = new();
        public string Show = "0";                   // "0" none, "-1" one at random, else 1-based indexes "1,2"
    }

    public sealed class Notice
    {
        public string Image;                        // served at /notice/<Image>
        public string Link;                         // opened when the notice is tapped
    }

    // What the server answers; tests may change it at any time.
    public static Setting Settings;

    private static HttpListener _listener;
    private static string _baseUrl;
    private static readonly Lazy<byte[]> _blankPng = new(() => BlankPng(600, 400));

    public static void Start(string dataDir)
    {
        if (_listener != null) return;
        if (Settings == null)
        {
            string own = Path.Combine(dataDir, "infoserver.json");
            string file = File.Exists(own) ? own : Path.Combine(UnityEngine.EngineHost.ProjectRoot, "stubs", "Services", "infoserver.json");
            Settings = JsonConvert.DeserializeObject<Setting>(File.ReadAllText(file));
        }
        _baseUrl = "http://127.0.0.1:" + Settings.Port;
        HttpListener listener = new HttpListener();
        listener.Prefixes.Add(_baseUrl + "/");
        try
        {
            listener.Start();
        }
        catch (HttpListenerException e)
        {
            Console.Error.WriteLine("[info server] cannot listen on {0}: {1}", _baseUrl, e.Message);
            return;
        }
        _listener = listener;
        new Thread(() => Serve(listener)) { IsBackground = true, Name = "InfoServer" }.Start();
        Console.Error.WriteLine("[info server] {0}/info", _baseUrl);
    }

    public static void Stop()
    {
        _listener?.Close();
        _listener = null;
    }

    public static string InfoLine()
    {
        Setting s = Settings;
        StringBuilder sb = new StringBuilder(DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture));
        sb.Append('@').Append(s.Version).Append('@').Append(s.Update);
        foreach (Notice notice in s.Notices) sb.Append('@').Append(_baseUrl).Append("/notice/").Append(notice.Image).Append('@').Append(notice.Link);
        return sb.Append('@').Append(s.Show).ToString();
    }

    private static void Serve(HttpListener listener)
    {
        while (true)
        {
            HttpListenerContext context;
            try
            {
                context = listener.GetContext();
            }
            catch (Exception) // closed by Stop
            {
                return;
            }
            string path = context.Request.Url.AbsolutePath;
            Console.Error.WriteLine("[info server] {0} {1}", context.Request.HttpMethod, path);
            HttpListenerResponse response = context.Response;
            byte[] body = Array.Empty<byte>();
            if (path == "/info")
            {
                body = Encoding.UTF8.GetBytes(InfoLine());
                response.ContentType = "text/plain; charset=utf-8";
            }
            else if (Settings.Notices.Any(n => path == "/notice/" + n.Image))
            {
                body = _blankPng.Value;
                response.ContentType = "image/png";
            }
            else response.StatusCode = 404;
            response.ContentLength64 = body.Length;
            response.OutputStream.Write(body);
            response.Close();
        }
    }

    // A white RGB PNG of the given size.
    private static byte[] BlankPng(int width, int height)
    {
        MemoryStream png = new MemoryStream();
        png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
        byte[] header = new byte[13];
        BinaryPrimitives.WriteInt32BigEndian(header, width);
        BinaryPrimitives.WriteInt32BigEndian(header.AsSpan(4), height);
        header[8] = 8;  // bits a sample
        header[9] = 2;  // RGB
        Chunk(png, "IHDR", header);
        MemoryStream pixels = new MemoryStream();
        using (ZLibStream zlib = new ZLibStream(pixels, CompressionLevel.Optimal, true))
        {
            byte[] row = new byte[1 + width * 3];
            Array.Fill(row, (byte)255, 1, width * 3);   // filter byte 0, then white
            for (int y = 0; y < height; y++) zlib.Write(row);
        }
        Chunk(png, "IDAT", pixels.ToArray());
        Chunk(png, "IEND", Array.Empty<byte>());
        return png.ToArray();
    }

    private static void Chunk(Stream png, string type, byte[] data)
    {
        byte[] typed = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
        uint crc = 0xFFFFFFFF;
        foreach (byte b in typed)
        {
            crc ^= b;
            for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
        }
        byte[] number = new byte[4];
        BinaryPrimitives.WriteInt32BigEndian(number, data.Length);
        png.Write(number);
        png.Write(typed);
        BinaryPrimitives.WriteUInt32BigEndian(number, ~crc);
        png.Write(number);
    }
}
