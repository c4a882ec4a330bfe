/*
 * Time-limited event that also holds a downloadable image, read from the template's "img" string
 * before the base initialization runs.
 */
using Ixtarex.Engine;
using Ixtarex.OnlinePlatform;
using Newtonsoft.Json.Linq;

namespace Game
{
	public class MenuImageEvent : TimeLimitedEvent
	{
		public DownloadableAsset Image { get; protected set; }

		public override bool Initialize(SocialEvent osirisEvent, int priority, JObject template)
		{
			Image = (DownloadableAsset)(string)template["img"];

			return base.Initialize(osirisEvent, priority, template);
		}
	}
}
