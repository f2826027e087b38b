/*
 * Tests the scoring and track rules of a race by driving the car with text actions through Play
 * and Racing and reading PointsManager, RaceManager, CheckPoint and WrongDirectionChecker state.
 * Each test starts from a new device, so saved prefs from other tests cannot leak in. Drift points
 * build up in partialPoints while drifting and move into totalPoints, multiplied by the combo,
 * once the car runs straight. Combo below reproduces the expected combo step so the tests can
 * check it against any partial score.
 */
using System;
using CodeStage.AntiCheat;
using UnityEngine;
using Xunit;

// The rules the race rests on: drift points and combos, the time multiplier, medals and cups, checkpoints
// and laps, the time limit; and the wrong-direction check of a reversed track.
public class RaceRuleTests {
	/// <summary>
	/// Local copies of the menu actions, so the action arrays read the same way as in RaceTests.
	/// </summary>
	const string Race = Racing.Race, Right = Racing.Right, Next = Racing.Next;

	// The combo a fresh drift has reached with these partial points: x2 past 1000, then one more at each doubling.
	static int Combo(int partial) {
		int combo = partial > 1000 ? 2 : 1;
		while (partial > 1000 * (1 << (combo - 1))) combo++;
		return combo;
	}

	[Fact]
	public void DriftPointsGrowWithAngleSpeedAndDriftTime() {
		Racing.NewDevice();
		Play.Start(Racing.Docks);
		PointsManager points = Racing.On<PointsManager>();
		// The straight second before StartPoint brings the car up to speed, so the drift that
		// follows starts from a known state.
		Play.Do("drive 100 0 1", "enter StartPoint", "drive 80 20 1");
		int small = points.partialPoints;
		Play.Do("drive 80 0 1.5", "enter Grandstand", "drive 80 40 1");
		int wide = points.partialPoints;
		// Same speed and same time, with twice the angle (40 against 20), so the points should be
		// about twice as many.
		Assert.InRange(wide / (float)small, 1.95f, 2.05f);
		Play.Do("drive 80 40 1");
		Assert.True(points.partialPoints - wide > 1.5f * wide);	// the longer the drift, the more each second gives

		// under 10 m/s the drift time does not count
		Play.Do("drive 80 0 1.5", "enter Grandstand", "drive 30 40 1");
		int slow = points.partialPoints;
		Play.Do("drive 30 40 1");
		// With drift time ignored, a second second of drifting adds about what the first one did,
		// so the ratio stays within 0.9 to 1.1.
		Assert.InRange((points.partialPoints - slow) / (float)slow, 0.9f, 1.1f);
		// nothing under 5 degrees or under 5 m/s
		Play.Do("drive 80 0 1.5", "drive 80 4 1");
		Assert.Equal(0, points.partialPoints);
		// 15 km/h is about 4.2 m/s, below the 5 m/s floor.
		Play.Do("drive 15 30 1");
		Assert.Equal(0, points.partialPoints);
	}

	[Fact]
	public void TheComboRisesAtEachDoublingAndMultipliesTheBankedPoints() {
		Racing.NewDevice();
		Play.Start(Racing.Docks);
		PointsManager points = Racing.On<PointsManager>();
		Play.Do("drive 100 0 1", "enter StartPoint");
		// The drifts alternate sides without a straight between them, so one combo keeps growing
		// across all four; the last one is longer so that it reaches at least x4.
		foreach (string drift in new[] { "drive 80 30 1", "drive 80 -30 1", "drive 80 30 1", "drive 80 -30 1.5" }) {
			Play.Do(drift);
			Assert.Equal(Combo(points.partialPoints), (int)points.driftComboFactor);
			// The label ends with the combo line and then the partial points, separated by a
			// newline.
			Assert.EndsWith("Drift Combo x" + points.driftComboFactor + "\n" + points.partialPoints, Play.Label("partialPointsLabel"));
		}
		int partial = points.partialPoints, combo = points.driftComboFactor;
		Assert.True(combo >= 4);
		// Two straight seconds bank the drift: totalPoints becomes partial × combo, e.g. 5000 × 4
		// = 20000.
		Play.Do("drive 80 0 2");
		Assert.Equal(partial * combo, (int)points.totalPoints);
		Assert.Equal(1, (int)points.driftComboFactor);	// reset after a second without drifting
		Assert.Equal(combo, points.bestCombo);
	}

	[Fact]
	public void OverTheTracksTimeTheMultiplierCutsTheDriftPoints() {
		Racing.NewDevice();
		Play.Start(Racing.Docks);
		// The 100 s wait makes the race slow, which is what pushes the track's time multiplier
		// below 1.
		Play.Do("drive 100 0 1", "enter StartPoint", "drive 80 30 2", "drive 80 0 2", "wait 100");
		Play.Do(Racing.Lap);
		Play.Do(Racing.Lap);
		Play.Do("wait 8");
		int drift = Racing.Number("RaceStatsPanel/driftPoints"), total = Racing.Number("RaceStatsPanel/totalPoints");
		float multiplier = Play.Data.tracks[1].timeMultiplier;
		Assert.True(multiplier < 1f);
		// Total points are the drift points times the multiplier, truncated to an int. The bonus
		// line shows the difference, which is negative here.
		Assert.Equal((int)(drift * multiplier), total);
		Assert.Equal(total - drift, Racing.Number("RaceStatsPanel/driftBonusPoints"));
		Assert.EndsWith("(Too Slow!)", Play.Label("RaceStatsPanel/raceTime"));
	}

	[Fact]
	public void MedalsAndTheCupFollowTheThresholdsAndABronzeCupUnlocksTheNextChampionship() {
		Racing.NewDevice();
		// The seeded best score of 30000 for the mountain track stands as that track's earlier
		// result, and it gives the bronze asserted below.
		Play.Seed("maxPoints_rookie_mountain", "30000");
		// The career path starts at the first championship; the drifts between the checkpoints are
		// sized to reach gold on the docks.
		Play.Start("send MenuManager OnCareerClick", Next, Next, "wait 5.5", "drive 100 0 1", "enter StartPoint",
			"drive 90 25 1.5", "drive 90 -25 3", "drive 90 0 1", "enter CheckPoint1", "drive 90 -25 4", "drive 90 0 1");
		Play.Do(Racing.Lap);
		Play.Do(Racing.Lap);
		Play.Do("wait 6");
		Championship rookie = Play.Data.championships[0];
		Assert.True(rookie.tracks[0].maxPoints >= rookie.tracks[0].minimumPointsForGold);
		Assert.Equal(Championship.Medal.gold, rookie.tracks[0].medal);
		Assert.Equal(Championship.Medal.bronze, rookie.tracks[1].medal);
		Assert.Equal(Championship.Medal.bronze, rookie.cup);	// 3 + 1 cups
		Assert.False(Play.Data.championships[1].locked);
		// The unlock is persisted as the string "false" under an obscured pref key.
		Assert.Equal("false", Play.Kept("championship_1_locked"));
		Assert.Equal((int)rookie.tracks[0].maxPoints, PlayerPrefsObscured.GetInt("maxPoints_rookie_docks", 0));
		// The unlock notice is shown first; the stats panel appears only once its OK button is
		// clicked.
		Assert.EndsWith("Pro Championship", Play.Label("infoLabel"));
		Assert.False(Play.Shown("RaceStatsPanel"));
		Play.Do("send infoOkButton OnClick");
		Assert.True(Play.Shown("RaceStatsPanel"));
	}

	[Fact]
	public void CheckpointsOpenOneAfterTheOtherAndTheEndLineClosesTheLap() {
		Racing.NewDevice();
		Play.Start(Racing.Docks);
		CheckPoint one = Play.Object("CheckPoint1").GetComponent<CheckPoint>(), two = Play.Object("CheckPoint2").GetComponent<CheckPoint>();
		Play.Do("drive 100 0 1", "enter CheckPoint1");
		// CheckPoint1 entered before StartPoint does not count.
		Assert.False(one.passed);
		Play.Do("enter StartPoint", "enter CheckPoint2");
		Assert.True(one.gameObject.activeSelf);
		// CheckPoint2 stays inactive and unpassed until CheckPoint1 has been passed in order.
		Assert.False(two.passed || two.gameObject.activeSelf);
		Play.Do("enter CheckPoint1");
		Assert.True(one.passed && two.gameObject.activeSelf);
		Play.Do("enter CheckPoint2", "enter CheckPoint3", "wait 2", "enter EndPoint");
		// Crossing EndPoint clears the checkpoints' passed flags for the next lap.
		Assert.False(one.passed || two.passed);
		// The "wait 2" before EndPoint makes the first recorded lap time longer than 2 s, while
		// the new lap timer has just restarted.
		Assert.True(Racing.Manager.lapTimes[0] > 2f);
		Assert.True(Racing.Manager.lapTimer < 1f);
		Assert.True(Play.Object("StartPoint").GetComponent<CheckPoint>().passed);
	}

	[Fact]
	public void TheTimeRunsOutAtTwiceTheBonusTime() {
		Racing.NewDevice();
		Play.Start(Racing.Docks);
		// After 190 s the remaining-time timer is already visible; 8 s more runs the clock out.
		Play.Do("drive 100 0 1", "enter StartPoint", "drive 80 0 2", "wait 190");
		Assert.True(Play.Shown("timeLeftTimer"));
		Play.Do("wait 8");
		Assert.Equal("TIME  UP!", Play.Label("counter"));
		Play.Do("wait 4");
		Assert.Equal("-", Play.Label("RaceStatsPanel/totalPoints"));
		// No points are scored, so the cash total stays at the starting 150000.
		Assert.Equal("150000$", Play.Label("RaceStatsPanel/cashTotal"));
		Assert.False(Play.Data.submitScore);
	}

	[Fact]
	public void TheWrongDirectionIsAgainstTheReversedWaypointsOfAReversedTrack() {
		Racing.NewDevice();
		// Mountain Pass is driven the other way round: its reversed waypoints start with the last corner
		Play.Start(Race, "send MenuManager OnLeftClick", Next, "send MenuManager OnBuyOkClick", Next, Next, "tap 640 360", "wait 5.5");
		WrongDirectionChecker checker = Racing.On<WrongDirectionChecker>();
		// The second reversed waypoint is (200, 0, 0), which shows the list was reversed before
		// the checker used it.
		Assert.Equal(new Vector3(200f, 0f, 0f), checker.waypointContainer.GetComponent<WaypointEditor>().points[1]);
		Play.Do("drive 60 0 1");
		Assert.False(checker.wrongDirection);
		Play.Do("drive 60 180 1");
		Assert.True(checker.wrongDirection);
		Play.Do("drive 0 0 1");
		Assert.True(checker.wrongDirection);	// standing still, the last judgement stands
		// On the reversed track EndPoint comes before CheckPoint4, so CheckPoint4 counts as
		// passed.
		Play.Do("drive 60 0 1", "enter EndPoint", "enter CheckPoint4", "drive 60 0 1");
		Assert.True(Play.Object("CheckPoint4").GetComponent<CheckPoint>().passed);
		Assert.False(checker.wrongDirection);
	}
}
