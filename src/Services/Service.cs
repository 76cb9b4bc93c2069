/*
 * Base for app services: StartUp marks a service Running and ShutDown marks it Stoped. Update,
 * DrawUnityGUI and OnApplicationPause do nothing unless overridden.
 */
namespace Services
{
	public abstract class Service
	{
		public enum SrvState
		{
			Undefined = 0,
			Running,
			Stoped
		};
		public SrvState srvState = SrvState.Undefined;
		
		protected Service()
		{
		}

		public virtual void StartUp()
		{
			srvState = SrvState.Running;
		}

		public virtual void ShutDown()
		{
			srvState = SrvState.Stoped;
		}

		public virtual void Update()
		{
		}

		public virtual void DrawUnityGUI()
		{
		}
		
		public virtual void OnApplicationPause(bool pause)
		{
		}
	}
}
