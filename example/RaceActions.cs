// The race actions (drive, enter, collide); written with the track scenes.
public static class RaceActions {
	public static string Drive(float kmh, float angleDeg, float seconds) { return "no race"; }
	public static string Enter(string objectName) { return "no race"; }
	public static string Collide(string objectName) { return "no race"; }
}
