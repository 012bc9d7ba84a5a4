using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

// Starts the program as gameStart does, against the game server stand-in on 127.0.0.1, and drives its player.
public class Game : IDisposable {
	static readonly Lazy<(string url, List<string> lines)> server = new Lazy<(string, List<string>)> (startServer);
	readonly int serverMark;
	readonly StringWriter console = new StringWriter ();
	public readonly string dataFolder = Directory.CreateTempSubdirectory ("ninjalife").FullName;
	public gameController game;

	public Game (bool login = false, string serverUrl = null) {
		Console.SetOut (console);
		// The mark is taken under the same lock as the output handler, and it lets received skip
		// lines from earlier tests.
		lock (server.Value.lines) serverMark = server.Value.lines.Count;
		start (serverUrl ?? server.Value.url);
		if (login) {
			run ("set loginName bob", "set loginPass secret", "click Login");
			until (() => screen ().Contains ("Welcome back"));
		}
	}

	public void start (string serverUrl = null) {
		game = gameStart.buildScene (new[] { "--server", serverUrl ?? server.Value.url, "--data", dataFolder, "--gallery", Path.Combine (AppContext.BaseDirectory, "placeholder.png") });
		Player.wait (0.3f);
	}

	public string run (params string[] commands) {
		return string.Concat (commands.Select (command => {
			// One frame runs before each command, so new objects are started before the command
			// searches the screen.
			Player.wait (0);
			return Player.command (command);
		}));
	}

	public string screen () { return Player.show (); }
	public string printed () { return console.ToString (); }

	// what the server printed of the requests that this test made
	public string received () {
		lock (server.Value.lines) return string.Join ("\n", server.Value.lines.Skip (serverMark));
	}

	// runs frames until the condition holds, five seconds at the most
	public static void until (Func<bool> condition) {
		// If the condition never holds, this just returns, so the caller must check it.
		for (int i = 0; i < 100 && !condition (); i++) Player.wait (0.05f);
	}

	static (string, List<string>) startServer () {
		// Port 0 makes the OS choose a free port, which is released again so the server can bind
		// it.
		TcpListener probe = new TcpListener (IPAddress.Loopback, 0);
		probe.Start ();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop ();
		List<string> lines = new List<string> ();
		Process process = Process.Start (new ProcessStartInfo ("dotnet", new[] { Path.Combine (AppContext.BaseDirectory, "gameserver.dll"), port.ToString () }) { RedirectStandardOutput = true });
		process.OutputDataReceived += (sender, e) => { if (e.Data != null) lock (lines) lines.Add (e.Data); };
		process.BeginOutputReadLine ();
		AppDomain.CurrentDomain.ProcessExit += (sender, e) => process.Kill ();
		// Waits at most 200 × 50 ms, 10 s, for the listening line, then returns the url either
		// way.
		for (int i = 0; i < 200 && !lines.Any (line => line.Contains ("listening")); i++) Thread.Sleep (50);
		return ("http://127.0.0.1:" + port + "/", lines);
	}

	public void Dispose () {
		Console.SetOut (new StreamWriter (Console.OpenStandardOutput ()) { AutoFlush = true });
		Directory.Delete (dataFolder, true);
	}
}
