using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Model
{
	/// <summary>
	/// The design tables; one id space over all of them.
	/// </summary>
	public interface IReference
	{
		/// <summary>The row with this id, or null (logged as an error) if absent or not a T.</summary>
		T Get<T>(string id) where T : EntityRef;

		/// <summary>The row with this id, or null if absent or not a T.</summary>
		T Find<T>(string id) where T : EntityRef;

		/// <summary>Every row that is a T, in table order.</summary>
		List<T> GetAll<T>() where T : EntityRef;
	}
}
