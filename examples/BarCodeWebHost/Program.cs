using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Web;
using System.Web.Hosting;

// Usage: BarCodeWebHost <site folder, e.g. GrapeCityBarCode/web> [port, default 8080]
// Does the web server's part where xsp4 does not start: copies the site and this example's page
// (Default.aspx) to a temporary folder with this program's assemblies (GrapeCityBarCode.dll ...)
// in bin/, starts ASP.NET there and answers http://127.0.0.1:port/ (the page) and the control's
// /_BarCode.aspx?... images through it.
class Program
{
	static void Main(string[] args)
	{
		string site = Path.Combine(Path.GetTempPath(), "BarCodeWebHost" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(Path.Combine(site, "bin"));
		foreach (string f in Directory.GetFiles(args[0]))
			File.Copy(f, Path.Combine(site, Path.GetFileName(f)));
		File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Default.aspx"), Path.Combine(site, "Default.aspx"));
		foreach (string f in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.dll"))
			File.Copy(f, Path.Combine(site, "bin", Path.GetFileName(f)));
		File.Copy(typeof(Program).Assembly.Location, Path.Combine(site, "bin", Path.GetFileName(typeof(Program).Assembly.Location)));

		Host host = (Host)ApplicationHost.CreateApplicationHost(typeof(Host), "/", site);
		HttpListener listener = new HttpListener();
		listener.Prefixes.Add("http://127.0.0.1:" + (args.Length > 1 ? args[1] : "8080") + "/");
		listener.Start();
		Console.WriteLine("listening on " + string.Join(" ", listener.Prefixes));
		while (true)
		{
			HttpListenerContext ctx = listener.GetContext();
			string type;
			int status;
			byte[] body = host.Process(ctx.Request.Url.AbsolutePath == "/" ? "Default.aspx" : ctx.Request.Url.AbsolutePath.TrimStart('/'), ctx.Request.Url.Query.TrimStart('?'), out type, out status);
			ctx.Response.StatusCode = status;
			if (type != null)
				ctx.Response.ContentType = type;
			ctx.Response.OutputStream.Write(body, 0, body.Length);
			ctx.Response.Close();
		}
	}
}

/// <summary>
/// Runs in the ASP.NET application domain and hands each request to HttpRuntime.
/// </summary>
public class Host : MarshalByRefObject
{
	public byte[] Process(string page, string query, out string type, out int status)
	{
		Request r = new Request(page, query);
		HttpRuntime.ProcessRequest(r);
		r.Done.WaitOne();
		type = r.Type;
		status = r.Status;
		return r.Body.ToArray();
	}

	public override object InitializeLifetimeService()
	{
		return null;
	}

	/// <summary>
	/// Keeps the response as bytes (images), not as text.
	/// </summary>
	class Request : SimpleWorkerRequest
	{
		public MemoryStream Body = new MemoryStream();
		public ManualResetEvent Done = new ManualResetEvent(false);
		public string Type;
		public int Status = 200;

		public Request(string page, string query) : base(page, query, TextWriter.Null) { }

		public override void SendStatus(int statusCode, string statusDescription) { Status = statusCode; }
		public override void SendKnownResponseHeader(int index, string value)
		{
			if (index == HeaderContentType)
				Type = value;
		}
		public override void SendResponseFromMemory(byte[] data, int length) { Body.Write(data, 0, length); }
		public override void EndOfRequest() { Done.Set(); }
	}
}
