/*
 * Holds one leaderboard id per platform, built either from a single shared id or from separate iOS
 * and Android ids. GetId returns the value of the platform the game is built for.
 */
using UnityEngine;

public struct LeaderboardId
{
	private string mIosId;
	private string mAndroidId;

	private LeaderboardId(string iosId, string androidId)
	{
		this.mIosId = iosId;
		this.mAndroidId = androidId;
	}

	public static LeaderboardId NewCommonId(string id)
	{
		return new LeaderboardId(id, id);
	}

	public static LeaderboardId NewPerPlatformId(string iosId, string androidId)
	{
		return new LeaderboardId(iosId, androidId);
	}

	public string GetId()
	{
#if UNITY_IOS
		return mIosId;
#else
		return mAndroidId;
#endif
	}
}
