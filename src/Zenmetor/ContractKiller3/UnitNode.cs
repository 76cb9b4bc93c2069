using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// A place in a room; Frontline grows towards the room's exit.
	/// </summary>
	public class UnitNode : MonoBehaviour
	{
		public int Frontline;
		public Room ParentRoom { get; set; }
		public List<UnitNodeLink> Links = new List<UnitNodeLink>();
	}

	/// <summary>
	/// A way from one node to another.
	/// </summary>
	public class UnitNodeLink
	{
		public UnitNode LinkedNode;
	}

	/// <summary>
	/// A way from a player node, taken with the movement button of its side.
	/// </summary>
	public class PlayerNodeLink : UnitNodeLink
	{
		public enum SideType
		{
			Left,
			Forward,
			Right,
		}

		public SideType Side;
	}

	/// <summary>
	/// A cover the player can stand at. Its links come from the Left, Forward and Right nodes.
	/// </summary>
	public class PlayerNode : UnitNode
	{
		public enum NodeType
		{
			Cover,
			Objective,
			Finish,
		}

		public enum ObjectiveType
		{
			None,
			Intel,
			InfiltrateExit,
		}

		public NodeType Type;
		public ObjectiveType NodeObjectiveType;
		public bool IsVisible = true;
		/// <summary>A node passed through on the way to its first link.</summary>
		public bool IsTransitional;
		public PlayerNode Left;
		public PlayerNode Forward;
		public PlayerNode Right;

		void Awake()
		{
			AddLink(PlayerNodeLink.SideType.Left, Left);
			AddLink(PlayerNodeLink.SideType.Forward, Forward);
			AddLink(PlayerNodeLink.SideType.Right, Right);
		}

		void AddLink(PlayerNodeLink.SideType side, PlayerNode node)
		{
			if (node != null)
			{
				Links.Add(new PlayerNodeLink { Side = side, LinkedNode = node });
			}
		}

		public PlayerNode GetLinked(PlayerNodeLink.SideType side)
		{
			var link = Links.Find(l => l is PlayerNodeLink && ((PlayerNodeLink)l).Side == side);
			return link == null ? null : link.LinkedNode as PlayerNode;
		}
	}
}
