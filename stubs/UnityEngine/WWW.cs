// Stand-in for the Unity engine: WWW, real HTTP (System.Net.Http) and file:// reads. The request runs in the
// background; a coroutine that yields a WWW resumes once it is done. A stand-in asset bundle file is the line
// "UnityFS", the resource path of its main asset and the type of its blank assets; assets load from the resources folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public sealed class WWW : IDisposable
	{
		static readonly HttpClient s_Client = new HttpClient();

		readonly string m_Url;
		volatile bool m_Done;
		byte[] m_Bytes;
		string m_Error;
		Dictionary<string, string> m_ResponseHeaders = new Dictionary<string, string>();
		internal Task m_Task;
		readonly CancellationTokenSource m_Cancel = new CancellationTokenSource();
		AssetBundle m_AssetBundle;
		Texture2D m_Texture;
		bool m_Disposed;
		bool m_BundleRequest;

		public WWW(string url) : this(url, null, null)
		{
		}

		public WWW(string url, WWWForm form) : this(url, form == null ? null : form.data, form == null ? null : form.headers)
		{
		}

		public WWW(string url, byte[] postData) : this(url, postData, null)
		{
		}

		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			m_Url = url;
			Start(postData, headers);
		}

		public static WWW LoadFromCacheOrDownload(string url, int version)
		{
			// The version, and the crc in the overload below, are ignored and nothing is cached,
			// so each call starts a new request; Unity keeps a downloaded bundle in its cache
			// under that version and checks the crc.
			WWW www = new WWW(url);
			www.m_BundleRequest = true;
			return www;
		}

		public static WWW LoadFromCacheOrDownload(string url, int version, uint crc)
		{
			return LoadFromCacheOrDownload(url, version);
		}

		public static string EscapeURL(string s)
		{
			return s == null ? null : Uri.EscapeDataString(s).Replace("%20", "+");
		}

		public static string UnEscapeURL(string s)
		{
			return s == null ? null : Uri.UnescapeDataString(s.Replace("+", " "));
		}

		void Start(byte[] postData, Dictionary<string, string> headers)
		{
			if (string.IsNullOrEmpty(m_Url))
			{
				Finish(null, "Empty URL");
				return;
			}
			EngineHost.RegisterWww(this);
			m_Task = Task.Run(async () =>
			{
				try
				{
					if (m_Url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
					{
						string path = Uri.UnescapeDataString(m_Url.Substring(7));
						if (File.Exists(path))
						{
							Finish(File.ReadAllBytes(path), null);
						}
						else
						{
							Finish(null, "Couldn't open file " + path);
						}
						return;
					}
					using (HttpRequestMessage request = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, m_Url))
					{
						string contentType = null;
						if (headers != null)
						{
							foreach (KeyValuePair<string, string> h in headers)
							{
								if (string.Equals(h.Key, "Content-Type", StringComparison.OrdinalIgnoreCase))
								{
									contentType = h.Value;
								}
								else
								{
									request.Headers.TryAddWithoutValidation(h.Key, h.Value);
								}
							}
						}
						if (postData != null)
						{
							ByteArrayContent content = new ByteArrayContent(postData);
							content.Headers.TryAddWithoutValidation("Content-Type", contentType ?? "application/x-www-form-urlencoded");
							request.Content = content;
						}
						using (HttpResponseMessage response = await s_Client.SendAsync(request, m_Cancel.Token).ConfigureAwait(false))
						{
							byte[] body = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
							Dictionary<string, string> rh = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
							rh["STATUS"] = "HTTP/1.1 " + (int)response.StatusCode + " " + response.ReasonPhrase;
							foreach (KeyValuePair<string, IEnumerable<string>> h in response.Headers)
							{
								rh[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
							}
							foreach (KeyValuePair<string, IEnumerable<string>> h in response.Content.Headers)
							{
								rh[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
							}
							m_ResponseHeaders = rh;
							int code = (int)response.StatusCode;
							Finish(body, code >= 400 ? code + " " + response.ReasonPhrase : null);
						}
					}
				}
				catch (OperationCanceledException)
				{
					Finish(null, "Aborted");
				}
				catch (Exception e)
				{
					Finish(null, e.InnerException != null ? e.InnerException.Message : e.Message);
				}
			});
		}

		void Finish(byte[] bytes, string error)
		{
			m_Bytes = bytes ?? new byte[0];
			m_Error = error;
			m_Done = true;
		}

		public string url
		{
			get { return m_Url; }
		}

		public bool isDone
		{
			get { return m_Done; }
		}

		public float progress
		{
			// Progress jumps straight from 0 to 1 when the request ends, and bytesDownloaded stays
			// 0 until then; Unity reports partial values while the transfer runs.
			get { return m_Done ? 1f : 0f; }
		}

		public float uploadProgress
		{
			get { return m_Done ? 1f : 0f; }
		}

		public int bytesDownloaded
		{
			get { return m_Done ? m_Bytes.Length : 0; }
		}

		public string error
		{
			get { return m_Done ? m_Error : null; }
		}

		public byte[] bytes
		{
			get
			{
				CheckDone();
				return m_Bytes;
			}
		}

		public string text
		{
			get
			{
				CheckDone();
				return TextAsset.DecodeText(m_Bytes);
			}
		}

		public Dictionary<string, string> responseHeaders
		{
			get { return m_Done ? m_ResponseHeaders : new Dictionary<string, string>(); }
		}

		public AssetBundle assetBundle
		{
			get
			{
				CheckDone();
				// as in Unity, an answer that is no bundle (a JSON or text page) gives null
				if (m_Error != null || (!m_BundleRequest && !IsBundleData(m_Bytes)))
				{
					return null;
				}
				if ((object)m_AssetBundle == null)
				{
					m_AssetBundle = new AssetBundle();
					m_AssetBundle.name = Path.GetFileNameWithoutExtension(new Uri(m_Url, UriKind.RelativeOrAbsolute).IsAbsoluteUri ? new Uri(m_Url).AbsolutePath : m_Url);
					// a stand-in bundle file is the signature line, then the resource path of its main asset (if any),
					// then the type of the blank placeholder for assets the resources folder lacks (if any)
					string[] lines = TextAsset.DecodeText(m_Bytes).Split('\n');
					if (lines.Length > 1 && lines[1].Trim().Length > 0)
					{
						m_AssetBundle.m_MainAsset = Resources.Load(lines[1].Trim());
					}
					if (lines.Length > 2 && lines[2].Trim().Length > 0)
					{
						m_AssetBundle.m_BlankType = EngineHost.FindTypeByName(lines[2].Trim());
					}
				}
				return m_AssetBundle;
			}
		}

		public Texture2D texture
		{
			get
			{
				CheckDone();
				if ((object)m_Texture == null)
				{
					// The downloaded bytes are not decoded: the texture is a blank placeholder
					// named after the URL, whereas Unity builds it from the PNG or JPEG data.
					m_Texture = (Texture2D)EngineHost.CreateBlank(typeof(Texture2D));
					m_Texture.name = m_Url;
				}
				return m_Texture;
			}
		}

		// Unity's bundle files begin with one of these signatures.
		static bool IsBundleData(byte[] bytes)
		{
			string head = Encoding.ASCII.GetString(bytes, 0, Math.Min(8, bytes.Length));
			return head.StartsWith("UnityFS") || head.StartsWith("UnityWeb") || head.StartsWith("UnityRaw");
		}

		void CheckDone()
		{
			if (!m_Done)
			{
				throw new UnityException("WWW is not ready downloading yet");
			}
		}

		public void Dispose()
		{
			if (m_Disposed)
			{
				return;
			}
			m_Disposed = true;
			if (!m_Done)
			{
				m_Cancel.Cancel();
			}
		}
	}
}
