using UnityEngine;

namespace Services
{
	/// <summary>
	/// Every device is treated as supported.
	/// </summary>
	public class Compatibility : Service
	{
		public Compatibility()
		{
		}
		
		public bool CheckDeviceCompatibility()
		{
            // Currently there is no need to check device
			return true;
		}
	}
}
