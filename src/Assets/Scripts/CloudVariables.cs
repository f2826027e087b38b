/*
 * Wraps eleven cloud-saved values as static properties. Each property reads and writes the Value
 * of one CloudString, CloudInt or CloudBool, created once when the type is initialized with its
 * key, PersistenceType.Latest and a default.
 */
using Trollpants.CloudOnce;
using Trollpants.CloudOnce.CloudPrefs;

// The game's cloud variables, as CloudOnce generates them for each game.
public static class CloudVariables {
	/// <summary>
	/// The first argument is the key the value is stored under; renaming it would leave values
	/// saved earlier under the old key.
	/// </summary>
	private static readonly CloudString s_playerName = new CloudString("playerName", PersistenceType.Latest, "");
	private static readonly CloudString s_countryCode = new CloudString("countryCode", PersistenceType.Latest, "");
	private static readonly CloudString s_tracksUnlocked = new CloudString("tracksUnlocked", PersistenceType.Latest, "");
	private static readonly CloudInt s_totalPoints = new CloudInt("totalPoints", PersistenceType.Latest, 0);
	/// <summary>
	/// A new player starts with 150000 cash, the default used while no value is stored.
	/// </summary>
	private static readonly CloudInt s_cash = new CloudInt("cash", PersistenceType.Latest, 150000);
	/// <summary>
	/// Defaults to -1, unlike the other ints, which start at 0.
	/// </summary>
	private static readonly CloudInt s_indexCInternal = new CloudInt("indexCInternal", PersistenceType.Latest, -1);
	private static readonly CloudInt s_selectedVehicle = new CloudInt("selectedVehicle", PersistenceType.Latest, 0);
	private static readonly CloudInt s_selectedTrack = new CloudInt("selectedTrack", PersistenceType.Latest, 0);
	private static readonly CloudInt s_selectedChampionship = new CloudInt("selectedChampionship", PersistenceType.Latest, 0);
	private static readonly CloudBool s_purchaseMade = new CloudBool("purchaseMade", PersistenceType.Latest, false);
	private static readonly CloudBool s_facebook500 = new CloudBool("facebook500", PersistenceType.Latest, false);

	/// <summary>
	/// Each property only forwards to its field's Value, with no checks, so any value, null
	/// included for the strings, reaches CloudOnce as is.
	/// </summary>
	public static string playerName {
		get { return s_playerName.Value; }
		set { s_playerName.Value = value; }
	}

	public static string countryCode {
		get { return s_countryCode.Value; }
		set { s_countryCode.Value = value; }
	}

	public static string tracksUnlocked {
		get { return s_tracksUnlocked.Value; }
		set { s_tracksUnlocked.Value = value; }
	}

	public static int totalPoints {
		get { return s_totalPoints.Value; }
		set { s_totalPoints.Value = value; }
	}

	public static int cash {
		get { return s_cash.Value; }
		set { s_cash.Value = value; }
	}

	public static int indexCInternal {
		get { return s_indexCInternal.Value; }
		set { s_indexCInternal.Value = value; }
	}

	public static int selectedVehicle {
		get { return s_selectedVehicle.Value; }
		set { s_selectedVehicle.Value = value; }
	}

	public static int selectedTrack {
		get { return s_selectedTrack.Value; }
		set { s_selectedTrack.Value = value; }
	}

	public static int selectedChampionship {
		get { return s_selectedChampionship.Value; }
		set { s_selectedChampionship.Value = value; }
	}

	public static bool purchaseMade {
		get { return s_purchaseMade.Value; }
		set { s_purchaseMade.Value = value; }
	}

	public static bool facebook500 {
		get { return s_facebook500.Value; }
		set { s_facebook500.Value = value; }
	}
}
