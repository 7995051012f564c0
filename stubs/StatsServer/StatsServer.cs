// A plain stand-in for the game's statistics server (thecube/createProfile and thecube/updatescores),
// listening on loopback only. The game's requests reach it as an HTTP proxy, so the request line may carry
// an absolute URL; only the end of the path counts. createProfile answers NAME new ids, one per line,
// counting up from 1000. updatescores keeps the Scores it is sent and answers an http:// address line
// followed by the GameStats lines of the file it was started with. Anything else is 404.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

public class StatsServer : IDisposable
{
	public int Port;
	public List<string> ReceivedScores = new List<string>();

	private TcpListener listener;
	private Thread thread;
	private List<string> gameStats = new List<string>();
	private int nextId = 1000;

	public StatsServer(string gameStatsFile, int port = 0) {
		if (gameStatsFile != null) {
			foreach (string line in File.ReadAllText(gameStatsFile).Split('\n')) {
				string l = line.TrimEnd('\r');
				if (l != string.Empty && !l.Contains("http://") && !l.Contains("https://")) {
					gameStats.Add(l);
				}
			}
		}
		listener = new TcpListener(IPAddress.Loopback, port);
		listener.Start();
		Port = ((IPEndPoint)listener.LocalEndpoint).Port;
		thread = new Thread(Accept);
		thread.IsBackground = true;
		thread.Start();
	}

	public void Dispose() {
		listener.Stop();
		thread.Join(1000);
	}

	private void Accept() {
		try {
			while (true) {
				TcpClient client = listener.AcceptTcpClient();
				ThreadPool.QueueUserWorkItem(delegate { Handle(client); });
			}
		} catch (SocketException) {
		} catch (ObjectDisposedException) {
		}
	}

	private void Handle(TcpClient client) {
		try {
			using (client) {
				client.ReceiveTimeout = 5000;
				NetworkStream stream = client.GetStream();
				// request line and headers, up to the blank line
				MemoryStream head = new MemoryStream();
				while (head.Length < 4 || Encoding.ASCII.GetString(head.ToArray(), (int)head.Length - 4, 4) != "\r\n\r\n") {
					int b = stream.ReadByte();
					if (b < 0) return;
					head.WriteByte((byte)b);
				}
				string[] lines = Encoding.ASCII.GetString(head.ToArray()).Split(new string[] { "\r\n" }, StringSplitOptions.None);
				string path = lines[0].Split(' ')[1].Split('?')[0];
				int length = 0;
				foreach (string line in lines) {
					int colon = line.IndexOf(':');
					if (colon < 0) continue;
					string name = line.Substring(0, colon).Trim().ToLowerInvariant();
					string value = line.Substring(colon + 1).Trim();
					if (name == "content-length") length = int.Parse(value);
					if (name == "expect" && value.ToLowerInvariant() == "100-continue") Write(stream, "HTTP/1.1 100 Continue\r\n\r\n");
				}
				byte[] body = new byte[length];
				for (int read = 0; read < length; ) {
					int n = stream.Read(body, read, length - read);
					if (n <= 0) return;
					read += n;
				}
				Dictionary<string, string> form = new Dictionary<string, string>();
				foreach (string pair in Encoding.UTF8.GetString(body).Split('&')) {
					if (pair == string.Empty) continue;
					string[] kv = pair.Split(new char[] { '=' }, 2);
					form[Decode(kv[0])] = kv.Length > 1 ? Decode(kv[1]) : string.Empty;
				}
				string status = "200 OK";
				string answer;
				if (path.EndsWith("thecube/createProfile")) {
					int count;
					int.TryParse(form.ContainsKey("NAME") ? form["NAME"] : "0", out count);
					StringBuilder ids = new StringBuilder();
					for (int i = 0; i < count; i++) {
						ids.Append(Interlocked.Increment(ref nextId) - 1).Append('\n');
					}
					answer = ids.ToString();
				} else if (path.EndsWith("thecube/updatescores")) {
					lock (ReceivedScores) {
						ReceivedScores.Add(form.ContainsKey("Scores") ? form["Scores"] : string.Empty);
					}
					answer = "http://127.0.0.1:" + Port + "/\n" + string.Join("\n", gameStats.ToArray());
				} else {
					status = "404 Not Found";
					answer = "Not found\n";
				}
				byte[] data = Encoding.UTF8.GetBytes(answer);
				Write(stream, "HTTP/1.1 " + status + "\r\nContent-Type: text/plain; charset=utf-8\r\nContent-Length: " + data.Length + "\r\nConnection: close\r\n\r\n");
				stream.Write(data, 0, data.Length);
			}
		} catch (Exception e) {
			Console.Error.WriteLine("StatsServer: " + e.Message);
		}
	}

	private static void Write(Stream stream, string text) {
		byte[] bytes = Encoding.ASCII.GetBytes(text);
		stream.Write(bytes, 0, bytes.Length);
	}

	private static string Decode(string s) {
		return Uri.UnescapeDataString(s.Replace('+', ' '));
	}

	// StatsServer [gameStatsFile] [port]: prints the port and runs until Enter (or until killed).
	public static void Main(string[] args) {
		using (StatsServer server = new StatsServer(args.Length > 0 ? args[0] : null, args.Length > 1 ? int.Parse(args[1]) : 0)) {
			Console.WriteLine(server.Port);
			if (Console.ReadLine() == null) {
				Thread.Sleep(Timeout.Infinite);
			}
		}
	}
}
