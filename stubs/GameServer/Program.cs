// Stand-in for the game server: a plain console program the client's GameAPI talks to on ws://localhost:4000/ws.
using System;
using System.Threading;

namespace MivaNia.GameServer
{
	/// <summary>
	/// Usage: GameServer [--port N] [--path /ws] [--data DIR]; GAMESERVER_PORT and GAMESERVER_PATH
	/// set the same. Stops on Ctrl+C or when standard input closes. Typing "maintenance on" or
	/// "maintenance off" switches maintenance mode.
	/// </summary>
	public static class Program
	{
		public static int Main(string[] args)
		{
			int port = int.Parse(Option(args, "--port", "GAMESERVER_PORT") ?? GameServer.DefaultPort.ToString());
			string path = Option(args, "--path", "GAMESERVER_PATH") ?? GameServer.DefaultPath;
			string dataDir = Option(args, "--data", null);

			ManualResetEventSlim stop = new ManualResetEventSlim();
			Console.CancelKeyPress += (sender, e) => {
				e.Cancel = true;
				stop.Set();
			};

			using (GameServer server = GameServer.Start(port, path, dataDir))
			{
				Console.WriteLine("Game server stand-in listening on " + server.Url + " (Ctrl+C to stop)");
				Thread input = new Thread(() => {
					string line;
					while ((line = Console.In.ReadLine()) != null) {
						if (line.Trim() == "maintenance on") {
							server.MaintenanceMode = true;
						} else if (line.Trim() == "maintenance off") {
							server.MaintenanceMode = false;
						}
					}
					stop.Set();
				});
				input.IsBackground = true;
				input.Start();
				stop.Wait();
				Console.WriteLine("Stopping.");
			}
			return 0;
		}

		static string Option(string[] args, string name, string envName)
		{
			int i = Array.IndexOf(args, name);
			if (i >= 0 && i + 1 < args.Length) {
				return args[i + 1];
			}
			return envName == null ? null : Environment.GetEnvironmentVariable(envName);
		}
	}
}
