using System.Collections.Generic;
using Newtonsoft.Json;

namespace Zenmetor.ContractKiller3.Model
{
	/// <summary>
	/// Base of every reference row; ids are unique over all tables.
	/// </summary>
	public class EntityRef
	{
		public string id;
		public string lid;

		/// <summary>
		/// Field values replaced by the override patches active now (see Reference.RefreshEntities).
		/// </summary>
		[JsonIgnore]
		public Dictionary<string, object> patched = new Dictionary<string, object>();

		/// <summary>
		/// The override-patched value of a field, or its own value when no patch is active.
		/// </summary>
		protected T Patched<T>(string field, T value)
		{
			object patchedValue;
			return patched.TryGetValue(field, out patchedValue) ? (T)patchedValue : value;
		}

		public string Get_lid()
		{
			return Patched("lid", lid);
		}
	}

	/// <summary>
	/// A row whose Parents must all be earned before it opens (missions, upgrades).
	/// </summary>
	public class TreeNodeRef : EntityRef
	{
		public List<TreeNodeRef> Parents = new List<TreeNodeRef>();
	}

	/// <summary>
	/// Marks items that are held as counts in the inventory.
	/// </summary>
	public interface ICountableRef
	{
	}

	public interface IPowerRef
	{
		int power { get; }
	}

	public interface ITierRef
	{
		int tier { get; }
	}

	/// <summary>
	/// Items whose assets come in a downloadable pack.
	/// </summary>
	public interface IPackRef
	{
		string pack_id { get; }
	}

	public interface IUpgradableParameterInfoProvider
	{
		string Id { get; }
		IPowerRef Ref { get; }
	}
}
