using UnityEngine;

/// <summary>
/// Track.
/// </summary>
[System.Serializable]
public class Track
{
	public bool locked;
	public bool onlyInPaidVersion = false;
	public string name;
	public string spriteName;
	public string id;
	public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt points = 0;             // final score based in achieved time in seconds
	public int cost;
	public string time;
	public bool trainingTrack;
	public bool freerideMode;
	public RaceMode mode;
	public CodeStage.AntiCheat.ObscuredTypes.ObscuredFloat timeMultiplier = 1.0f;
	public int numberOfLaps = 2;
	public bool inverseDirection = false;				// inverse direction flag to load IA cars in inverse order (wrong direction controlled too)
	public int lapMultiplierForTimeAttack = 1;
	public int timeLimitForBonus = 100;
	
	public float positionShift = 50.0f;

	[HideInInspector]
	public bool wrongDirection = false;                   // variable to manage if player is going wrong direction

	public int levelIndex;                        // To manage the scene number index loaded with track levels
}
