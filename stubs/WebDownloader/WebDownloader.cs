// Stand-in for the maker's downloader library (UFIDA.U8.Pub.WebFileLoader, UFIDA.U8.Pub.UFWebDownloader),
// which cannot be had. Only the members that 004's DownProgress calls, written from those calls: a Job
// downloads an http or ftp URL to a local file through the proxy that an IWebEnvironment describes,
// with several workers over byte ranges when the server gives the length and accepts ranges.
using System;
using System.IO;
using System.Net;
using System.Threading;

namespace UFIDA.U8.Pub.WebFileLoader
{
	public interface IWebEnvironment
	{
		bool UseIEProxy { get; set; }
		bool UseProxy { get; set; }
		string ProxyUrl { get; set; }
		string ProxyUsername { get; set; }
		string ProxyPassword { get; set; }
		string ProxyDomain { get; set; }
		bool UseAuthentication { get; set; }
	}

	public class WebEnvironment : IWebEnvironment
	{
		public bool UseIEProxy { get; set; }
		public bool UseProxy { get; set; }
		public string ProxyUrl { get; set; }
		public string ProxyUsername { get; set; }
		public string ProxyPassword { get; set; }
		public string ProxyDomain { get; set; }
		public bool UseAuthentication { get; set; }
	}
}

namespace UFIDA.U8.Pub.UFWebDownloader
{
	using UFIDA.U8.Pub.WebFileLoader;

	public class ProgressEventArgs : EventArgs
	{
		public int rate;
		public long completedsize;
		public long length;
	}

	public class ExceptionEventArgs : EventArgs
	{
		public string message;
	}

	public class CompletedEventArgs : EventArgs
	{
	}

	public delegate void ProgressEventHandle(object sender, ProgressEventArgs args);
	public delegate void ExceptionEventHandle(object sender, ExceptionEventArgs args);
	public delegate void CompletedEventHandler(object sender, CompletedEventArgs args);

	public class Job
	{
		readonly string url;
		readonly string localFile;
		readonly int threadCount;
		readonly IWebEnvironment env;
		long length = -1;
		long completed;
		int lastRate = -1;
		volatile bool cancelled;
		readonly object sync = new object();

		public event ProgressEventHandle Progress;
		public event ExceptionEventHandle ExceptionError;
		public event CompletedEventHandler Completed;

		public bool IsCompleted { get; private set; }
		public bool HasException { get; private set; }

		public Job(string url, string localFile, short threadCount, IWebEnvironment env)
		{
			this.url = url;
			this.localFile = localFile;
			this.threadCount = Math.Max(1, (int)threadCount);
			this.env = env;
		}

		public void Start()
		{
			Thread worker = new Thread(Run);
			worker.IsBackground = true;
			worker.Start();
		}

		public void Cancel()
		{
			cancelled = true;
		}

		WebRequest Request(string method)
		{
			WebRequest req = WebRequest.Create(url);
			req.Method = method;
			if (env != null && env.UseIEProxy)
				req.Proxy = WebRequest.GetSystemWebProxy();
			else if (env != null && env.UseProxy)
			{
				WebProxy proxy = new WebProxy("http://" + env.ProxyUrl);
				if (env.UseAuthentication)
					proxy.Credentials = new NetworkCredential(env.ProxyUsername, env.ProxyPassword, env.ProxyDomain ?? "");
				req.Proxy = proxy;
			}
			else
				req.Proxy = null;
			return req;
		}

		void Run()
		{
			try
			{
				bool ranges = false;
				if (url.StartsWith("http", StringComparison.OrdinalIgnoreCase))
				{
					using (HttpWebResponse head = (HttpWebResponse)Request("HEAD").GetResponse())
					{
						length = head.ContentLength;
						ranges = string.Equals(head.Headers["Accept-Ranges"], "bytes", StringComparison.OrdinalIgnoreCase);
					}
				}
				if (ranges && length > 0 && threadCount > 1)
				{
					using (FileStream f = new FileStream(localFile, FileMode.Create, FileAccess.Write, FileShare.ReadWrite))
						f.SetLength(length);
					long part = (length + threadCount - 1) / threadCount;
					Thread[] workers = new Thread[threadCount];
					Exception[] errors = new Exception[threadCount];
					for (int i = 0; i < threadCount; i++)
					{
						long from = i * part, to = Math.Min(length, from + part) - 1;
						int n = i;
						workers[i] = new Thread(() => { try { if (from <= to) Fetch(from, to); } catch (Exception e) { errors[n] = e; } });
						workers[i].Start();
					}
					foreach (Thread t in workers)
						t.Join();
					foreach (Exception e in errors)
						if (e != null)
							throw e;
				}
				else
				{
					using (FileStream f = new FileStream(localFile, FileMode.Create, FileAccess.Write, FileShare.ReadWrite))
						f.SetLength(0);
					Fetch(-1, -1);
				}
			}
			catch (Exception e)
			{
				if (!cancelled)
				{
					HasException = true;
					if (ExceptionError != null)
					{
						ExceptionEventArgs args = new ExceptionEventArgs();
						args.message = e.Message;
						ExceptionError(this, args);
					}
				}
			}
			IsCompleted = true;
			if (!cancelled && Completed != null)
				Completed(this, new CompletedEventArgs());
		}

		// Copies one byte range (or, with from = -1, the whole stream) into its place in the file.
		void Fetch(long from, long to)
		{
			WebRequest req = Request(url.StartsWith("ftp", StringComparison.OrdinalIgnoreCase) ? WebRequestMethods.Ftp.DownloadFile : "GET");
			if (from >= 0)
				((HttpWebRequest)req).AddRange(from, to);
			using (WebResponse resp = req.GetResponse())
			using (Stream input = resp.GetResponseStream())
			using (FileStream output = new FileStream(localFile, FileMode.Open, FileAccess.Write, FileShare.ReadWrite))
			{
				if (from < 0 && length <= 0)
					length = resp.ContentLength;
				output.Position = Math.Max(from, 0);
				byte[] buffer = new byte[16384];
				int read;
				while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
				{
					if (cancelled)
						throw new OperationCanceledException();
					output.Write(buffer, 0, read);
					Report(read);
				}
			}
		}

		void Report(int read)
		{
			ProgressEventArgs args = null;
			lock (sync)
			{
				completed += read;
				int rate = length > 0 ? (int)(completed * 100 / length) : 0;
				if (rate != lastRate)
				{
					lastRate = rate;
					args = new ProgressEventArgs();
					args.rate = rate;
					args.completedsize = completed;
					args.length = length;
				}
			}
			if (args != null && Progress != null)
				Progress(this, args);
		}
	}
}
