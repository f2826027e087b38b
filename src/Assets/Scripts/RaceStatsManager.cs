/*
 * Holds the race-results panel's labels and flag sprite. TrackScene fills each field from a child
 * widget named after it; this class itself only keeps the references.
 */
using UnityEngine;

public class RaceStatsManager : MonoBehaviour {
	public UILabel trackName;
	public UILabel playerName;
	public UILabel carName;
	public UISprite flag;
	public UILabel raceTime;
	public UILabel bestCombo;
	public UILabel driftPoints;
	public UILabel driftBonusPoints;
	public UILabel timeAttackPoints;
	public UILabel totalPoints;
	public UILabel cashEarned;
	public UILabel cashTotal;
	public UILabel longestDrift;
	public UILabel topDriftSpeed;
	public UILabel biggestDriftAngle;
	public UILabel closestDriftToWall;
}
