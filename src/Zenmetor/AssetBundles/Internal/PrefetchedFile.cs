/*
 * Downloads one remote file over HTTP on background threads into a per-file folder under the
 * temporary cache, then verifies it before reporting it ready. Prefetch starts a thread that
 * issues a GET. The response callback sizes the local file and starts chained reads, and each read
 * callback buffers packets and writes them to disk. When the stream ends, MakeSure checks the
 * length and any MD5 or ETag. A watchdog thread shares the Download object, guarded by
 * watchdogLock, and flags a timeout when no callback arrives in time. Callers poll result and
 * progress, read localURL once Ready, and call Dismiss to delete the folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Threading;
using Debug = UnityEngine.Debug;

namespace Zenmetor.AssetBundles.Internal
{
  public class PrefetchedFile
  {
    /// <summary>
    /// Lifecycle states written to result, which is read from other threads. Prefetching, Checking
    /// and Ready come from the normal path, Timeout comes from the watchdog, and the rest come from
    /// DispatchException or MakeSure.
    /// </summary>
    public enum Result
    {
      Unknown                 = 0,
      Prefetching             = 1,
      Timeout                 = 2,
      NotAvailableOnline      = 3,
      NoFreeSpace             = 4,
      BadInternetConnection   = 5,
      Checking                = 6,
      WrongChecksum           = 7,
      Ready                   = 8
    }

    private const int PACKET_SIZE = 1448; // MTU - TCP/IP Header
    private const int BUFFER_SIZE = 65536;

    /// <summary>
    /// Slashes are normalized to forward slashes and any trailing slash is trimmed, so later path
    /// joins with "/" give exactly one separator.
    /// </summary>
    private static readonly string AGGREGATED_DIRECTORY = Path.Combine(StorageManager.TemporaryCachePath, "INTERMEDIATEASSETBUNDLESCACHE").Replace('\\', '/').TrimEnd(new char[] { '/' });

    private class Logger : LoggerSingleton<Logger> { public Logger() { SetLoggerName("Package.AssetBundles.DownloadManager.PrefetchedFile"); } }

    /// <summary>
    /// Each field keeps its zero or null default when the response lacks that header. Later checks
    /// treat zero or null as "not provided".
    /// </summary>
    private class Headers
    {
      public int    statusCode          = 0;
      public string entityTag           = null;
      public long   contentLength       = 0;
      public string contentMD5          = null;
      public string server              = null;
    }

    /// <summary>
    /// Holds the state of one download attempt. The response and read callbacks share it with the
    /// watchdog thread. The watchdog fields are read and written only under watchdogLock.
    /// </summary>
    private class Download
    {
      public byte[]     packet                      = null;
      public int        packetSize                  = 0;
      /// <summary>
      /// Counts the bytes received from the network, which drives progress.
      /// </summary>
      public int        aggregatedPacketSize        = 0;
      public byte[]     buffer                      = null;
      public int        bufferSize                  = 0;
      /// <summary>
      /// Counts the bytes actually written to the file. MakeSure compares this against
      /// Content-Length.
      /// </summary>
      public int        aggregatedBufferSize        = 0;
      public HttpWebRequest   httpWebRequest        = null;
      public HttpWebResponse  httpWebResponse       = null;
      public Headers    headers                     = null;
      public FileStream fileStream                  = null;
      public Stream     httpWebResponseStream       = null;
      public Object     watchdogLock                = new Object();
      public bool       watchdogFiredTimeout        = false;
      public bool       watchdogShouldBeFinished    = false;
      public bool       watchdogShouldBeSuspended   = false;
      /// <summary>
      /// Milliseconds since the last network callback. Every response or read callback resets it to
      /// 0.
      /// </summary>
      public int        watchdogTimeout             = 0;

      public Download() 
      {
        packet = new byte[PACKET_SIZE];
        buffer = new byte[BUFFER_SIZE];
      }
    }

    public string remoteURL
    {
      get;
      private set;
    }

    public string localURL
    {
      get { return string.Format("file://{0}", localPartFilename); }
    }

    public int timeout
    {
      get;
      private set;
    }

    public int segmentCount
    {
      get;
      private set;
    }

    public int retryCount
    {
      get;
      private set;
    }

    /// <summary>
    /// Computed as the fraction of received bytes over the Content-Length header, read without
    /// taking the lock. For example, 724 bytes of a 1448-byte body gives 0.5. It stays 0 before
    /// headers arrive, or when the length is missing or zero.
    /// </summary>
    public float progress
    {
      get 
      {
        float progress = 0f;
        Download download = downloadForProgress;
        if (download != null)
        {
          Headers headers = download.headers;
          int aggregatedPacketSize = download.aggregatedPacketSize;
          if (headers != null)
          {
            long contentLength = headers.contentLength;
            if (contentLength > 0)
            {
              progress = aggregatedPacketSize / (float)contentLength;
            }
          }
        }
        return progress; 
      }
    }

    public PrefetchedFile.Result result
    {
      get;
      private set;
    }

    private string localFilenameOnly
    {
      get;
      set;
    }

    private string localDirectory
    {
      // Derives a per-file folder by replacing dots with underscores. For "b.bundle" the folder is
      // AGGREGATED_DIRECTORY/b_bundle, and localPartFilename becomes .../b_bundle/b.bundle.
      get { return Path.Combine(AGGREGATED_DIRECTORY, Path.GetFileName(localFilenameOnly).Replace('.', '_')).Replace('\\', '/').TrimEnd(new char[] { '/' }); }
    }

    private string localPartFilename
    {
      get { return string.Format("{0}/{1}", localDirectory, localFilenameOnly); }
    }

    private Download downloadForProgress
    {
      get;
      set;
    }

    public PrefetchedFile(string url, int timeout, string filename)
    {
      remoteURL = url;
      this.timeout = timeout;
      segmentCount = 1;
      retryCount = 0;
      // Without an explicit filename, the last path segment of the URL is used with any query
      // removed. For example, "a/b.bundle?v=3" gives "b.bundle".
      localFilenameOnly = filename != null ? filename : Path.GetFileName(url.Contains("?") ? url.Remove(url.IndexOf("?")) : url);
      result = Result.Unknown;
    }

    /// <summary>
    /// Sets Prefetching before the thread starts, so callers never see Unknown after calling this.
    /// The whole download then runs off the calling thread.
    /// </summary>
    public void Prefetch()
    {
      result = Result.Prefetching;

      Thread thread = new Thread(new ThreadStart(Start));
      thread.IsBackground = true;
      thread.Start();
    }

    /// <summary>
    /// Deletes the per-file folder and everything in it. It returns false and only logs when
    /// deletion throws, for instance when the folder does not exist yet.
    /// </summary>
    public bool Dismiss()
    {
      bool dismissed = false;
      try
      {
        Directory.Delete(localDirectory, true);
        dismissed = true;
      }
      catch (Exception exception)
      {
        Logger.Warn("Dismiss - Caught exception:\n\n{0}\n\n", exception.ToString());
      }
      return dismissed;
    }

    private void Start()
    {
      StartGetBody();
    }

    private HttpWebRequest CreateHttpWebRequest()
    {
      try
      {
        // Redirects are not followed automatically, so a 3xx answer reaches GetBodyResponse as an
        // unsupported status rather than being fetched elsewhere.
        WebRequest webRequest = WebRequest.Create(remoteURL);
        if (webRequest is HttpWebRequest)
        {
          HttpWebRequest httpWebRequest = (HttpWebRequest)webRequest;
          httpWebRequest.AllowAutoRedirect = false;
          httpWebRequest.KeepAlive = false;
          return httpWebRequest;
        }
        else
        {
          string message = string.Format("{0} does not implement request for header to \"{1}\" by use of {2}", GetType().Name, remoteURL, webRequest.GetType().Name);
          Assertion.Fail(message);
          throw new NotImplementedException(message);
        }
      }
      catch (Exception exception)
      {
        // Rethrows every exception after the check, so the caller's catch still turns it into a
        // result.
        Assertion.Check(!(exception is NotSupportedException), "CreateHttpWebRequest - Implementation required for System.Net.WebRequest was stripped out of the code"); // only exception expected
        throw;
      }
    }

    private Headers GetResponseHeaders(HttpWebResponse httpWebResponse)
    {
      Headers headers = new Headers();
      if (httpWebResponse != null)
      {
        try { headers.statusCode = (int)httpWebResponse.StatusCode; } catch {}
        try { headers.entityTag = httpWebResponse.Headers[HttpResponseHeader.ETag]; } catch {}
        // A missing Content-Length makes long.Parse throw. The empty catch then leaves
        // contentLength at 0, which switches off pre-sizing, progress and the length check.
        try { headers.contentLength = long.Parse(httpWebResponse.Headers[HttpResponseHeader.ContentLength]); } catch {}
        try { headers.contentMD5 = httpWebResponse.Headers[HttpResponseHeader.ContentMd5]; } catch {}
        try { headers.server = httpWebResponse.Headers[HttpResponseHeader.Server]; } catch {}
      }
      return headers;
    }

    private void DispatchException(Download download, Exception exception)
    {
      // Maps a failure to a final result. Order of precedence: a fired watchdog gives
      // BadInternetConnection; no exception (a non-success status or a timeout noticed in a
      // callback) gives NotAvailableOnline; an IOException without an inner exception gives
      // NoFreeSpace; anything else gives BadInternetConnection.
      PrefetchedFile.Result result = PrefetchedFile.Result.Unknown;
      if (download != null)
      {
        lock (download.watchdogLock)
        {
          // Stops the watchdog thread first, so it cannot fire a timeout while the streams are
          // being torn down.
          download.watchdogShouldBeFinished = true;
        }

        // The file stream is closed before the folder is deleted below, because an open handle
        // could make the delete fail.
        if (download.fileStream != null)
        {
          try
          {
            download.fileStream.Close();
          }
          catch (Exception closeException)
          {
            Logger.Error("DispatchException - While closing file stream caught exception:\n\n{0}\n\n", closeException.ToString());
          }
        }
        
        if (download.httpWebResponseStream != null)
        {
          try
          {
            download.httpWebResponseStream.Close();
          }
          catch (Exception closeException)
          {
            Logger.Warn("DispatchException - While closing response stream caught exception:\n\n{0}\n\n", closeException.ToString());
          }
        }

        if (download.httpWebResponse != null)
        {
          try
          {
            download.httpWebResponse.Close();
          }
          catch (Exception closeException)
          {
            Logger.Warn("DispatchException - While closing response caught exception:\n\n{0}\n\n", closeException.ToString());
          }
        }

        // Overrides the Timeout value the watchdog already stored, so a timed-out attempt ends as
        // BadInternetConnection.
        if (download.watchdogFiredTimeout)
        {
          result = Result.BadInternetConnection;
        }
      }

      // Partial data is always discarded on failure, so localURL never points at a half-written
      // file after an error.
      Dismiss();

      if (result == Result.Unknown)
      {
        if (exception == null)
        {
          result = Result.NotAvailableOnline;
        }
        else if (exception is IOException && exception.InnerException == null)
        {
          result = Result.NoFreeSpace;
        }
        else
        {
          result = Result.BadInternetConnection;
        }
      }

      this.result = result;
    }

    private void MaintainWatchdog(object state)
    {
      Assertion.Check(state is Download, "MaintainWatchdog - Parameter is of wrong type");
      Download download = (Download)state;    
      // Every 500 ms tick adds 500 to the idle counter unless disk work has suspended it. With
      // timeout 3000, seven idle ticks (3500 ms) exceed the limit and fire.
      int intervalMs = 500;
      while (true)
      {
        Thread.Sleep(intervalMs);

        lock (download.watchdogLock)
        {
          if (download.watchdogShouldBeFinished)
          {
            break;
          }

          if (!download.watchdogShouldBeSuspended)
          {
            // Saturates at int.MaxValue instead of overflowing to a negative value, which would
            // never exceed timeout.
            if (download.watchdogTimeout <= int.MaxValue - intervalMs)
            {
              download.watchdogTimeout += intervalMs;
            }
            else
            {
              download.watchdogTimeout = int.MaxValue;
            }
            // Only sets a flag and the Timeout result here. The pending network callback sees
            // watchdogFiredTimeout and performs the cleanup through DispatchException.
            if (download.watchdogTimeout > timeout)
            {
              download.watchdogFiredTimeout = true;
              result = Result.Timeout;
              break;
            }
          }
        }
      }
    }

    private void StartGetBody()
    {
      Download download = null;
      try
      {
        HttpWebRequest httpWebRequest = CreateHttpWebRequest();
        httpWebRequest.Method = "GET";

        download = new Download();
        download.httpWebRequest = httpWebRequest;
        // Published before any callback runs, so progress can read the counters while they grow.
        downloadForProgress = download;

        // The watchdog starts before the request is sent, so even the wait for the first response
        // counts toward the timeout.
        Thread thread = new Thread(new ParameterizedThreadStart(MaintainWatchdog));
        thread.IsBackground = true;
        thread.Start(download);

        // Returns at once. GetBodyResponse runs on a thread-pool thread with this Download as its
        // state.
        httpWebRequest.BeginGetResponse(GetBodyResponse, download);
      }
      catch (Exception exception)
      {
        Logger.Debug("GetBody - Failed to make request to \"{0}\". Caught exception:\n\n{1}\n\n", remoteURL, exception.ToString());
        DispatchException(download, exception);
      }
    }

    private void GetBodyResponse(IAsyncResult asyncResult)
    {
      Download download = null;
      try
      {
        // Shared by the normal path and the ProtocolError path, so an error response carrying
        // headers goes through the same status and timeout handling.
        Action<HttpWebResponse> consumeHttpWebResponse = (httpWebResponse) =>
        {
          Assertion.Check(download.httpWebResponse == httpWebResponse, "GetBodyResponse");
          download.headers = GetResponseHeaders(download.httpWebResponse);

          bool success = false;
          if (download.headers != null)
          {
            // Only these 2xx codes count as a body to save. Every other status leads to
            // DispatchException with no exception, which gives NotAvailableOnline.
            switch (download.headers.statusCode)
            {
              case 200:
              case 201:
              case 202:
              case 203:
              case 206:
              {
                success = true;
                break;
              }
              default:
              {
                // Statuses of 400 and above are expected failures and are not logged here. Lower
                // codes, such as redirects, are logged as unsupported.
                if (download.headers.statusCode < 400)
                {
                  Logger.Error("GetBodyResponse - Not supported status code {0} gotten in response on HTTP HEAD request to \"{1}\"", download.headers.statusCode, remoteURL);
                }
                break;
              }
            }
          }

          // Reads the timeout flag and resets the idle counter in one locked step, so the watchdog
          // cannot fire between the check and the reset.
          bool timeout = false;
          lock (download.watchdogLock)
          {
            timeout = download.watchdogFiredTimeout;
            if (timeout)
            {
              download.watchdogShouldBeFinished = true;
            }
            else
            {
              download.watchdogTimeout = 0;
            }
          }

          // HaveResponse guards against proceeding when the request never actually received a
          // response.
          if (success && !timeout && download.httpWebRequest.HaveResponse)
          {
            // Create local directory, if it doesn't exist
            if (!Directory.Exists(localDirectory))
            {
              Directory.CreateDirectory(localDirectory);
            }

            // Create local file
            download.fileStream = new FileStream(localPartFilename, FileMode.Create);
            // With a known length, the file is first grown to full size so a full disk fails here
            // as an IOException, which gives NoFreeSpace. It is then reopened with Open so writes
            // start at offset 0. Without a length, the stream from Create is kept as is.
            if (download.headers.contentLength > 0L)
            {
              try
              {
                // Suspends the watchdog so slow disk allocation does not count as network idle
                // time. The finally block always resumes it.
                lock (download.watchdogLock)
                {
                  download.watchdogShouldBeSuspended = true;
                }

                // Set local file size to match size in advance of downloading
                download.fileStream.SetLength(download.headers.contentLength);
                download.fileStream.Flush();
                download.fileStream.Close();
                download.fileStream = null;
              }
              finally
              {
                lock (download.watchdogLock)
                {
                  download.watchdogShouldBeSuspended = false;
                }
              }

              // Prepare to download remote file
              download.fileStream = new FileStream(localPartFilename, FileMode.Open);
            }

            // Get stream of response
            download.httpWebResponseStream = download.httpWebResponse.GetResponseStream();

            // Get first bytes of response
            download.httpWebResponseStream.BeginRead(download.packet, 0, PACKET_SIZE, GetBodyStream, download);
          }
          else
          {
            DispatchException(download, null);
          }
        };

        try
        {
          download = (Download)asyncResult.AsyncState;
          download.httpWebResponse = (HttpWebResponse)download.httpWebRequest.EndGetResponse(asyncResult);
          consumeHttpWebResponse(download.httpWebResponse);
        }
        catch (Exception exception)
        {
          bool swallowed = false;
          // A ProtocolError WebException carries the server's error response. It is handled
          // through consumeHttpWebResponse rather than treated as a connection failure.
          if (exception is WebException)
          {
            WebException webException = (WebException)exception;
            switch (webException.Status)
            {
              case WebExceptionStatus.ProtocolError:
              {
                swallowed = true;
                download.httpWebResponse = (HttpWebResponse)webException.Response;
                consumeHttpWebResponse(download.httpWebResponse);
                break;
              }
            }
          }

          if (!swallowed)
          {
            throw;
          }
        }
      }
      catch (Exception exception)
      {
        Logger.Debug("GetBodyResponse - Failed to get server response (or parse it) on request to \"{0}\". Caught exception:\n\n{1}\n\n", remoteURL, exception.ToString());
        DispatchException(download, exception);
      }
    }

    private void GetBodyStream(IAsyncResult asyncResult)
    {
      Download download = null;
      try
      {
        download = (Download)asyncResult.AsyncState;
        // A return value of 0 means the response stream has ended.
        download.packetSize = download.httpWebResponseStream.EndRead(asyncResult);

        bool timedout = false;
        // Same locked check-and-reset as in the response callback. Each completed read restarts
        // the idle count.
        lock (download.watchdogLock)
        {
          timedout = download.watchdogFiredTimeout;
          if (timedout)
          {
            download.watchdogShouldBeFinished = true;
          }
          else
          {
            download.watchdogTimeout = 0;
          }
        }

        if (!timedout)
        {
          if (download.packetSize > 0)
          {
            Assertion.Check(true, "GetBodyStream");

            // Packets are gathered into the 65536-byte buffer and written once it fills. From
            // bufferSize 65000 and a 1448-byte packet, count is 536: the buffer fills and is
            // written, then the remaining 912 bytes start the next buffer.
            try
            {
              lock (download.watchdogLock)
              {
                download.watchdogShouldBeSuspended = true;
              }

              // write packet to local file
              int count = download.bufferSize + download.packetSize <= BUFFER_SIZE ? download.packetSize : BUFFER_SIZE - download.bufferSize;
              Array.Copy(download.packet, 0, download.buffer, download.bufferSize, count);
              download.bufferSize += count;
              if (download.bufferSize == BUFFER_SIZE)
              {
                download.fileStream.Write(download.buffer, 0, download.bufferSize);
                download.fileStream.Flush();
                download.aggregatedBufferSize += download.bufferSize;
                download.bufferSize = 0;
                // A packet never exceeds the buffer, so at most one split occurs and the remainder
                // always fits at the start of the emptied buffer.
                if (count < download.packetSize)
                {
                  int countRemaining = download.packetSize - count;
                  Array.Copy(download.packet, count, download.buffer, 0, countRemaining);
                  download.bufferSize = countRemaining;
                }
              }
              // Counts the whole packet, including any part still waiting in the buffer, so
              // progress can run ahead of aggregatedBufferSize.
              download.aggregatedPacketSize += download.packetSize;
            }
            finally
            {
              lock (download.watchdogLock)
              {
                download.watchdogShouldBeSuspended = false;
              }
            }

            // read more from response
            download.httpWebResponseStream.BeginRead(download.packet, 0, PACKET_SIZE, GetBodyStream, download);
          }
          else
          {
            // End of stream. The partial buffer is flushed, and the file, response stream and
            // response are closed before verification, so ComputeMD5 can reopen the file.
            try
            {
              lock (download.watchdogLock)
              {
                download.watchdogShouldBeSuspended = true;
              }

              // write remaining buffer and close local stream
              if (download.bufferSize > 0)
              {
                download.fileStream.Write(download.buffer, 0, download.bufferSize);
                download.fileStream.Flush();
                download.aggregatedBufferSize += download.bufferSize;
                download.bufferSize = 0;
              }
              download.fileStream.Close();
              download.fileStream = null;

              // close response stream
              if (download.httpWebResponseStream != null)
              {
                try
                {
                  download.httpWebResponseStream.Close();
                }
                catch (Exception closeException)
                {
                  Logger.Warn("GetBodyStream - While closing response stream caught exception:\n\n{0}\n\n", closeException.ToString());
                }
              }

              // close response
              if (download.httpWebResponse != null)
              {
                try
                {
                  download.httpWebResponse.Close();
                }
                catch (Exception closeException)
                {
                  Logger.Warn("GetBodyStream - While closing response caught exception:\n\n{0}\n\n", closeException.ToString());
                }
              }

              // set as finished
              lock (download.watchdogLock)
              {
                // Stops the watchdog before MakeSure runs, so hashing a large file cannot be
                // reported as a timeout.
                download.watchdogShouldBeFinished = true;
              }
            }
            finally
            {
              lock (download.watchdogLock)
              {
                download.watchdogShouldBeSuspended = false;
              }
            }

            // work with downloaded bits
            MakeSure(download);
          }
        }
        else
        {
          // A timeout noticed here discards the partial file through DispatchException.
          DispatchException(download, null);
        }
      }
      catch (Exception exception)
      {
        Logger.Debug("GetBodyStream - Failed to retrieve content from response on request to \"{0}\". Caught exception:\n\n{1}\n\n", remoteURL, exception.ToString());
        DispatchException(download, exception);
      }
    }

    private string ComputeMD5()
    {
      string md5 = null;
      try
      {
        using (FileStream fileStream = new FileStream(localPartFilename, FileMode.Open))
        {
          // Hashes the whole file from disk and renders each byte as two lowercase hex digits, so
          // the result is a 32-character string. Any failure is logged and yields null.
          byte[] md5bin = new MD5CryptoServiceProvider().ComputeHash(fileStream);
          md5 = string.Empty;
          foreach (byte mdb in md5bin)
          {
            md5 += mdb.ToString("x2").ToLower();
          }
        }
      }
      catch (Exception exception)
      {
        Logger.Error("ComputeMD5 - Caught exception:\n\n{0}\n\n", exception.ToString());
        md5 = null;
      }
      return md5;
    }

    private void MakeSure(Download download)
    {
      result = Result.Checking;

      // Checked first because it is cheap. With a known length, any difference from the bytes
      // written ends in WrongChecksum without hashing.
      if (download.headers.contentLength > 0)
      {
        Logger.Debug("MakeSure - ContentLength: {0} <> {1}", download.headers.contentLength, download.aggregatedBufferSize);
        if (download.headers.contentLength != download.aggregatedBufferSize) { result = Result.WrongChecksum; return; }
      }

      string computedMD5 = null;

      // The hash is computed at most once and reused by the ETag check below.
      if (download.headers.contentMD5 != null)
      {
        computedMD5 = computedMD5 != null ? computedMD5 : ComputeMD5();
        Logger.Debug("MakeSure - MD5: {0} <> {1}", download.headers.contentMD5 != null ? download.headers.contentMD5 : "null", computedMD5 != null ? computedMD5 : "null");
        // Accepts the header either as hex, compared case-insensitively, or as Base64 of the raw
        // digest. When hashing fails and computedMD5 is null, this check is skipped rather than
        // failed.
        if (computedMD5 != null && download.headers.contentMD5.ToLower() != computedMD5.ToLower() && download.headers.contentMD5 != Convert.ToBase64String(Convert.FromHexString(computedMD5))) { result = Result.WrongChecksum; return; }
      }

      // Applies only when the Server header is exactly "AmazonS3". There the ETag is compared with
      // the quoted lowercase hex digest.
      if (download.headers.server == "AmazonS3" && download.headers.entityTag != null)
      {
        computedMD5 = computedMD5 != null ? computedMD5 : ComputeMD5();
        Logger.Debug("MakeSure - ETag: {0} <> {1}", download.headers.entityTag != null ? download.headers.entityTag : "null", computedMD5 != null ? computedMD5 : "null");
        if (computedMD5 != null && download.headers.entityTag.ToLower() != string.Format("\"{0}\"", computedMD5.ToLower())) { result = Result.WrongChecksum; return; }
      }

      // Reached when every check that applies has passed, or when the server gave no length, MD5
      // or matching ETag to check against.
      result = Result.Ready;
    }
  }
}
