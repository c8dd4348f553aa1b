// Stand-in for the Google Play Games SDK (GooglePlayGames, GooglePlayGames.BasicApi): signs in the machine's user;
// with STANDIN_SIGNIN_FAILS=1 in the environment every sign-in fails.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi
{
	/// <summary>
	/// Only two codes exist here; the SDK's CommonStatusCodes has many more, and gives these two
	/// the same values.
	/// </summary>
	public enum CommonStatusCodes
	{
		Success = 0,
		SignInRequired = 4
	}

	public class PlayGamesClientConfiguration
	{
		public readonly List<string> scopes;

		private PlayGamesClientConfiguration(List<string> scopes)
		{
			this.scopes = scopes;
		}

		/// <summary>
		/// This builder keeps only OAuth scopes; the SDK's builder also has other options, such as
		/// requesting a server auth code.
		/// </summary>
		public class Builder
		{
			private readonly List<string> scopes = new List<string>();

			public Builder AddOauthScope(string scope)
			{
				scopes.Add(scope);
				return this;
			}

			public PlayGamesClientConfiguration Build()
			{
				return new PlayGamesClientConfiguration(scopes);
			}
		}
	}
}

namespace GooglePlayGames
{
	using GooglePlayGames.BasicApi;

	public class PlayGamesPlatform : ISocialPlatform
	{
		public static bool DebugLogEnabled { get; set; }

		private static PlayGamesPlatform instance;

		private readonly PlayGamesClientConfiguration configuration;

		private PlayGamesPlatform(PlayGamesClientConfiguration configuration)
		{
			this.configuration = configuration;
		}

		public static PlayGamesPlatform Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new PlayGamesPlatform(new PlayGamesClientConfiguration.Builder().Build());
				}
				return instance;
			}
		}

		public static void InitializeInstance(PlayGamesClientConfiguration configuration)
		{
			instance = new PlayGamesPlatform(configuration);
		}

		public static PlayGamesPlatform Activate()
		{
			Social.Active = Instance;
			return Instance;
		}

		public ILocalUser localUser
		{
			get { return LocalUser.machine; }
		}

		public void Authenticate(Action<bool> callback)
		{
			// As with no account or no network.
			if (Environment.GetEnvironmentVariable("STANDIN_SIGNIN_FAILS") == "1")
			{
				Log("sign-in failed");
				callback(false);
				return;
			}
			LocalUser.machine.Authenticate(success =>
			{
				Log("signed in " + localUser.userName + " with scopes " + string.Join(",", configuration.scopes));
				callback(success);
			});
		}

		// The server auth code is made from the signed-in user's name; without a sign-in there is none.
		public void GetServerAuthCode(Action<CommonStatusCodes, string> callback)
		{
			if (!localUser.authenticated)
			{
				callback(CommonStatusCodes.SignInRequired, null);
				return;
			}
			callback(CommonStatusCodes.Success, "auth-code-" + localUser.userName);
		}

		public void SignOut()
		{
			LocalUser.machine.SignOut();
			Log("signed out");
		}

		private static void Log(string text)
		{
			if (DebugLogEnabled)
			{
				Debug.Log("PlayGamesPlatform: " + text);
			}
		}
	}
}
