/// <summary>
/// Three race modes, numbered 0 to 2 in declared order.
/// </summary>
public enum RaceMode {
	driftRace, timeAttackRace, freeRide
}
