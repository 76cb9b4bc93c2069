// Stands in for the game's server, which is not rebuilt: the handler the player registers on the back-end stand-in.
// It answers each custom game-server message, {"command": name, "parameters": {...}}, by running that command with
// the game's own server rules (the code CGSOffline runs) on the player's state saved in the data folder.
using System;
using System.Reflection;
using Newtonsoft.Json.Linq;
using Services;
using Zenmetor.ContractKiller3.Game.Server;

public class GameServer : CGSOffline
{
	/// <summary>Makes a new game server the one the back end hands custom messages to.</summary>
	public static void Register()
	{
		zenmetor.Telbeto.Telbeto.CustomGameServerHandler = new GameServer().Answer;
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
}
