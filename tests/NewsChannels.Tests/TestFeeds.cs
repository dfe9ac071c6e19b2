using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NewsChannels.Tests
{
    public static class TestData
    {
        /// <summary>
        /// Preferences and Barrel.Current follow XDG_DATA_HOME: the tests keep them in a
        /// temporary folder.
        /// </summary>
        [ModuleInitializer]
        public static void UseTemporaryDataFolder()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", NewFolder());
        }

        public static string NewFolder()
        {
            // Format N gives 32 hex digits without dashes, a new name per call.
            var folder = Path.Combine(Path.GetTempPath(), "newschannels-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>
        /// An RSS 2.0 feed; each item is (guid, title, RFC 822 date, image url or null).
        /// </summary>
        public static string Rss(params (string Id, string Title, string Date, string Image)[] items) =>
            "<?xml version=\"1.0\"?><rss version=\"2.0\" xmlns:media=\"http://search.yahoo.com/mrss/\"><channel><title>Test</title>" +
            string.Concat(items.Select(i =>
                $"<item><title>{i.Title}</title><link>http://example.org/{i.Id}</link><guid>{i.Id}</guid>" +
                $"<pubDate>{i.Date}</pubDate><author>Ann</author><description>About {i.Title}</description>" +
                (i.Image == null ? "" : $"<media:content url=\"{i.Image}\" medium=\"image\"/>") + "</item>")) +
            "</channel></rss>";

        public static string Atom(params (string Id, string Title, string Date)[] entries) =>
            "<?xml version=\"1.0\"?><feed xmlns=\"http://www.w3.org/2005/Atom\" xmlns:media=\"http://search.yahoo.com/mrss/\"><title>Test</title>" +
            string.Concat(entries.Select(e =>
                $"<entry><title>{e.Title}</title><link rel=\"alternate\" href=\"http://example.org/{e.Id}\"/><id>{e.Id}</id>" +
                $"<updated>{e.Date}</updated><author><name>Bob</name></author><summary>About {e.Title}</summary>" +
                $"<media:thumbnail url=\"http://example.org/{e.Id}.jpg\"/></entry>")) +
            "</feed>";

        public static int FreePort()
        {
            // Port 0 lets the system pick an unused port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            // Released at once, so nothing listens there until someone binds it.
            listener.Stop();
            return port;
        }
    }

    /// <summary>
    /// Serves the texts put under a path, on 127.0.0.1.
    /// </summary>
    public sealed class FeedServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly ConcurrentDictionary<string, string> texts = new ConcurrentDictionary<string, string>();

        public FeedServer()
        {
            // HttpListener prefixes must end with a slash.
            BaseUrl = $"http://127.0.0.1:{TestData.FreePort()}/";
            listener.Prefixes.Add(BaseUrl);
            listener.Start();
            // Served in the background so the constructor returns at once.
            Task.Run(Serve);
        }

        public string BaseUrl { get; }

        public string Put(string path, string text)
        {
            // Putting the same path again replaces the text, so a feed can change between fetches.
            texts[path] = text;
            return BaseUrl + path;
        }

        public void Dispose() => listener.Close();

        private async Task Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    // Close makes this throw, which ends the loop.
                    context = await listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }

                // Keys are stored without the leading slash; an unknown path gets 404 and an empty
                // body.
                var found = texts.TryGetValue(context.Request.Url.AbsolutePath.TrimStart('/'), out var text);
                context.Response.StatusCode = found ? 200 : 404;
                var bytes = Encoding.UTF8.GetBytes(text ?? "");
                await context.Response.OutputStream.WriteAsync(bytes);
                context.Response.Close();
            }
        }
    }
}
