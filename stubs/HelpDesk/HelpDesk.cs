// Stand-in for the third-party help-desk service (not the service itself): answers the article
// search (GET ...?query=words) with {"results":[{"title":..,"body":..}]} for the articles whose title
// or body holds a query word, and keeps every POST (tickets, feedback) with its path and body.
// It is also the web content's server: a GET for an image (.png, .jpg, e.g. the news journal's
// pages) gets a blank one, as its art is missing.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace HelpDeskStandIn
{
	/// <summary>
	/// Start asks the system for a free loopback port through a throwaway TcpListener, then an
	/// HttpListener on that port is served by one background thread that answers requests one at a
	/// time; errors in a single answer are swallowed. The POST reply's id is the count of kept
	/// posts. Dispose stops the listener, which ends the thread's wait and so the thread.
	/// </summary>
	public class HelpDesk : IDisposable
	{
		public class Post
		{
			public string Path;
			public string Body;
		}

		readonly HttpListener _listener = new HttpListener();
		readonly List<KeyValuePair<string, string>> _articles = new List<KeyValuePair<string, string>>();
		readonly List<Post> _posts = new List<Post>();
		Thread _thread;

		public int Port { get; private set; }
		public string Url { get { return "http://127.0.0.1:" + Port + "/"; } }

		public void AddArticle(string inTitle, string inBody)
		{
			lock (_articles) { _articles.Add(new KeyValuePair<string, string>(inTitle, inBody)); }
		}

		public List<Post> Posts
		{
			get { lock (_posts) { return new List<Post>(_posts); } }
		}

		public void Start()
		{
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			Port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			_listener.Prefixes.Add(Url);
			_listener.Start();
			_thread = new Thread(Serve) { IsBackground = true };
			_thread.Start();
		}

		void Serve()
		{
			while (_listener.IsListening)
			{
				HttpListenerContext context;
				try { context = _listener.GetContext(); }
				catch (Exception) { return; }
				try { Answer(context); }
				catch (Exception) { }
			}
		}

		void Answer(HttpListenerContext inContext)
		{
			HttpListenerRequest request = inContext.Request;
			string reply;
			string path = request.Url.AbsolutePath.ToLowerInvariant();
			if (request.HttpMethod == "GET" && (path.EndsWith(".png") || path.EndsWith(".jpg")))
			{
				byte[] image = BlankImage;
				inContext.Response.ContentType = "image/png";
				inContext.Response.OutputStream.Write(image, 0, image.Length);
				inContext.Response.Close();
				return;
			}
			if (request.HttpMethod == "POST")
			{
				string body;
				using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8)) { body = reader.ReadToEnd(); }
				lock (_posts) { _posts.Add(new Post { Path = request.Url.AbsolutePath, Body = body }); }
				inContext.Response.StatusCode = 201;
				reply = "{\"request\":{\"id\":" + _posts.Count + "}}";
			}
			else
			{
				string query = request.QueryString["query"] ?? string.Empty;
				string[] words = query.ToLowerInvariant().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
				StringBuilder json = new StringBuilder("{\"results\":[");
				bool first = true;
				lock (_articles)
				{
					foreach (KeyValuePair<string, string> article in _articles)
					{
						string text = (article.Key + " " + article.Value).ToLowerInvariant();
						bool match = false;
						foreach (string word in words) { if (text.Contains(word)) { match = true; } }
						if (!match) { continue; }
						if (!first) { json.Append(','); }
						first = false;
						json.Append("{\"title\":\"").Append(Escape(article.Key)).Append("\",\"body\":\"").Append(Escape(article.Value)).Append("\"}");
					}
				}
				json.Append("]}");
				reply = json.ToString();
			}
			byte[] bytes = Encoding.UTF8.GetBytes(reply);
			inContext.Response.ContentType = "application/json";
			inContext.Response.OutputStream.Write(bytes, 0, bytes.Length);
			inContext.Response.Close();
		}

		/// <summary>A blank (white) 1x1 PNG (8-bit RGB).</summary>
		static readonly byte[] BlankImage = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAIAAACQd1PeAAAADElEQVR4nGP4//8/AAX+Av4N70a4AAAAAElFTkSuQmCC");

		static string Escape(string inText)
		{
			return inText.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\n", "\\n");
		}

		public void Dispose()
		{
			try { _listener.Stop(); _listener.Close(); } catch (Exception) { }
		}
	}
}
