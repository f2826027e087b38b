/*
 * Tests that the save formats read back the values they wrote: vehicle, championship, replay
 * snapshot, networked snapshot JSON and the generic object serializer. The XML parser is checked
 * for one attribute table per tag. Most tests build a value, pass it through its Serialize and
 * Deserialize pair, and check chosen fields on the copy. The locale test changes the current
 * culture between writing and reading, then restores it in a finally block so later tests keep
 * their culture.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Xunit;

// What the save formats write reads back equal; XML tags and attributes parsed.
public class SaveFormatTests {

	[Fact]
	public void VehicleWithCustomizationsAndBestResultsReadsBackEqual() {
		Customizations c = new Customizations();
		// Reflection gives every public array field whose element type is a class a one-element
		// array holding a new instance. This is what makes ownedRims[0] available to set below,
		// and gives the other such fields an element before serializing.
		foreach (var field in typeof(Customizations).GetFields()) {
			if (field.FieldType.IsArray && field.FieldType.GetElementType().IsClass) {
				Array owned = Array.CreateInstance(field.FieldType.GetElementType(), 1);
				owned.SetValue(Activator.CreateInstance(field.FieldType.GetElementType()), 0);
				field.SetValue(c, owned);
			}
		}
		c.owned = true;
		c.ownedRims[0].indexRim = 2;
		c.ownedRims[0].indexColors = "0,3";
		c.selectedEnginePerf = 1;
		c.selectedGearRatios = new float[] { 3.2f, 2.1f };
		Vehicle vehicle = new Vehicle { customizations = c, tracksBestResult = new[] { new TrackBestResult { name = "Dock", id = "dock", bestScore = 120000, bestTime = 61.5f } } };

		// Serialize feeds straight into Deserialize, so only the pair's own agreement is tested,
		// not a stored file.
		Vehicle back = Vehicle.Deserialize(Vehicle.Serialize(vehicle));

		Assert.True(back.customizations.owned);
		Assert.Equal(2, back.customizations.ownedRims[0].indexRim);
		Assert.Equal("0,3", back.customizations.ownedRims[0].indexColors);
		Assert.Equal(1, back.customizations.selectedEnginePerf);
		// For arrays, Assert.Equal compares length and each element in order, so both gear ratios
		// must survive in sequence.
		Assert.Equal(new float[] { 3.2f, 2.1f }, back.customizations.selectedGearRatios);
		Assert.Equal(120000, back.tracksBestResult[0].bestScore);
		Assert.Equal(61.5f, back.tracksBestResult[0].bestTime);
		Assert.Equal("dock", back.tracksBestResult[0].id);
	}

	[Fact]
	public void ChampionshipReadsBackEqual() {
		Championship championship = new Championship { locked = true, name = "Rookie", cup = Championship.Medal.silver,
			tracks = new[] { new Championship.Track { index = 1, medal = Championship.Medal.gold, maxPoints = 90000, minimumPointsForGold = 80000 } } };

		Championship back = Championship.Deserialize(Championship.Serialize(championship));

		Assert.True(back.locked);
		Assert.Equal("Rookie", back.name);
		Assert.Equal(Championship.Medal.silver, back.cup);
		Assert.Equal(Championship.Medal.gold, back.tracks[0].medal);
		// The cast puts maxPoints into int so it can be compared with the literal 90000.
		Assert.Equal(90000, (int)back.tracks[0].maxPoints);
		Assert.Equal(80000, back.tracks[0].minimumPointsForGold);
	}

	[Fact]
	public void SnapShotReadsBackEqual() {
		SnapShot snapShot = new SnapShot { snapShotsCount = 1, playbackTime = 2.5f, replayIndexC = 3 };
		snapShot.bodyPositions.Add(new SerializableVector3(1, 2, 3));
		snapShot.bodyRotations.Add(new SerializableQuaternion(0, 0.5f, 0, 0.5f));
		// wheelValues is an array of lists; here one outer entry holds one wheel's values, read
		// back as wheelValues[0][0].
		snapShot.wheelValues = new[] { new List<WheelValue> { new WheelValue { compression = 0.2f, wheelVelo = new SerializableVector3(4, 5, 6), materialIndex = 1 } } };
		snapShot.carValues.Add(new CarValue { rpm = 6500, gear = 3, velocity = new SerializableVector3(7, 8, 9), angularVelocity = new SerializableVector3(0, 1, 0) });

		SnapShot back = SnapShot.Deserialize(SnapShot.Serialize(snapShot));

		Assert.Equal(3f, back.bodyPositions[0].z);
		Assert.Equal(0.5f, back.bodyRotations[0].w);
		Assert.Equal(0.2f, back.wheelValues[0][0].compression);
		Assert.Equal(6f, back.wheelValues[0][0].wheelVelo.z);
		Assert.Equal(1, back.wheelValues[0][0].materialIndex);
		Assert.Equal(6500f, back.carValues[0].rpm);
		Assert.Equal(3, back.carValues[0].gear);
		Assert.Equal(8f, back.carValues[0].velocity.y);
		Assert.Equal(2.5f, back.playbackTime);
		Assert.Equal(3, back.replayIndexC);
	}

	[Fact]
	public void XmlParserReadsSystemAndSelfClosingBodyAttributes() {
		string xml = "<?xml version=\"1.0\"?><system name=\"garage\" version=\"2\"><body id=\"1\" car=\"hatch\" /><body id=\"2\" car=\"coupe\" /></system>";

		Hashtable[] tags = new XMLParser().ParseString(xml);

		// Three tables come back, one for system and one for each body. The xml declaration adds
		// none.
		Assert.Equal(3, tags.Length);
		Assert.Equal("garage", tags[0]["name"]);
		Assert.Equal("2", tags[0]["version"]);
		Assert.Equal("hatch", tags[1]["car"]);
		Assert.Equal("2", tags[2]["id"]);

		// a body closed by its own end tag, and two spaces between attributes
		tags = new XMLParser().ParseString("<system name=\"garage\"><body id=\"1\"  car=\"hatch\"></body><body id=\"2\" car=\"coupe\" /></system>");

		// Still three tables: the end tags </body> and </system> add no entry, and the double
		// space between attributes still yields a car value.
		Assert.Equal(3, tags.Length);
		Assert.Equal("hatch", tags[1]["car"]);
		Assert.Equal("coupe", tags[2]["car"]);
	}

	[Fact]
	public void SnapShotJsonReadsBackOnAPhoneOfAnotherLocale() {
		CultureInfo culture = CultureInfo.CurrentCulture;
		try {
			// de-DE formats decimals with a comma. If the JSON followed the current culture, 1.5
			// would be written as 1,5 and the en-US reader below would misread it.
			CultureInfo.CurrentCulture = new CultureInfo("de-DE");
			snapShot sent = new snapShot { steer = 0.25f, gear = 3 };
			sent.pos(new UnityEngine.Vector3(1.5f, -2.75f, 100.125f));
			string json = sent.SerializedJSON().toJson();

			// Reading under a different culture than writing is what makes this test fail if
			// either side depends on the locale.
			CultureInfo.CurrentCulture = new CultureInfo("en-US");
			snapShot received = new snapShot();
			received.DeserializedJSON(json);

			// The expected coordinates include a negative and a fractional value, checking sign
			// and decimals after the culture switch.
			Assert.Equal(new UnityEngine.Vector3(1.5f, -2.75f, 100.125f), received.pos());
			Assert.Equal(0.25f, received.steer);
			Assert.Equal(3, received.gear);
		} finally {
			// Restoring the saved culture keeps de-DE or en-US from leaking into other tests, even
			// when an assertion throws.
			CultureInfo.CurrentCulture = culture;
		}
	}

	[Fact]
	public void ObjectSerializerRoundTrip() {
		BodyColor color = new BodyColor { name = "Red", cost = 500, sbodyColor = new SerializableColor(new UnityEngine.Color(1, 0, 0, 1)) };

		BodyColor back = ObjectSerializer.Deserialize<BodyColor>(ObjectSerializer.Serialize(color), "bodyColor");

		Assert.Equal("Red", back.name);
		Assert.Equal(500, back.cost);
		// The color was built from (1, 0, 0, 1), so its red channel R must read back as 1.
		Assert.Equal(1f, back.sbodyColor.R);
	}
}
