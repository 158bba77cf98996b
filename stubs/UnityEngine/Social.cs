// Stand-in for Unity's Social API with Game Center (Unity 4), written from this game's calls; not Unity's code.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
	/// <summary>
	/// The sign-in service: Authenticate signs the local user in; once signed in, reported
	/// achievement progress and scores are kept in memory (the best of each) until Engine.Reset.
	/// Callbacks run at once.
	/// </summary>
	public static class Social
	{
		static readonly LocalUser sUser = new LocalUser();

		/// <summary>Achievement id to percent completed.</summary>
		internal static readonly Dictionary<string, double> Achievements = new Dictionary<string, double>();

		/// <summary>Leaderboard id to best score.</summary>
		internal static readonly Dictionary<string, long> Scores = new Dictionary<string, long>();

		static Social()
		{
			Engine.Resetting += () =>
			{
				Achievements.Clear();
				Scores.Clear();
				sUser.mAuthenticated = false;
			};
		}

		public static ILocalUser localUser => sUser;

		public static IAchievement CreateAchievement() => new Achievement();

		/// <summary>The achievements reported so far (none when signed out).</summary>
		public static void LoadAchievements(Action<IAchievement[]> callback)
		{
			List<IAchievement> list = new List<IAchievement>();
			if (sUser.mAuthenticated)
			{
				foreach (KeyValuePair<string, double> a in Achievements)
				{
					list.Add(new Achievement { id = a.Key, percentCompleted = a.Value });
				}
			}
			callback(list.ToArray());
		}

		/// <summary>Fails when signed out.</summary>
		public static void ReportScore(long score, string board, Action<bool> callback)
		{
			bool ok = sUser.mAuthenticated;
			if (ok && (!Scores.TryGetValue(board, out long best) || score > best))
			{
				Scores[board] = score;
			}
			callback(ok);
		}

		internal static bool ReportProgress(string id, double percent)
		{
			bool ok = sUser.mAuthenticated;
			if (ok && (!Achievements.TryGetValue(id, out double p) || percent > p))
			{
				Achievements[id] = percent;
			}
			return ok;
		}

		/// <summary>No system UI here: logs that it would show.</summary>
		public static void ShowAchievementsUI()
		{
			Engine.Log("Social: achievements UI shown");
		}

		/// <summary>No system UI here: logs that it would show.</summary>
		public static void ShowLeaderboardUI()
		{
			Engine.Log("Social: leaderboard UI shown");
		}

		class LocalUser : ILocalUser
		{
			internal bool mAuthenticated;

			public bool authenticated => mAuthenticated;

			public void Authenticate(Action<bool> callback)
			{
				mAuthenticated = true;
				callback(true);
			}
		}

		class Achievement : IAchievement
		{
			public string id { get; set; }
			public double percentCompleted { get; set; }

			/// <summary>Fails when signed out.</summary>
			public void ReportProgress(Action<bool> callback) => callback(Social.ReportProgress(id, percentCompleted));
		}
	}
}

namespace UnityEngine.SocialPlatforms
{
	/// <summary>The player signed in on this device.</summary>
	public interface ILocalUser
	{
		bool authenticated { get; }
		void Authenticate(Action<bool> callback);
	}

	/// <summary>An achievement and its progress.</summary>
	public interface IAchievement
	{
		string id { get; set; }
		double percentCompleted { get; set; }
		void ReportProgress(Action<bool> callback);
	}
}

namespace UnityEngine.SocialPlatforms.GameCenter
{
	/// <summary>Game Center specifics.</summary>
	public class GameCenterPlatform
	{
		/// <summary>No banner here: returns.</summary>
		public static void ShowDefaultAchievementCompletionBanner(bool value)
		{
		}
	}
}
