/*
 * Copies a room's unit nodes into a list and answers queries through specification objects: Get
 * returns the first node a specification accepts and GetAll every accepted node, both in list
 * order. The specifications match by node class, by player node type, or by objective type among
 * objective player nodes.
 */
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The nodes of a room, queried by specification.
	/// </summary>
	public class RoomNodes
	{
		readonly List<UnitNode> _nodes;

		public RoomNodes(IEnumerable<UnitNode> nodes)
		{
			// The nodes are copied into a new list, so later changes to the source sequence do not
			// reach the room.
			_nodes = new List<UnitNode>(nodes);
		}

		public List<UnitNode> GetAllNodes()
		{
			// Hands out the list itself, so a caller's changes alter the room's nodes.
			return _nodes;
		}

		public UnitNode Get(INodeSpecification specification)
		{
			// List.Find returns null when no node satisfies the specification.
			return _nodes.Find(specification.IsSatisfiedBy);
		}

		public List<UnitNode> GetAll(INodeSpecification specification)
		{
			// Returns an empty list, not null, when nothing matches.
			return _nodes.FindAll(specification.IsSatisfiedBy);
		}
	}

	public interface INodeSpecification
	{
		bool IsSatisfiedBy(UnitNode node);
	}

	/// <summary>Nodes of a node class.</summary>
	public class NodeTypeSpecification<T> : INodeSpecification where T : UnitNode
	{
		public bool IsSatisfiedBy(UnitNode node)
		{
			return node is T;
		}
	}

	/// <summary>Player nodes of a node type.</summary>
	public class NodePlayerTypeSpecification : INodeSpecification
	{
		readonly PlayerNode.NodeType _type;

		public NodePlayerTypeSpecification(PlayerNode.NodeType type)
		{
			_type = type;
		}

		public bool IsSatisfiedBy(UnitNode node)
		{
			var playerNode = node as PlayerNode;
			// `as` yields null for nodes that are not player nodes, so they never match.
			return playerNode != null && playerNode.Type == _type;
		}
	}

	/// <summary>Objective player nodes of an objective type.</summary>
	public class NodePlayerTypeObjectiveSpecification : INodeSpecification
	{
		readonly PlayerNode.ObjectiveType _type;

		public NodePlayerTypeObjectiveSpecification(PlayerNode.ObjectiveType type)
		{
			_type = type;
		}

		public bool IsSatisfiedBy(UnitNode node)
		{
			var playerNode = node as PlayerNode;
			// The node type is checked first, so a non-objective node never matches even if its
			// objective type equals _type.
			return playerNode != null && playerNode.Type == PlayerNode.NodeType.Objective && playerNode.NodeObjectiveType == _type;
		}
	}
}
