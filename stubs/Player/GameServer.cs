// Stands in for the game's server, which is not rebuilt: the handler the player registers on the back-end stand-in.
// It answers each custom game-server message, {"command": name, "parameters": {...}}, by running that command with
// the game's own server rules (the code CGSOffline runs) on the player's state saved in the data folder. Its mailbox
// and leaderboards are the back end's: it posts the player's VP on the permanent board once it changes, runs the PvP
// event of the reference, posts the player's event points on the event's board once a fight has raised them, mails the
// player their rank once the event has ended and pays the rank's reward when that mail is marked read. It gives the
// back end the save's nickname, which the player's rows carry.
using System;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json.Linq;
using Services;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.JSON;
using zenmetor.Telbeto;

public class GameServer : CGSOffline
{
	/// <summary>The permanent board of VP, which the Leaderboards tab shows.</summary>
	private const string VPBoard = "TopScoreVP";
	private const string EventFinished = "PVPEventFinished";
	private static readonly PlayerInfo EventSender = new PlayerInfo("uid_PVPEvent", "PVPEvent");

	/// <summary>Makes a new game server the one the back end hands custom messages to.</summary>
	public static void Register()
	{
		Telbeto.CustomGameServerHandler = new GameServer().Answer;
	}

	private static string PlayerId
	{
		get { return Telbeto.Instance.playerInfo.playerId; }
	}

	private string Answer(string body)
	{
		JObject message = JObject.Parse(body);
		Type type = typeof(Cmd).Assembly.GetType(typeof(Cmd).Namespace + ".Cmd_" + (string)message["command"], true);
		Cmd cmd = (Cmd)Activator.CreateInstance(type);
		FieldInfo parameters = type.GetField("parameters");
		parameters.SetValue(cmd, message["parameters"].ToObject(parameters.FieldType));
		return Answer(cmd);
	}

	protected override object Run(Cmd cmd, DateTime now)
	{
		FinishEndedEvent(now);
		Cmd_markMailMessagesAsRead read = cmd as Cmd_markMailMessagesAsRead;
		if (read != null)
		{
			foreach (MailMessage mail in Telbeto.Inbox(PlayerId).FindAll(m => !m.isRead && m.subject == EventFinished && read.parameters.idContainer.ids.Contains(m.id)))
			{
				PVPEventFinishedBody finished = JSONCodec.Decode<PVPEventFinishedBody>(mail.body);
				_rules.PVPEventFinished(finished.leaderboardRank, finished.leaderboard, now);
			}
		}
		int vp = _rules.gameState.pvpWinPoints, ap = _rules.gameState.AP;
		object response = base.Run(cmd, now);
		GameState state = _rules.gameState;
		if (state.pvpWinPoints != vp)
		{
			Post(VPBoard, state.pvpWinPoints);
		}
		if (state.AP > ap)
		{
			Boards(now).FindAll(b => b.leaderboard == state.PlayerData.CurrentEventName).ForEach(b => Post(b.leaderboardTelbeToName, state.AP));
		}
		if ((cmd is Cmd_startSession || cmd is Cmd_changeNickname) && !string.IsNullOrEmpty(state.nickname))
		{
			Telbeto.SetNickName(PlayerId, state.nickname);
		}
		return response;
	}

	private static void Post(string board, long score)
	{
		Telbeto.Instance.SetLeaderboardEntry(new LeaderboardEntry(board, PlayerId, score), m => { });
	}

	protected override List<LeaderboardInfo> SyncLeaderboards(DateTime now)
	{
		List<LeaderboardInfo> boards = Boards(now);
		_rules.UpdateLeaderboardsParams(boards, now);
		return boards;
	}

	/// <summary>
	/// The permanent VP board, which never ends, and the board of the round of each PvP event of the
	/// reference that runs now, which ends with its round.
	/// </summary>
	private List<LeaderboardInfo> Boards(DateTime now)
	{
		List<LeaderboardInfo> boards = new List<LeaderboardInfo> { new LeaderboardInfo { leaderboard = VPBoard, leaderboardTelbeToName = VPBoard, end = DateTime.MaxValue } };
		foreach (PVPEventRef pvpEvent in _rules.reference.GetAll<PVPEventRef>())
		{
			long round = (long)((now - DateTime.UnixEpoch).TotalHours / pvpEvent.duration_hours);
			boards.Add(new LeaderboardInfo
			{
				leaderboard = pvpEvent.id,
				leaderboardTelbeToName = pvpEvent.id + "_" + round,
				end = DateTime.UnixEpoch.AddHours((round + 1) * pvpEvent.duration_hours)
			});
		}
		return boards;
	}

	/// <summary>
	/// Once the round the player's state holds has ended, the state takes the boards that run now,
	/// and the player, when they have an entry on the ended board, is mailed their rank there.
	/// </summary>
	private void FinishEndedEvent(DateTime now)
	{
		PlayerData player = _rules.gameState.PlayerData;
		List<LeaderboardInfo> boards = Boards(now);
		string ended = player.ActiveLeaderboards.Find(name => !boards.Exists(b => b.leaderboardTelbeToName == name));
		if (ended == null)
		{
			return;
		}
		string eventId = player.CurrentEventName, playerId = PlayerId;
		SyncLeaderboards(now);
		Telbeto.Instance.GetLeaderboardEntries(ended, new List<string> { playerId }, EntityType.PLAYER, message =>
		{
			if (message.succeeded && message.response.entries.Count > 0)
			{
				PVPEventFinishedBody body = new PVPEventFinishedBody { leaderboard = eventId, leaderboardRank = message.response.entries[0].entryValueRank };
				Telbeto.SendMail(playerId, EventSender, EventFinished, JSONCodec.Encode(body));
			}
		}, 0f);
	}

	protected override PlayerInfo FindAttacker(string playerId)
	{
		return MailOffline.FindAttacker(Telbeto.Inbox(PlayerId), playerId);
	}

	protected override string ReceiveAttackMessage(string nickname, RewardData reward)
	{
		return Telbeto.SendMail(PlayerId, new PlayerInfo("uid_" + nickname, nickname), "Attack", JSONCodec.Encode(new AttackBody { data = reward })).id;
	}
}
