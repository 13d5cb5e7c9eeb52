using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using Xunit;

namespace SyleTo.Tests;

/// <summary>
/// Serves a temporary copy of the built SyleTo.Installation with start.sh on a free
/// loopback port, so that a test may remove or change one of its files.
/// </summary>
public sealed class SiteFixture : IDisposable
{
    public string Site { get; }
    readonly Process host;
    readonly HttpClient http = new(new HttpClientHandler { AllowAutoRedirect = false }) { Timeout = TimeSpan.FromSeconds(60) };

    public SiteFixture()
    {
        var root = AppContext.BaseDirectory;
        while (!File.Exists(Path.Combine(root, "start.sh"))) root = Path.GetDirectoryName(root)!;
        Site = Path.Combine(Path.GetTempPath(), "syleto-site-" + Guid.NewGuid().ToString("N"));
        Copy(Path.Combine(root, "SyleTo.Installation"), Site);

        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        http.BaseAddress = new Uri($"http://127.0.0.1:{port}/");
        host = Process.Start(new ProcessStartInfo("bash", new[] { Path.Combine(root, "start.sh"), port.ToString(), Site })
            { RedirectStandardOutput = true, RedirectStandardError = true })!;
        host.BeginOutputReadLine();
        host.BeginErrorReadLine();

        // The first request compiles the page.
        var until = DateTime.Now.AddSeconds(120);
        while (true)
        {
            try { if (Get("WebForm.aspx").StatusCode == HttpStatusCode.OK) break; }
            catch (HttpRequestException) { }
            if (DateTime.Now > until || host.HasExited) throw new InvalidOperationException("The site did not start.");
            Thread.Sleep(500);
        }
    }

    public HttpResponseMessage Get(string path) => http.GetAsync(path).GetAwaiter().GetResult();

    /// <summary>The text of WebForm.aspx with the given query.</summary>
    public string Page(string query = "")
    {
        var response = Get("WebForm.aspx" + query);
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        return response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
    }

    /// <summary>The text of WebForm.aspx while one file of the site is replaced, or removed when text is null.</summary>
    public string PageWith(string file, string? text, string query)
    {
        var path = Path.Combine(Site, file);
        var saved = File.ReadAllBytes(path);
        try
        {
            if (text == null) File.Delete(path); else File.WriteAllText(path, text);
            return Page(query);
        }
        finally { File.WriteAllBytes(path, saved); }
    }

    /// <summary>Whether a process on this machine holds the given file of the site open.</summary>
    public bool IsOpen(string file)
    {
        var path = Path.Combine(Site, file);
        foreach (var process in Directory.GetDirectories("/proc").Where(dir => char.IsDigit(Path.GetFileName(dir)[0])))
            try { if (Directory.GetFiles(process + "/fd").Any(fd => new FileInfo(fd).LinkTarget == path)) return true; }
            catch (IOException) { }
        return false;
    }

    static void Copy(string from, string to)
    {
        Directory.CreateDirectory(to);
        foreach (var file in Directory.GetFiles(from)) File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
        foreach (var dir in Directory.GetDirectories(from))
            if (Path.GetFileName(dir) != "obj") Copy(dir, Path.Combine(to, Path.GetFileName(dir)));
    }

    public void Dispose()
    {
        try { host.Kill(entireProcessTree: true); host.WaitForExit(10000); } catch (InvalidOperationException) { }
        http.Dispose();
        Directory.Delete(Site, true);
    }
}

[CollectionDefinition("Site")]
public class SiteCollection : ICollectionFixture<SiteFixture> { }
