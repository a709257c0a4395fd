public struct LeaderboardId
{
	private string mIosId;
	private string mAndroidId;

	private LeaderboardId(string iosId, string androidId)
	{
		mIosId = iosId;
		mAndroidId = androidId;
	}

	//
	// Common Constructors
	//

	public static LeaderboardId NewCommonId(string id)
	{
		return new LeaderboardId(id, id);
	}

	public static LeaderboardId NewPerPlatformId(string iosId, string androidId)
	{
		return new LeaderboardId(iosId, androidId);
	}

	//
	// Common Instance Methods
	//

	public string GetId()
	{
#if UNITY_IOS
		return mIosId;
#elif UNITY_ANDROID
		return mAndroidId;
#else
		return string.Empty;
#endif
	}
}
