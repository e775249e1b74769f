using System;

namespace EvteTo.net.RBDAutomation
{

	/// <summary>
	/// Base class for managers working against an RbdClient.
	/// </summary>
	public class RbdBaseManager
	{
		protected readonly RbdClient _rbdClient;

		/// <summary>
		/// Create a new RbdBaseManager object
		/// </summary>
		public RbdBaseManager(RbdClient client)
		{
			if (client == null)
				throw new ArgumentNullException("client");

			// A null client is rejected here, so derived managers can use _rbdClient without
			// checking it.
			_rbdClient = client;
		}
	}

}
