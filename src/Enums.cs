// Upgrade enum values start at 1, in the order of Gamification's upgradeNames.
public enum UpgradeType {
	Engine = 1,
	Speed,
	Tire,
	Offline
}

// The arrow's grade: 5 minus one per 6 degrees of tilt (see Ball.StopArrow); None before a hit.
public enum GearSuccess {
	None = 0,
	Perfect = 5
}

public enum RewardVideoType {
	Distance,
	Offline
}

public enum InterstitialLocation {
	PRE_LEVEL,
	POST_LEVEL
}

// Which collect popup is open: the round's or the offline earnings'.
public enum MoneyPopupType {
	GameOver,
	Offline
}

public enum GameOverType {
}
