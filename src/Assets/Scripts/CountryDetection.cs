using System.Collections;
using System.Globalization;
using UnityEngine;

// In the boot scene: finds the player's country for the flags and the country leaderboard.
public class CountryDetection : MonoBehaviour {

	public string countryCode = string.Empty;
	public string countryName = string.Empty;
	public string continentName = string.Empty;
	public bool done;
	public CountryData countryData = new CountryData();

	void Awake() {
		// Read again by the menu and by the race scenes.
		DontDestroyOnLoad(gameObject);
	}

	void Start() {
		StartCoroutine(Locate());
	}

	// No geolocation service here: a code already known (cloud), else the one the player chose, else the machine's region.
	public IEnumerator Locate() {
		// A code set before Start runs is kept as it is.
		if (string.IsNullOrEmpty(countryCode)) {
			countryCode = PlayerPrefs.GetString("CountryCode", string.Empty);
		}
		if (string.IsNullOrEmpty(countryCode)) {
			countryCode = RegionInfo.CurrentRegion.TwoLetterISORegionName;
		}
		// A region missing from the table becomes "XX", then empty, which leaves continentName
		// empty too.
		countryCode = countryData.ParseCountryCode(countryCode);
		if (countryCode == "XX") {
			countryCode = string.Empty;
		}
		continentName = countryData.GetContinentName(countryCode);
		// The coroutine ends in its first step; done is true before Start returns.
		done = true;
		yield break;
	}
}
