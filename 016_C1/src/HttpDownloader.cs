/*
 * Downloads the body of a URL synchronously into a MemoryStream, with optional default
 * credentials, a proxy and a timeout in milliseconds. Both public methods build a handler and an
 * HttpClient per call, run HttpDownloadAsync on the thread pool and block until it finishes. One
 * returns the stream or reports the exception through an out parameter; the other hands its result
 * to callbacks.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

internal class HttpDownloader
{
    /// <summary>
    /// On any failure this returns null and sets error; on success error is null. The stream's
    /// Position is left at the end of the copied bytes, so readers must rewind it first.
    /// </summary>
    public static Stream DownloadToStream(string uri, int timeout, bool useDefaultCredentials, WebProxy proxy, out Exception error)
    {
        MemoryStream stream;
        error = null;
        try
        {
            using (var httpClientHandler = new HttpClientHandler())
            {
                if (useDefaultCredentials)
                {
                    httpClientHandler.UseDefaultCredentials = true;
                }
                if (proxy != null)
                {
                    httpClientHandler.Proxy = proxy;
                }
                using (var client = new HttpClient(httpClientHandler))
                {
                    if (useDefaultCredentials)
                    {
                        client.DefaultRequestHeaders.Add("User-Agent", "Sample Web Client");
                    }
                    // Zero or a negative value keeps HttpClient's default timeout. An expired
                    // timeout surfaces as an exception that the catch below handles.
                    if (timeout > 0)
                    {
                        client.Timeout = TimeSpan.FromMilliseconds(timeout);
                    }
                    stream = new MemoryStream();
                    // Task.Run moves the async work to a pool thread without the caller's
                    // synchronization context, so blocking here does not hold a thread the
                    // continuations need. GetResult rethrows the original exception rather than an
                    // AggregateException.
                    Task.Run(() => HttpDownloadAsync(client, uri, stream)).GetAwaiter().GetResult();
                    return stream;
                }
            }
        }
        catch (Exception ex)
        {
            error = ex;
            return null;
        }
    }

    private static async Task HttpDownloadAsync(HttpClient client, string url, Stream targetStream)
    {
        // GetAsync does not throw for HTTP error statuses, so the body of an error response is
        // copied like any other.
        using (var response = await client.GetAsync(url))
        {
            using (var contentStream = await response.Content.ReadAsStreamAsync())
            {
                await contentStream.CopyToAsync(targetStream).ConfigureAwait(false);
            }
        }
    }

    public static void DownloadWithCallbacks(string uri, int timeout, bool useDefaultCredentials, WebProxy proxy, Action<MemoryStream> onCompleted, Action<Exception> onError)
    {
        try
        {
            using (var httpClientHandler = new HttpClientHandler())
            {
                if (useDefaultCredentials)
                {
                    httpClientHandler.Credentials = CredentialCache.DefaultCredentials;
                }
                if (proxy != null)
                {
                    httpClientHandler.Proxy = proxy;
                }

                using (var client = new HttpClient(httpClientHandler))
                {
                    if (useDefaultCredentials)
                    {
                        client.DefaultRequestHeaders.Add("User-Agent", "Sample Web Client");
                    }
                    if (timeout > 0)
                    {
                        client.Timeout = TimeSpan.FromMilliseconds(timeout);
                    }
                    MemoryStream stream = new MemoryStream();
                    Task.Run(() => HttpDownloadAsync(client, uri, stream)).GetAwaiter().GetResult();
                    stream.Position = 0;
                    // This call sits inside the try, so an exception thrown by onCompleted also
                    // reaches onError.
                    onCompleted(stream);
                }
            }
        }
        catch (Exception ex)
        {
            onError(ex);
        }
    }
}
