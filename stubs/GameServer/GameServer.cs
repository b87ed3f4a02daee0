// Stand-in for the game server's WebSocket endpoint: frames, code pairs and the zlib reply stream the client's GameAPI uses.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Reflection;
using MivaNia.Network;
using WebSocketSharp;
using WebSocketSharp.Server;

namespace MivaNia.GameServer
{
	/// <summary>
	/// Serves ws://localhost:{port}{path}. Each binary frame from the client is two type bytes and
	/// a request message (WireProtocol.Pack); the reply carries the same two bytes and the matching
	/// S2C message, written into the connection's one zlib stream and flushed (sync flush), as
	/// ZlibHelper inflates it. Dispose stops the server.
	/// </summary>
	public sealed class GameServer : IDisposable
	{
		public const int DefaultPort = 4000;
		public const string DefaultPath = "/ws";
		public const string MaintenanceText = "maintenance_mode";

		readonly WebSocketServer server;
		readonly string path;
		readonly Game game;
		readonly Dictionary<int, Route> routes;
		bool maintenanceMode;

		GameServer(int port, string path, string dataDir)
		{
			this.path = path;
			game = new Game(GameData.Load(dataDir));
			routes = Route.ForAllRequests();
			server = new WebSocketServer(IPAddress.Loopback, port);
			server.AddWebSocketService<Connection>(path, connection => connection.Server = this);
			server.Start();
			Url = "ws://localhost:" + port + path;
		}

		/// <summary>
		/// Starts serving at once. dataDir defaults to the Data folder beside the program.
		/// </summary>
		public static GameServer Start(int port = DefaultPort, string path = DefaultPath, string dataDir = null)
		{
			return new GameServer(port, path, dataDir ?? Path.Combine(AppContext.BaseDirectory, "Data"));
		}

		public string Url { get; private set; }

		/// <summary>
		/// While set, requests are read and logged but never answered.
		/// </summary>
		public bool Silent { get; set; }

		/// <summary>
		/// Switching it on sends the text frame maintenance_mode to every connection; while it is on,
		/// no request is answered, and a new connection gets that frame in answer to its first
		/// request (a frame sent while the client is still in its open handler can be lost).
		/// </summary>
		public bool MaintenanceMode {
			get { return maintenanceMode; }
			set {
				maintenanceMode = value;
				Log("maintenance mode " + (value ? "on" : "off"));
				if (value) {
					server.WebSocketServices[path].Sessions.Broadcast(MaintenanceText);
				}
			}
		}

		public void Dispose()
		{
			server.Stop();
		}

		internal static void Log(string text)
		{
			Console.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff") + " " + text);
		}

		/// <summary>
		/// The reply frame (code pair + S2C message) for one request frame, or null when none is
		/// sent.
		/// </summary>
		byte[] Answer(Session session, byte[] frame)
		{
			Route route;
			if (frame.Length < 2 || !routes.TryGetValue(frame[0] << 8 | frame[1], out route)) {
				Log(session.Name + " <- unknown frame (" + frame.Length + " bytes), not answered");
				return null;
			}
			object request;
			using (MemoryStream stream = new MemoryStream(frame, 2, frame.Length - 2)) {
				request = route.Read(stream);
			}
			Log(session.Name + " <- " + route.Request.Name + " (" + frame.Length + " bytes)");
			if (Silent || MaintenanceMode) {
				Log(session.Name + " -- " + route.Request.Name + " not answered (" + (Silent ? "silent" : "maintenance") + ")");
				return null;
			}
			if (session.DeviceId == null && route.Request != typeof(MivaNia.Messages.C2S_Auth)) {
				Log(session.Name + " -- " + route.Request.Name + " before auth, not answered");
				return null;
			}
			object reply;
			lock (game) {
				reply = route.Answer(game, session, request);
			}
			byte[] replyFrame = route.Frame(reply);
			Log(session.Name + " -> " + reply.GetType().Name + " (" + replyFrame.Length + " bytes)");
			return replyFrame;
		}

		/// <summary>
		/// One request type: its code pair, how to read it and which Game.Answer overload answers it.
		/// </summary>
		class Route
		{
			public Type Request;
			byte[] code;
			MethodInfo read;
			MethodInfo answer;
			MethodInfo write;

			/// <summary>
			/// Each WireProtocol.Pack overload names a request type and gives its code pair; the
			/// Game.Answer overload for that type gives the reply type. Each reply type is checked to
			/// be the one WireProtocol.Unpack returns for the pair.
			/// </summary>
			public static Dictionary<int, Route> ForAllRequests()
			{
				Dictionary<int, Route> routes = new Dictionary<int, Route>();
				foreach (MethodInfo pack in typeof(WireProtocol).GetMethods().Where(m => m.Name == "Pack")) {
					Type request = pack.GetParameters()[0].ParameterType;
					Route route = new Route { Request = request };
					route.code = ((byte[])pack.Invoke(null, new[] { Activator.CreateInstance(request) })).Take(2).ToArray();
					route.read = request.GetMethod("Deserialize", new[] { typeof(Stream) });
					route.answer = typeof(Game).GetMethod("Answer", new[] { typeof(Session), request });
					if (route.answer == null) {
						throw new InvalidOperationException("Game has no Answer for " + request.Name);
					}
					Type reply = route.answer.ReturnType;
					route.write = reply.GetMethods(BindingFlags.Public | BindingFlags.Static).Single(m => m.Name == "Serialize" && m.GetParameters().Length == 2);
					Type unpacked = WireProtocol.Unpack(route.Frame(Activator.CreateInstance(reply))).GetType();
					if (unpacked != reply) {
						throw new InvalidOperationException(request.Name + " is answered with " + reply.Name + " but the client reads " + unpacked.Name);
					}
					routes.Add(route.code[0] << 8 | route.code[1], route);
				}
				return routes;
			}

			public object Read(Stream stream)
			{
				return read.Invoke(null, new object[] { stream });
			}

			public object Answer(Game game, Session session, object request)
			{
				return answer.Invoke(game, new[] { session, request });
			}

			public byte[] Frame(object reply)
			{
				using (MemoryStream stream = new MemoryStream()) {
					stream.Write(code, 0, 2);
					write.Invoke(null, new[] { stream, reply });
					return stream.ToArray();
				}
			}
		}

		/// <summary>
		/// One client connection with its compressed reply stream.
		/// </summary>
		class Connection : WebSocketBehavior
		{
			public GameServer Server;
			readonly Session session = new Session();
			readonly MemoryStream compressed = new MemoryStream();
			readonly ZLibStream zlib;
			bool requested;

			public Connection()
			{
				zlib = new ZLibStream(compressed, CompressionLevel.Optimal, true);
			}

			protected override void OnOpen()
			{
				session.Name = "[" + ID.Substring(0, 8) + "]";
				Log(session.Name + " connected");
			}

			protected override void OnMessage(MessageEventArgs e)
			{
				if (!e.IsBinary) {
					Log(session.Name + " <- text frame, ignored");
					return;
				}
				if (!requested && Server.MaintenanceMode) {
					Send(MaintenanceText);
				}
				requested = true;
				byte[] reply;
				try {
					reply = Server.Answer(session, e.RawData);
				} catch (TargetInvocationException ex) {
					Log(session.Name + " -- failed, not answered: " + ex.InnerException);
					return;
				}
				if (reply == null) {
					return;
				}
				zlib.Write(reply, 0, reply.Length);
				zlib.Flush();
				byte[] bytes = compressed.ToArray();
				compressed.SetLength(0);
				Send(bytes);
			}

			protected override void OnClose(CloseEventArgs e)
			{
				zlib.Dispose();
				Log(session.Name + " closed");
			}
		}
	}
}
