using System;
using Zenmetor.JSON;

namespace Zenmetor.ContractKiller3.Game.Server
{
	/// <summary>
	/// A command to the game server: its request parameters, answered once with a response.
	/// </summary>
	public abstract class Cmd
	{
		/// <summary>The name the server knows the command by, e.g. "buyArmor".</summary>
		public string name
		{
			get { return GetType().Name.Substring("Cmd_".Length); }
		}

		public abstract object RequestParameters { get; }

		/// <summary>Answers the command with the server's JSON response.</summary>
		public abstract void RespondJson(string json);
	}

	public abstract class Cmd<TParameters, TResponse> : Cmd
	{
		public TParameters parameters;

		public event Action<TResponse> OnResponse;

		public override object RequestParameters
		{
			get { return parameters; }
		}

		public void Respond(TResponse response)
		{
			LangUtils.InvokeEvent(OnResponse, response);
		}

		public override void RespondJson(string json)
		{
			Respond(JSONCodec.Decode<TResponse>(json));
		}
	}

	/// <summary>
	/// Parameters of a purchase: the store item and what the client paid for it.
	/// </summary>
	public class BuyParameters
	{
		public string itemId;
		public Model.CountableItem.Type currencyType;
		public int currencyAmount;
		public bool withConversion;
	}
}
