// Stand-in for the MonkeyCache package, which the registry does not serve: a barrel that keeps
// each entry as a JSON file, with its expiry, in one folder, so that it survives restarts.
using Newtonsoft.Json;
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace MonkeyCache
{
    public interface IBarrel
    {
        T Get<T>(string key);

        void Add<T>(string key, T data, TimeSpan expireIn);

        void Empty(params string[] key);
    }

    public class Barrel : IBarrel
    {
        private static Barrel current;

        private readonly string folder;

        /// <summary>
        /// Names the application's folder under the user's local application data.
        /// </summary>
        public static string ApplicationId { get; set; }

        /// <summary>
        /// The application's barrel; ApplicationId must be set first.
        /// </summary>
        public static IBarrel Current
        {
            get
            {
                if (string.IsNullOrEmpty(ApplicationId))
                {
                    throw new InvalidOperationException("Barrel.ApplicationId must be set before Barrel.Current is used.");
                }

                return current ??= new Barrel(Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify),
                    ApplicationId, "MonkeyCache"));
            }
        }

        public Barrel(string folder)
        {
            this.folder = folder;
        }

        /// <summary>
        /// A missing or expired entry reads as default(T).
        /// </summary>
        public T Get<T>(string key)
        {
            var path = PathOf(key);
            if (!File.Exists(path))
            {
                return default;
            }

            var entry = JsonConvert.DeserializeObject<Entry>(File.ReadAllText(path));
            if (entry.ExpiresUtc <= DateTime.UtcNow)
            {
                return default;
            }

            return JsonConvert.DeserializeObject<T>(entry.Contents);
        }

        public void Add<T>(string key, T data, TimeSpan expireIn)
        {
            Directory.CreateDirectory(folder);
            var entry = new Entry
            {
                Key = key,
                ExpiresUtc = DateTime.UtcNow.Add(expireIn),
                Contents = JsonConvert.SerializeObject(data)
            };
            // Written aside and moved into place, so that a reader never sees half an entry.
            var path = PathOf(key);
            var temporary = path + "." + Guid.NewGuid().ToString("N");
            File.WriteAllText(temporary, JsonConvert.SerializeObject(entry));
            File.Move(temporary, path, true);
        }

        public void Empty(params string[] key)
        {
            foreach (var k in key)
            {
                var path = PathOf(k);
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
            }
        }

        private string PathOf(string key)
        {
            var hash = SHA256.HashData(Encoding.UTF8.GetBytes(key));
            return Path.Combine(folder, Convert.ToHexString(hash) + ".json");
        }

        private class Entry
        {
            public string Key { get; set; }

            public DateTime ExpiresUtc { get; set; }

            public string Contents { get; set; }
        }
    }
}
