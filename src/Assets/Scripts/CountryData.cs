// ISO-2 country codes, which are also the flag sprite names, and the continent of each.
public class CountryData {

	/// <summary>
	/// Each row is a continent name and its codes separated by single spaces; the first row holding
	/// a code wins.
	/// </summary>
	private static readonly string[,] continents = {
		{ "Africa", "AO BF BI BJ BW CD CF CG CI CM CV DJ DZ EG EH ER ET GA GH GM GN GQ GW KE KM LR LS LY MA MG ML MR MU MW MZ NA NE NG RE RW SC SD SH SL SN SO SS ST SZ TD TG TN TZ UG YT ZA ZM ZW" },
		{ "Asia", "AE AF AM AZ BD BH BN BT CC CN CX GE HK ID IL IN IO IQ IR JO JP KG KH KP KR KW KZ LA LB LK MM MN MO MV MY NP OM PH PK PS QA SA SG SY TH TJ TM TR TW UZ VN YE" },
		{ "Europe", "AD AL AT AX BA BE BG BY CH CY CZ DE DK EE ES FI FO FR GB GG GI GR HR HU IE IM IS IT JE LI LT LU LV MC MD ME MK MT NL NO PL PT RO RS RU SE SI SJ SK SM UA VA XK" },
		{ "North America", "AG AI AW BB BL BM BQ BS BZ CA CR CU CW DM DO GD GL GP GT HN HT JM KN KY LC MF MQ MS MX NI PA PM PR SV SX TC TT US VC VG VI" },
		{ "South America", "AR BO BR CL CO EC FK GF GY PE PY SR UY VE" },
		{ "Oceania", "AS AU CK FJ FM GU KI MH MP NC NF NR NU NZ PF PG PN PW SB TK TL TO TV UM VU WF WS" },
		{ "Antarctica", "AQ BV GS HM TF" }
	};

	public string ParseCountryCode(string code) {
		// Adding string.Empty turns null into an empty string, so null gives "XX" instead of
		// throwing; "us " becomes "US".
		code = (code + string.Empty).Trim().ToUpperInvariant();
		return GetContinentName(code) != string.Empty ? code : "XX";
	}

	public string GetContinentName(string code) {
		code = (code + string.Empty).Trim().ToUpperInvariant();
		for (int i = 0; i < continents.GetLength(0); i++) {
			// Spaces on both sides match whole codes only, and the length check keeps longer text
			// such as "DE FR" from matching.
			if (code.Length == 2 && (" " + continents[i, 1] + " ").Contains(" " + code + " ")) {
				return continents[i, 0];
			}
		}
		// An unknown code gives the empty string, which ParseCountryCode turns into "XX".
		return string.Empty;
	}
}
