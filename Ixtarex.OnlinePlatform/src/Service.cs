/*
 * Base for the online services. Session has an internal setter, so it is assigned from within this
 * assembly. The federation, the default cancellation token and JSON requests are all read through
 * Session, so these members throw if Session is null.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Ixtarex.OnlinePlatform
{
	public abstract class Service
	{
		/// <summary>
		/// Contains authorisation information for a user.
		/// </summary>
		public Session Session { get; internal set; }


		protected Federation Federation => Session.Federation;
		protected CancellationToken CancellationToken => Session.CancellationToken;

		// shortcuts
		protected Task<JsonResponse> JsonRequest(FedRequestMessage request, CancellationToken ct) => Session.JsonRequest(request, ct);
	}

}
