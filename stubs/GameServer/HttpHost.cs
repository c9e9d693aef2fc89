// Stands in for the game's server: the console start and the plain HTTP transport on 127.0.0.1.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Web;

using GenericServer;

namespace GarbeRio.Extraordinaries.Server
{
	/// <summary>
	/// Answers one POST at a time, at once: the form field "data" holds "Type.Name&amp;xml" and the
	/// answer is the serialized reply with HTTP 200, errors being in the reply's error field.
	/// </summary>
	public class HttpHost
	{
		/// <summary>
		/// The port comes from the first command-line argument, else from this environment
		/// variable, else DEFAULT_PORT.
		/// </summary>
		public const string PORT_SETTING = "GARBERIO_SERVER_PORT";
		public const int DEFAULT_PORT = 8765;

		private HttpListener listener = new HttpListener();
		private GameServer server;

		public static void Main(string[] args)
		{
			string setting = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable(PORT_SETTING);
			int port = string.IsNullOrEmpty(setting) ? DEFAULT_PORT : int.Parse(setting);
			GameServer server = new GameServer(Path.Combine(AppContext.BaseDirectory, "Resources", "cards.xml"));
			HttpHost host = new HttpHost(server, port);
			Console.WriteLine("Game server stand-in listening on http://127.0.0.1:" + port + "/");
			host.Run();
		}

		public HttpHost(GameServer server, int port)
		{
			this.server = server;
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			listener.Start();
		}

		/// <summary>
		/// Serves until Stop is called; requests are handled one after another, so the game state
		/// needs no locking.
		/// </summary>
		public void Run()
		{
			while (listener.IsListening) {
				HttpListenerContext context;
				try {
					context = listener.GetContext();
				} catch (Exception) when (!listener.IsListening) {
					return;
				}
				Answer(context);
			}
		}

		public void Stop()
		{
			listener.Close();
		}

		private void Answer(HttpListenerContext context)
		{
			string body;
			using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8)) {
				body = reader.ReadToEnd();
			}
			string data = HttpUtility.ParseQueryString(body)["data"];
			Message reply = data == null ? null : server.Answer(data);
			// The text must begin with the type name, so it is written without a byte-order mark.
			byte[] bytes = new UTF8Encoding(false).GetBytes(reply == null ? "Not a message" : MessageSerializer.serialize(reply));
			context.Response.StatusCode = reply == null ? 400 : 200;
			context.Response.ContentType = "text/plain; charset=utf-8";
			context.Response.ContentLength64 = bytes.Length;
			context.Response.OutputStream.Write(bytes, 0, bytes.Length);
			context.Response.Close();
		}
	}
}
