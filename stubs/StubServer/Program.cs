// Stand-in for the journal sites and for the cataloguing service, on one port of 127.0.0.1.
// - Journal sites: the program reaches this server as its web proxy (http_proxy). The page for
//   http(s)://HOST/PATH?QUERY is the file HOST/PATH?QUERY in the pages folder (a path ending in /
//   reads index.html there); no file gives 404. https arrives as CONNECT and is answered over TLS
//   with a certificate for the host, signed by the CA in the data folder (ca.pem), which Mono
//   trusts after `cert-sync --user ca.pem`.
// - Cataloguing service: GET /storm/getgui issues a new id; POST /data/submit stores a record whose
//   gui was issued and not yet used, one JSON line a record in records.jsonl of the data folder.
// Usage: StubServer PAGES_DIR DATA_DIR [PORT=8905]
using System.Collections.Concurrent;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json;

string pages = Path.GetFullPath(args[0]);
string data = Path.GetFullPath(args[1]);
int port = args.Length > 2 ? int.Parse(args[2]) : 8905;
Directory.CreateDirectory(data);
string records = Path.Combine(data, "records.jsonl");
var ca = LoadOrMakeCa(data);
var leaves = new ConcurrentDictionary<string, X509Certificate2>();
var issued = new ConcurrentDictionary<string, bool>();   // gui -> used
object writeLock = new object();

var listener = new TcpListener(IPAddress.Loopback, port);
listener.Start();
Console.WriteLine($"listening on 127.0.0.1:{port}, pages {pages}, records {records}");
while (true)
{
    var client = await listener.AcceptTcpClientAsync();
    _ = Task.Run(() => Handle(client));
}

async Task Handle(TcpClient client)
{
    using (client)
    {
        try
        {
            Stream stream = client.GetStream();
            var (method, target, body) = await ReadRequest(stream);
            if (method == null) return;
            if (method == "CONNECT")
            {
                string host = target.Split(':')[0];
                await Write(stream, "HTTP/1.1 200 Connection established\r\n\r\n");
                var ssl = new SslStream(stream);
                await ssl.AuthenticateAsServerAsync(leaves.GetOrAdd(host, MakeLeaf));
                (method, target, body) = await ReadRequest(ssl);
                if (method != null) await Respond(ssl, Page(host, target));
                ssl.Dispose();
            }
            else if (target.StartsWith("http://"))
            {
                var uri = new Uri(target);
                // A plain-http request addressed to a loopback host goes to the cataloguing
                // handler, and any other host goes to the pages folder. One port thus stands in
                // for both, where the real journal sites and the real service are separate hosts.
                await Respond(stream, uri.IsLoopback ? Service(method, uri.PathAndQuery, body) : Page(uri.Host, uri.PathAndQuery));
            }
            else
                await Respond(stream, Service(method, target, body));
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex.Message);
        }
    }
}

(int, string) Page(string host, string pathAndQuery)
{
    string rel = Uri.UnescapeDataString(pathAndQuery.TrimStart('/'));
    if (rel == "" || rel.EndsWith("/")) rel += "index.html";
    string file = Path.GetFullPath(Path.Combine(pages, host, rel));
    Console.WriteLine($"page {host}/{rel}");
    if (!file.StartsWith(pages) || !File.Exists(file)) return (404, "not found");
    return (200, File.ReadAllText(file));
}

(int, string) Service(string method, string pathAndQuery, string body)
{
    string path = pathAndQuery.Split('?')[0];
    if (method == "GET" && path == "/storm/getgui")
    {
        string gui = Guid.NewGuid().ToString("N");
        issued[gui] = false;
        return (200, gui);
    }
    if (method == "POST" && path == "/data/submit")
    {
        string reason;
        try
        {
            using var doc = JsonDocument.Parse(body);
            string gui = doc.RootElement.TryGetProperty("gui", out var g) ? g.GetString() : null;
            if (gui == null || !issued.ContainsKey(gui)) reason = "unknown gui";
            else if (!issued.TryUpdate(gui, true, false)) reason = "gui already used";
            else
            {
                lock (writeLock) File.AppendAllText(records, doc.RootElement.GetRawText() + "\n");
                return (200, JsonSerializer.Serialize(new { @object = "ok", flag = true }));
            }
        }
        catch (JsonException ex) { reason = "bad json: " + ex.Message; }
        return (200, JsonSerializer.Serialize(new { @object = reason, flag = false }));
    }
    return (404, "not found");
}

async Task<(string, string, string)> ReadRequest(Stream stream)
{
    var head = new List<byte>();
    var one = new byte[1];
    while (!(head.Count >= 4 && head[^4] == '\r' && head[^3] == '\n' && head[^2] == '\r' && head[^1] == '\n'))
    {
        if (await stream.ReadAsync(one, 0, 1) == 0) return (null, null, null);
        head.Add(one[0]);
    }
    var lines = Encoding.ASCII.GetString(head.ToArray()).Split("\r\n", StringSplitOptions.RemoveEmptyEntries);
    var parts = lines[0].Split(' ');
    var headers = lines.Skip(1).Select(l => l.Split(':', 2)).ToDictionary(p => p[0].Trim().ToLowerInvariant(), p => p[1].Trim());
    var body = new byte[headers.TryGetValue("content-length", out var len) ? int.Parse(len) : 0];
    for (int read = 0; read < body.Length;)
    {
        int n = await stream.ReadAsync(body, read, body.Length - read);
        if (n == 0) break;
        read += n;
    }
    return (parts[0], parts[1], Encoding.UTF8.GetString(body));
}

async Task Respond(Stream stream, (int status, string text) r)
{
    byte[] body = Encoding.UTF8.GetBytes(r.text);
    string type = r.text.StartsWith("{") ? "application/json" : "text/html";
    await Write(stream, $"HTTP/1.1 {r.status} {(r.status == 200 ? "OK" : "Not Found")}\r\nContent-Type: {type}; charset=utf-8\r\nContent-Length: {body.Length}\r\nConnection: close\r\n\r\n");
    await stream.WriteAsync(body);
    await stream.FlushAsync();
}

async Task Write(Stream stream, string text)
{
    await stream.WriteAsync(Encoding.ASCII.GetBytes(text));
    await stream.FlushAsync();
}

X509Certificate2 LoadOrMakeCa(string dir)
{
    string cert = Path.Combine(dir, "ca.pem"), key = Path.Combine(dir, "ca.key");
    if (!File.Exists(cert) || !File.Exists(key))
    {
        using var rsa = RSA.Create(2048);
        var req = new CertificateRequest("CN=Journal sites stand-in CA " + Guid.NewGuid().ToString("N")[..8], rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        req.CertificateExtensions.Add(new X509BasicConstraintsExtension(true, false, 0, true));
        req.CertificateExtensions.Add(new X509KeyUsageExtension(X509KeyUsageFlags.KeyCertSign | X509KeyUsageFlags.CrlSign, true));
        req.CertificateExtensions.Add(new X509SubjectKeyIdentifierExtension(req.PublicKey, false));
        using var made = req.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(10));
        File.WriteAllText(cert, made.ExportCertificatePem());
        File.WriteAllText(key, rsa.ExportRSAPrivateKeyPem());
    }
    return X509Certificate2.CreateFromPemFile(cert, key);
}

X509Certificate2 MakeLeaf(string host)
{
    using var rsa = RSA.Create(2048);
    var req = new CertificateRequest("CN=" + host, rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
    var san = new SubjectAlternativeNameBuilder();
    san.AddDnsName(host);
    req.CertificateExtensions.Add(san.Build());
    req.CertificateExtensions.Add(new X509BasicConstraintsExtension(false, false, 0, false));
    req.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(new OidCollection { new Oid("1.3.6.1.5.5.7.3.1") }, false));
    req.CertificateExtensions.Add(X509AuthorityKeyIdentifierExtension.CreateFromCertificate(ca, true, false));
    var serial = RandomNumberGenerator.GetBytes(12);
    using var leaf = req.Create(ca, DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(1), serial);
    using var withKey = leaf.CopyWithPrivateKey(rsa);
    return X509CertificateLoader.LoadPkcs12(withKey.Export(X509ContentType.Pfx), null);
}
