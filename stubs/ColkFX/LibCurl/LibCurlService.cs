// Stand-in for the outside UI kit's libcurl service (ColkFx.LibCurl): HTTP through the framework's HttpClient.
using System;
using System.IO;
using System.Net.Http;
using System.Threading;

namespace ColkFx.LibCurl
{
    public class LibCurlService
    {
        private static readonly Lazy<LibCurlService> _instance = new Lazy<LibCurlService>(() => new LibCurlService());
        public static LibCurlService Instance => _instance.Value;

        private readonly HttpClient _client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };

        /// <summary>Body of a successful GET in <paramref name="result"/>; on any failure false and "".</summary>
        public bool HttpGet(string url, int timeoutSeconds, out string result)
        {
            result = "";
            try
            {
                using (var cts = new CancellationTokenSource(TimeSpan.FromSeconds(timeoutSeconds)))
                using (var response = _client.GetAsync(url, cts.Token).GetAwaiter().GetResult())
                {
                    if (!response.IsSuccessStatusCode)
                        return false;
                    result = response.Content.ReadAsStringAsync(cts.Token).GetAwaiter().GetResult();
                    return true;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>Saves the body of a successful GET to <paramref name="path"/>; a failed download leaves no file.</summary>
        public bool HttpDownFile(string url, int timeoutSeconds, string path)
        {
            bool created = false;
            try
            {
                using (var cts = new CancellationTokenSource(TimeSpan.FromSeconds(timeoutSeconds)))
                using (var response = _client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead, cts.Token).GetAwaiter().GetResult())
                {
                    if (!response.IsSuccessStatusCode)
                        return false;
                    using (var body = response.Content.ReadAsStreamAsync(cts.Token).GetAwaiter().GetResult())
                    using (var file = new FileStream(path, FileMode.Create))
                    {
                        created = true;
                        body.CopyToAsync(file, cts.Token).GetAwaiter().GetResult();
                    }
                    return true;
                }
            }
            catch
            {
                if (created)
                    try { File.Delete(path); } catch { }
                return false;
            }
        }
    }
}
