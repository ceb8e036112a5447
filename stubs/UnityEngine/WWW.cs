// Stand-in for the engine's WWW (UnityEngine), written for this project's callers.
using System;
using System.IO;

namespace UnityEngine
{
	// file:// addresses are read from disk at once; there is no network here, so any other address
	// finishes at once with an error.
	public sealed class WWW : IDisposable
	{
		private string m_url;
		private byte[] m_bytes = new byte[0];
		private string m_error;
		private bool m_done;

		public WWW(string url)
		{
			m_url = url;
			Fetch();
		}

		public static WWW LoadFromCacheOrDownload(string url, int version)
		{
			return new WWW(url);
		}

		private void Fetch()
		{
			m_done = true;
			if (m_url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
			{
				string path = m_url.Substring("file://".Length);
				try
				{
					m_bytes = File.ReadAllBytes(path);
				}
				catch (Exception e)
				{
					m_error = "Couldn't open file " + path + ": " + e.Message;
				}
				return;
			}
			m_error = "Cannot connect to destination host";
		}

		public string url
		{
			get { return m_url; }
		}

		public bool isDone
		{
			get { return m_done; }
		}

		public float progress
		{
			get { return m_done ? 1.0f : 0.0f; }
		}

		public string error
		{
			get { return m_error; }
		}

		public byte[] bytes
		{
			get { return m_bytes; }
		}

		public int bytesDownloaded
		{
			get { return m_bytes.Length; }
		}

		public void Dispose()
		{
		}
	}
}
