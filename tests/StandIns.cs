using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text.Json.Nodes;

/// <summary>
/// Runs the server stand-ins (stubs/Servers) for the tests, as a child process on free loopback ports.
/// </summary>
public static class StandIns
{
	public static int backendPort, matchmakingPort, blockPort;
	public static string backend { get { return "http://127.0.0.1:" + backendPort; } }

	private static Process process;
	private static readonly HttpClient http = new HttpClient();

	public static void Start()
	{
		backendPort = FreePort();
		matchmakingPort = FreePort();
		blockPort = FreePort();
		var info = new ProcessStartInfo("dotnet")
		{
			RedirectStandardInput = true,
			RedirectStandardOutput = true,
			RedirectStandardError = true,
			UseShellExecute = false,
		};
		info.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Servers.dll"));
		foreach (object arg in new object[] { backendPort, matchmakingPort, "127.0.0.1", 7777, blockPort })
		{
			info.ArgumentList.Add(arg.ToString());
		}
		info.Environment["STANDIN_EXIT_ON_EOF"] = "1";
		process = Process.Start(info);
		// The stand-in prints one line once it listens.
		string line = process.StandardOutput.ReadLine();
		if (line == null || !line.Contains("listening"))
		{
			throw new Exception("server stand-ins did not start: " + line + process.StandardError.ReadToEnd());
		}
		// Drain its output so that it never blocks on a full pipe.
		new System.Threading.Thread(() => process.StandardOutput.ReadToEnd()) { IsBackground = true }.Start();
		process.BeginErrorReadLine();
	}

	public static void Stop()
	{
		if (process != null && !process.HasExited)
		{
			process.Kill();
		}
	}

	/// <summary>The stand-in's whole state: characters, pushed battle results, support mails, matchmaking.</summary>
	public static JsonNode State()
	{
		return JsonNode.Parse(http.GetStringAsync(backend + "/stand-in/state").Result);
	}

	/// <summary>Gives a character money, as only a test may.</summary>
	public static void Give(string accessToken, int cry, int cr)
	{
		string url = string.Format("{0}/stand-in/give?token={1}&cry={2}&cr={3}", backend, Uri.EscapeDataString(accessToken), cry, cr);
		http.PostAsync(url, new StringContent("")).Result.EnsureSuccessStatusCode();
	}

	public static int FreePort()
	{
		var listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		int port = ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		return port;
	}
}
