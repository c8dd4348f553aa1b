// Stand-in for the Unity engine: UnityEngine.SocialPlatforms (platform, user profile, local user).
// The one account here is the machine's user; Social and the Play Games stand-in share it.
using System;

namespace UnityEngine.SocialPlatforms
{
	public interface IUserProfile
	{
		string userName { get; }
		string id { get; }
	}

	public interface ILocalUser : IUserProfile
	{
		bool authenticated { get; }
		void Authenticate(Action<bool> callback);
	}

	public interface ISocialPlatform
	{
		ILocalUser localUser { get; }
	}

	public partial class LocalUser : ILocalUser
	{
		public static readonly LocalUser machine = new LocalUser();

		public bool authenticated { get; private set; }

		public string userName
		{
			get { return authenticated ? Environment.UserName : ""; }
		}

		public string id
		{
			get { return authenticated ? "local-" + Environment.UserName : "0"; }
		}

		// The machine's user is always there to sign in.
		public void Authenticate(Action<bool> callback)
		{
			authenticated = true;
			callback(true);
		}

		public void SignOut()
		{
			authenticated = false;
		}
	}

	public partial class Local : ISocialPlatform
	{
		public ILocalUser localUser
		{
			get { return LocalUser.machine; }
		}
	}
}
