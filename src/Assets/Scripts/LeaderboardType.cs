/// <summary>
/// Three leaderboard kinds: onlineWorld, onlineCountry and local; onlineWorld is 0.
/// </summary>
public enum LeaderboardType {
	onlineWorld, onlineCountry, local
}
