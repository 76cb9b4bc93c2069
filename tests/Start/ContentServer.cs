/*
 * Answers HTTP requests on a loopback port from an in-memory table: Files maps a request path to
 * its body, any other path gets 404, and each request's path is logged in Requests. The
 * constructor picks a free port once, so Down and a later Up close and reopen on the same Url.
 * Each Up starts a background thread that loops on its own listener until that listener is closed.
 * The lock on Requests guards both collections between that thread and the test thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Tests.Start
{
	/// <summary>
	/// A content server on a loopback port: serves Files (path → text; absent = 404) and logs the
	/// paths asked for; Down closes it and Up opens it again on the same port.
	/// </summary>
	public sealed class ContentServer : IDisposable
	{
		public readonly Dictionary<string, string> Files = new Dictionary<string, string>();
		public readonly List<string> Requests = new List<string>();
		public readonly string Url;
		private HttpListener _listener;

		public ContentServer()
		{
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			// Binding to port 0 lets the OS pick a free port. The probe is stopped at once, which
			// frees the port for the HttpListener.
			Url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			Up();
		}

		/// <summary>Serves the stand-in's files of stubs/Content, its dynamic content naming this server as the base of the packs.</summary>
		public void ServeStandInContent()
		{
			string root = AppContext.BaseDirectory;
			// Walks up from the build output folder, one parent at a time, until a folder holds
			// stubs/Content.
			while (!Directory.Exists(Path.Combine(root, "stubs", "Content")))
			{
				root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar));
			}
			root = Path.Combine(root, "stubs", "Content");
			foreach (string file in Directory.GetFiles(root, "*", SearchOption.AllDirectories))
			{
				// Keys are the path under root with forward slashes, so root/a/b.json is served as
				// /a/b.json, the same as a request's AbsolutePath.
				Serve(file.Substring(root.Length).Replace(Path.DirectorySeparatorChar, '/'), File.ReadAllText(file));
			}
			var content = Zenmetor.JSON.JSONCodec.Decode<Dictionary<string, string>>(Files["/dynamic_content.json"]);
			// Points __base_url__ at this server, so the packs are fetched from it too.
			content["__base_url__"] = Url;
			Serve("/dynamic_content.json", Zenmetor.JSON.JSONCodec.Encode(content));
		}

		public void Serve(string path, string text)
		{
			lock (Requests)
			{
				// A null text removes the path, and requests for it then get 404.
				if (text == null) Files.Remove(path);
				else Files[path] = text;
			}
		}

		public void Up()
		{
			_listener = new HttpListener();
			_listener.Prefixes.Add(Url + "/");
			_listener.Start();
			new Thread(Serve) { IsBackground = true }.Start(_listener);
		}

		public void Down()
		{
			_listener.Close();
		}

		private void Serve(object state)
		{
			var listener = (HttpListener)state;
			while (listener.IsListening)
			{
				HttpListenerContext context;
				// GetContext throws once Down or Dispose closes the listener, which ends this
				// thread.
				try { context = listener.GetContext(); } catch (Exception) { return; }
				string path = context.Request.Url.AbsolutePath, text;
				lock (Requests)
				{
					Requests.Add(path);
					Files.TryGetValue(path, out text);
				}
				byte[] body = Encoding.UTF8.GetBytes(text ?? "");
				context.Response.StatusCode = text != null ? 200 : 404;
				context.Response.ContentLength64 = body.Length;
				context.Response.OutputStream.Write(body, 0, body.Length);
				context.Response.Close();
			}
		}

		public int Count(string path)
		{
			// Counts only requests whose path matches exactly.
			lock (Requests) return Requests.FindAll(r => r == path).Count;
		}

		public void Dispose()
		{
			_listener.Close();
		}
	}
}
