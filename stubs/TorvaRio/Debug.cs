// Stand-in for the maker's TorvaRio.Debug library (not available): named loggers and profiling scopes,
// written from the game's callers.
using System;

namespace TorvaRio.Debug
{
	public interface ILogger
	{
		void Debug(string format, params object[] args);
		void Info(string format, params object[] args);
		void Warning(string format, params object[] args);
		void Error(string format, params object[] args);
	}

	public static class Dbg
	{
		/// <summary>Where every logger writes; null discards. Replaced by the Init* calls.</summary>
		public static Action<string, string, string> Output;

		private class Logger : ILogger
		{
			private readonly string name;
			public Logger(string name) { this.name = name; }
			public void Debug(string format, params object[] args) { Write("DEBUG", format, args); }
			public void Info(string format, params object[] args) { Write("INFO", format, args); }
			public void Warning(string format, params object[] args) { Write("WARNING", format, args); }
			public void Error(string format, params object[] args) { Write("ERROR", format, args); }

			private void Write(string level, string format, object[] args)
			{
				Action<string, string, string> output = Output;
				if (output != null)
					output(level, name, args == null || args.Length == 0 ? format : string.Format(format, args));
			}
		}

		private class Scope : IDisposable
		{
			public void Dispose() { }
		}

		private static readonly Scope scope = new Scope();

		public static ILogger GetLogger(string name) { return new Logger(name); }

		public static IDisposable Profile(string name) { return scope; }

		public static void InitConsoleOutputLogger()
		{
			Output = (level, name, message) => Console.WriteLine("[" + level + "] " + name + ": " + message);
		}

		public static void InitDummyLogger() { Output = null; }
	}
}
