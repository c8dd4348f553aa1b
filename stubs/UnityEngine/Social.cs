// Stand-in for the Unity engine: Social, the active social platform and its local user.
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
	public static partial class Social
	{
		// The local platform until a sign-in service (Play Games) activates itself.
		public static ISocialPlatform Active { get; set; } = new Local();

		public static ILocalUser localUser
		{
			get { return Active.localUser; }
		}
	}
}
