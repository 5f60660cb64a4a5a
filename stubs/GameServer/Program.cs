// Stands in for the game's server: HTTP on 127.0.0.1, one controller per path, answers in the JSON the client's Connect* classes read.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace GameServer
{
	/// <summary>An error answered as {"result":false,"error":code}.</summary>
	public class ServerError : Exception
	{
		public string Code;
		public ServerError(string code) : base(code) { Code = code; }
	}

	/// <summary>One request: the controller (path without leading slash) and its query and form fields.</summary>
	public class Request
	{
		public string Controller;
		public Dictionary<string, string> Params = new Dictionary<string, string>();
		public Player Player;
		/// <summary>The address the client reached this server at ("http://host:port/").</summary>
		public string BaseUrl = "";

		public string Get(string key, string def = "")
		{
			string v;
			return Params.TryGetValue(key, out v) && v != null ? v : def;
		}

		public int GetInt(string key, int def = 0)
		{
			int v;
			return int.TryParse(Get(key), out v) ? v : def;
		}

		public bool Has(string key) { return Params.ContainsKey(key); }

		/// <summary>The player this request belongs to; refused when none is known.</summary>
		public Player Need()
		{
			if (Player == null) throw new ServerError("11_SESSION_EXPIRE");
			return Player;
		}
	}

	public delegate JsonObject Handler(Request req);

	public static class Program
	{
		public static readonly Dictionary<string, Handler> Routes = new Dictionary<string, Handler>();

		/// <summary>Handlers whose answer is not JSON (get/text) set this to the raw body.</summary>
		[ThreadStatic] public static string RawBody;

		static readonly JsonSerializerOptions JsonOut = new JsonSerializerOptions
		{
			WriteIndented = false,
			Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
		};

		public static int Main(string[] args)
		{
			int port = 8765;
			string dataDir = Path.Combine(AppContext.BaseDirectory, "data");
			for (int i = 0; i < args.Length; i++)
			{
				if (args[i] == "--port" && i + 1 < args.Length) port = int.Parse(args[++i]);
				else if (args[i] == "--data" && i + 1 < args.Length) dataDir = args[++i];
			}

			HttpListener listener = Start(port, dataDir);
			Console.WriteLine("game server stand-in listening on http://127.0.0.1:" + port + "/ (" + Routes.Count + " controllers, data " + dataDir + ")");
			Serve(listener);
			return 0;
		}

		/// <summary>Loads the data set and starts listening on 127.0.0.1:port; Serve answers.</summary>
		public static HttpListener Start(int port, string dataDir)
		{
			if (Routes.Count == 0)
			{
				GameData.Load(dataDir);
				HandlersAccount.Register(Routes);
				HandlersGacha.Register(Routes);
				HandlersUnits.Register(Routes);
				HandlersBattle.Register(Routes);
				HandlersShop.Register(Routes);
			}

			HttpListener listener = new HttpListener();
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			listener.Start();
			return listener;
		}

		/// <summary>Answers requests until the listener stops.</summary>
		public static void Serve(HttpListener listener)
		{
			while (listener.IsListening)
			{
				HttpListenerContext ctx;
				try { ctx = listener.GetContext(); }
				catch (Exception) { break; }
				try { Serve(ctx); }
				catch (Exception e) { Console.WriteLine("serve failed: " + e); }
			}
		}

		static void Serve(HttpListenerContext ctx)
		{
			Request req = new Request();
			req.Controller = ctx.Request.Url.AbsolutePath.Trim('/');
			req.BaseUrl = ctx.Request.Url.GetLeftPart(UriPartial.Authority) + "/";
			ParseQuery(ctx.Request.Url.Query, req.Params);
			if (ctx.Request.HasEntityBody)
			{
				byte[] body;
				using (MemoryStream ms = new MemoryStream())
				{
					ctx.Request.InputStream.CopyTo(ms);
					body = ms.ToArray();
				}
				ParseBody(ctx.Request.ContentType, body, req.Params);
			}

			string text;
			string contentType = "application/json; charset=utf-8";
			lock (State.Lock)
			{
				text = Answer(req, ref contentType);
			}
			Console.WriteLine(req.Controller + " -> " + (text.Length > 160 ? text.Substring(0, 160) + "..." : text));

			byte[] bytes = Encoding.UTF8.GetBytes(text);
			ctx.Response.StatusCode = 200;
			ctx.Response.ContentType = contentType;
			ctx.Response.ContentLength64 = bytes.Length;
			ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
			ctx.Response.OutputStream.Close();
		}

		/// <summary>Runs the handler and wraps its data in the envelope ResponseData parses.</summary>
		public static string Answer(Request req, ref string contentType)
		{
			Handler handler;
			if (req.Controller.StartsWith(HandlersAccount.AssetBundlePath))
			{
				contentType = "application/octet-stream";
				return HandlersAccount.AssetBundleFile(req.Controller);
			}
			if (!Routes.TryGetValue(req.Controller, out handler))
			{
				return Error("ERR_SEVER");
			}
			RawBody = null;
			try
			{
				req.Player = State.Find(req);
				if (req.Player != null)
				{
					State.ApplyLog(req.Player, req.Get("log_data"));
				}
				JsonObject data = handler(req);
				if (RawBody != null)
				{
					contentType = "text/plain; charset=utf-8";
					return RawBody;
				}
				if (data == null) data = new JsonObject();
				if (req.Player != null && !data.ContainsKey("CommonData"))
				{
					data["CommonData"] = State.CommonData(req.Player, req);
				}
				if (req.Player != null && !data.ContainsKey("RaidCommonData"))
				{
					data["RaidCommonData"] = State.RaidCommonData(req.Player);
				}
				// data goes last: table pages are cut out of the raw text from "data": to the last "]}".
				return "{\"result\":true,\"error\":\"\",\"server_time\":" + State.Now() + ",\"data\":" + ToJson(data) + "}";
			}
			catch (ServerError e)
			{
				return Error(e.Code);
			}
			catch (Exception e)
			{
				Console.WriteLine(req.Controller + " failed: " + e);
				return Error("ERR_SEVER");
			}
		}

		static string Error(string code)
		{
			return "{\"result\":false,\"error\":" + JsonSerializer.Serialize(code) + ",\"server_time\":" + State.Now() + ",\"data\":{}}";
		}

		public static string ToJson(JsonNode node)
		{
			return node.ToJsonString(JsonOut);
		}

		static void ParseQuery(string query, Dictionary<string, string> into)
		{
			if (string.IsNullOrEmpty(query)) return;
			if (query.StartsWith("?")) query = query.Substring(1);
			foreach (string pair in query.Split('&'))
			{
				if (pair.Length == 0) continue;
				int eq = pair.IndexOf('=');
				string k = eq < 0 ? pair : pair.Substring(0, eq);
				string v = eq < 0 ? "" : pair.Substring(eq + 1);
				into[WebUtility.UrlDecode(k)] = WebUtility.UrlDecode(v);
			}
		}

		static void ParseBody(string contentType, byte[] body, Dictionary<string, string> into)
		{
			contentType = contentType ?? "";
			if (contentType.StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase))
			{
				int b = contentType.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase);
				if (b < 0) return;
				string boundary = "--" + contentType.Substring(b + 9).Trim('"', ' ');
				string text = Encoding.UTF8.GetString(body);
				foreach (string part in text.Split(new[] { boundary }, StringSplitOptions.None))
				{
					int head = part.IndexOf("\r\n\r\n");
					if (head < 0) continue;
					string headers = part.Substring(0, head);
					int n = headers.IndexOf("name=\"");
					if (n < 0) continue;
					string name = headers.Substring(n + 6);
					name = name.Substring(0, name.IndexOf('"'));
					string value = part.Substring(head + 4);
					if (value.EndsWith("\r\n")) value = value.Substring(0, value.Length - 2);
					into[name] = value;
				}
			}
			else
			{
				ParseQuery(Encoding.UTF8.GetString(body), into);
			}
		}
	}
}
