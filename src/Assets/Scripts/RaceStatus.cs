/// <summary>
/// Race states notStarted, started and ended; the default value is notStarted.
/// </summary>
public enum RaceStatus {
	notStarted, started, ended
}
