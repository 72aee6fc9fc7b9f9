// Stands in for the game's score server (scoring.php behind UServerConnectionBase): an HTTP server
// on 127.0.0.1 at a free port that keeps in memory what it is sent (leaderboard scores, beat-score
// challenges, rewards) and answers each message in the shape the client code reads. The body is
// the signature and nonce (hex) followed by the JSON message; the signature is not checked.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace ScoreServer
{
	public class ScoreServerStandIn : IDisposable
	{
		public class Score
		{
			public int Value;
			public string UserData;
		}

		public class Challenge
		{
			public int Id;
			public string ChallengeData;
			public string ChallengerUserID;
			public int ChallengerScore;
			public string ChallengerUserData;
			public string ChallengedUserID;
			public int ChallengedScore;
			public string ChallengedUserData = "0";
		}

		readonly object gate = new object();
		// leaderboard id -> user id -> best score
		readonly Dictionary<string, Dictionary<string, Score>> scores = new Dictionary<string, Dictionary<string, Score>>();
		readonly List<Challenge> challenges = new List<Challenge>();
		// user id or device id -> coins and petrol waiting to be given
		readonly Dictionary<string, int[]> rewards = new Dictionary<string, int[]>();
		readonly List<string> received = new List<string>();
		int nextChallengeId = 1;
		HttpListener listener;

		public int Port { get; private set; }

		/// <summary>Starts listening on 127.0.0.1 at a free port, which it returns.</summary>
		public int Start()
		{
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			Port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			listener = new HttpListener();
			listener.Prefixes.Add("http://127.0.0.1:" + Port + "/");
			listener.Start();
			Task.Run(Serve);
			return Port;
		}

		public void Stop()
		{
			if (listener != null && listener.IsListening)
				listener.Close();
		}

		public void Dispose()
		{
			Stop();
		}

		/// <summary>Points the game's server host name at this server through GAME_HOSTS, keeping the
		/// other entries there.</summary>
		public void ServeHost(string hostName)
		{
			string old = Environment.GetEnvironmentVariable("GAME_HOSTS") ?? string.Empty;
			List<string> pairs = old.Split(',', StringSplitOptions.RemoveEmptyEntries)
				.Where(p => p.Split('=')[0].Trim() != hostName).ToList();
			pairs.Add(hostName + "=127.0.0.1:" + Port);
			Environment.SetEnvironmentVariable("GAME_HOSTS", string.Join(",", pairs));
		}

		/// <summary>The JSON messages received, in order.</summary>
		public List<string> Received
		{
			get { lock (gate) return new List<string>(received); }
		}

		public List<Challenge> Challenges
		{
			get { lock (gate) return challenges.ToList(); }
		}

		/// <summary>The best score kept for a user on a leaderboard, or null.</summary>
		public Score GetScore(string leaderboard, string userID)
		{
			lock (gate)
			{
				Dictionary<string, Score> board;
				Score s;
				return scores.TryGetValue(leaderboard, out board) && board.TryGetValue(userID, out s) ? s : null;
			}
		}

		/// <summary>Test only: another player's client submitted this score.</summary>
		public void SetScoreForTest(string leaderboard, string userID, int score, string userData = "0")
		{
			Answer(JsonSerializer.Serialize(new { messageType = "setScore", leaderboard, userID, score, userData }));
		}

		/// <summary>Test only: another player's client created this challenge; returns its id.</summary>
		public int AddChallengeForTest(string challengerUserID, string challengedUserID, int score, string challengeData, string userData = "0")
		{
			string reply = Answer(JsonSerializer.Serialize(new { messageType = "createBeatScoreChallenge", userID = challengerUserID, friendID = challengedUserID, score, challengeData, userData }));
			return JsonDocument.Parse(reply).RootElement.GetProperty("challengeID").GetInt32();
		}

		/// <summary>Test only: a reward waiting for a user id or device id, given once on getRewards.</summary>
		public void AddRewardForTest(string userOrDeviceID, int coins, int petrol)
		{
			lock (gate)
			{
				int[] r;
				if (!rewards.TryGetValue(userOrDeviceID, out r))
					rewards[userOrDeviceID] = r = new int[2];
				r[0] += coins;
				r[1] += petrol;
			}
		}

		async Task Serve()
		{
			while (listener.IsListening)
			{
				HttpListenerContext ctx;
				try
				{
					ctx = await listener.GetContextAsync();
				}
				catch (Exception)
				{
					return;
				}
				try
				{
					string body;
					using (System.IO.StreamReader r = new System.IO.StreamReader(ctx.Request.InputStream, Encoding.ASCII))
						body = r.ReadToEnd();
					int start = body.IndexOf('{');
					string reply = null;
					if (ctx.Request.HttpMethod == "POST" && ctx.Request.Url.AbsolutePath.EndsWith("/scoring.php") && start >= 0)
						reply = Answer(body.Substring(start));
					ctx.Response.StatusCode = reply != null ? 200 : 400;
					byte[] bytes = Encoding.UTF8.GetBytes(reply ?? "{\"error\":\"bad request\"}");
					ctx.Response.ContentType = "application/json";
					ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
				}
				catch (Exception)
				{
					ctx.Response.StatusCode = 400;
				}
				ctx.Response.Close();
			}
		}

		/// <summary>Keeps what one message says and returns the JSON reply, or null for a message
		/// that is not understood.</summary>
		string Answer(string json)
		{
			JsonElement m;
			try
			{
				m = JsonDocument.Parse(json).RootElement;
			}
			catch (JsonException)
			{
				return null;
			}
			string type = Str(m, "messageType");
			string user = Str(m, "userID") ?? string.Empty;
			Dictionary<string, object> reply = new Dictionary<string, object> { { "messageType", type } };
			lock (gate)
			{
				received.Add(json);
				switch (type)
				{
				case "setScore":
				{
					string lb = Str(m, "leaderboard") ?? string.Empty;
					Dictionary<string, Score> board;
					if (!scores.TryGetValue(lb, out board))
						scores[lb] = board = new Dictionary<string, Score>();
					Score s;
					int value = Int(m, "score");
					if (!board.TryGetValue(user, out s) || value > s.Value)
						board[user] = s = new Score { Value = value, UserData = Str(m, "userData") ?? "0" };
					reply["leaderboard"] = lb;
					reply["score"] = s.Value;
					break;
				}
				case "getFriendScore":
				{
					string lb = Str(m, "leaderboard") ?? string.Empty;
					List<object> list = new List<object>();
					Dictionary<string, Score> board;
					if (scores.TryGetValue(lb, out board) && m.TryGetProperty("userIDs", out JsonElement ids) && ids.ValueKind == JsonValueKind.Array)
						foreach (JsonElement id in ids.EnumerateArray())
						{
							Score s;
							if (id.ValueKind == JsonValueKind.String && board.TryGetValue(id.GetString(), out s))
								list.Add(new Dictionary<string, object> { { "id", id.GetString() }, { "score", s.Value }, { "userData", s.UserData } });
						}
					reply["leaderboard"] = lb;
					reply["scoreArray"] = list;
					break;
				}
				case "getRewards":
				{
					int coins = 0, petrol = 0;
					foreach (string key in new[] { user, Str(m, "did") })
					{
						int[] r;
						if (!string.IsNullOrEmpty(key) && rewards.TryGetValue(key, out r))
						{
							coins += r[0];
							petrol += r[1];
							rewards.Remove(key);
						}
					}
					reply["coins"] = coins;
					reply["petrol"] = petrol;
					break;
				}
				case "createBeatScoreChallenge":
				{
					Challenge c = new Challenge
					{
						Id = nextChallengeId++,
						ChallengeData = Str(m, "challengeData") ?? string.Empty,
						ChallengerUserID = user,
						ChallengerScore = Int(m, "score"),
						ChallengerUserData = Str(m, "userData") ?? "0",
						ChallengedUserID = Str(m, "friendID"),
					};
					challenges.Add(c);
					reply["challengeID"] = c.Id;
					break;
				}
				case "getUserChallenges":
				{
					List<object> list = new List<object>();
					foreach (Challenge c in challenges)
						if (c.ChallengerUserID == user || c.ChallengedUserID == user)
							list.Add(new Dictionary<string, object>
							{
								{ "challengeID", c.Id }, { "challengeData", c.ChallengeData },
								{ "challengerUserID", c.ChallengerUserID }, { "challengerScore", c.ChallengerScore }, { "challengerUserData", c.ChallengerUserData },
								{ "challengedUserID", c.ChallengedUserID }, { "challengedScore", c.ChallengedScore }, { "challengedUserData", c.ChallengedUserData },
							});
					reply["challenges"] = list;
					break;
				}
				case "cancelChallenge":
				{
					int id = Int(m, "challengeID");
					int removed = challenges.RemoveAll(c => c.Id == id && (c.ChallengerUserID == user || c.ChallengedUserID == user));
					reply["challengeID"] = id;
					reply["cancelled"] = removed > 0;
					break;
				}
				case "setChallengeScore":
				{
					int id = Int(m, "challengeID");
					Challenge c = challenges.Find(x => x.Id == id && x.ChallengedUserID == user);
					if (c != null)
					{
						c.ChallengedScore = Int(m, "score");
						c.ChallengedUserData = Str(m, "userData") ?? "0";
					}
					reply["challengeID"] = id;
					reply["updated"] = c != null;
					break;
				}
				default:
					return null;
				}
			}
			return JsonSerializer.Serialize(reply);
		}

		static string Str(JsonElement m, string name)
		{
			return m.TryGetProperty(name, out JsonElement e) && e.ValueKind == JsonValueKind.String ? e.GetString() : null;
		}

		static int Int(JsonElement m, string name)
		{
			return m.TryGetProperty(name, out JsonElement e) && e.ValueKind == JsonValueKind.Number ? e.GetInt32() : 0;
		}
	}
}
