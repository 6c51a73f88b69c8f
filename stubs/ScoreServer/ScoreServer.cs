// Stand-in for the web leaderboard's score server (ProtoNet's submit and list URLs), answering through the WWW stand-in's
// handlers: each name's best score on each board, kept in the server folder (StubEngine.ServerPath); a list answers the
// board's [name, score] rows, best first (every time span answers the all-time bests).
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using UnityEngine;

public static class ScoreServer
{
	const string STORE = "scores";

	/// <summary>Answers the posts to the submit and list URLs from now on.</summary>
	public static void Register(string submitUrl, string listUrl)
	{
		var boards = StubEngine.LoadStore<Dictionary<string, Dictionary<string, int>>>(STORE);
		WWW.RegisterHandler(submitUrl, (url, body) =>
		{
			Dictionary<string, string> form = Form(body);
			Dictionary<string, int> board = Board(boards, form["challengeId"]);
			int score = int.Parse(form["score"]), best;
			if (!board.TryGetValue(form["name"], out best) || score > best)
			{
				board[form["name"]] = score;
				StubEngine.SaveStore(STORE, boards);
			}
			return "pass";
		});
		WWW.RegisterHandler(listUrl, (url, body) => JsonConvert.SerializeObject(Board(boards, Form(body)["challengeId"]).OrderByDescending(row => row.Value).Select(row => new object[] { row.Key, row.Value })));
	}

	static Dictionary<string, int> Board(Dictionary<string, Dictionary<string, int>> boards, string id)
	{
		Dictionary<string, int> board;
		if (!boards.TryGetValue(id, out board))
		{
			boards[id] = board = new Dictionary<string, int>();
		}
		return board;
	}

	/// <summary>The fields of a form post: "name=value&amp;name=value", each part URL-escaped.</summary>
	static Dictionary<string, string> Form(byte[] body)
	{
		return Encoding.UTF8.GetString(body).Split('&').Select(field => field.Split('=')).ToDictionary(pair => WebUtility.UrlDecode(pair[0]), pair => WebUtility.UrlDecode(pair[1]));
	}
}
