/*
 * Keeps one Crm per credential, building it from this service's session on first request and
 * returning that same instance on every later call.
 */
using System.Collections.Generic;

namespace Ixtarex.OnlinePlatform
{
	public class CrmService : Service
	{
		private Dictionary<Credential, Crm> configurations = new Dictionary<Credential, Crm>();
		
		public Crm GetCRM()
		{
			return GetCRM(Credential.Me);
		}

		public Crm GetCRM(Credential credential)
		{
			if (!configurations.ContainsKey(credential))
			{
				configurations[credential] = new Crm(Session, credential);
			}

			return configurations[credential];
		}
	}
}
