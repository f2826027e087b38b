/*
 * Runs the menu's purchase flow and saves the current vehicle's setup. ShowBuyPanel builds the
 * confirmation text and sets isCashEnough, which OnBuyOkClick reads with canBuy to either spend
 * cash and record the item, or close the panel and open the in-app purchase panel. A successful
 * purchase, and cancel paths with goBack pending, write persistentData.vehicles[indexC] through
 * SaveLocalVehicleProfile to PlayerPrefsObscured under "vehicle_<indexC>_" keys. The shared flags
 * goBack and isStartRace decide whether a closed dialog returns to the category screen for the
 * current mode, starts a race, or opens the buy panel.
 */
using UnityEngine;
using CodeStage.AntiCheat;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine.UI;
using System;

public partial class MenuManager : MonoBehaviour
{
	/// <summary>
	/// Writes the selected vehicle, indexCInternal and each customization value of
	/// persistentData.vehicles[indexC] under keys built from indexC. The selected fields it stores
	/// for parts are positions in the vehicle's owned arrays, as the buy branches set them, not
	/// catalog indices. The closing Save comes after any keys the caller set earlier, such as cash
	/// and ownership flags in OnBuyOkClick, so they are written out together.
	/// </summary>
	private void SaveLocalVehicleProfile()
	{
		PlayerPrefsObscured.SetInt("selectedVehicle", persistentData.selectedVehicle);
		PlayerPrefsObscured.SetInt("indexCInternal", indexCInternal);
		
		PlayerPrefsObscured.SetInt("vehicle_" + indexC + "_selectedBodyColor", persistentData.vehicles[indexC].customizations.selectedBodyColor);
        PlayerPrefsObscured.SetInt("vehicle_" + indexC + "_selectedVinyl", persistentData.vehicles[indexC].customizations.selectedVinyl);

        // Concatenating the bool with an empty string gives "True" or "False"; ToLower stores
        // "true" or "false", the same lowercase form used for ownership keys.
        PlayerPrefsObscured.SetString("vehicle_" + indexC + "_isLastSelectionBodyColor", "" + (persistentData.vehicles[indexC].customizations.isLastSelectionBodyColor + "").ToLower());

        PlayerPrefsObscured.SetInt("vehicle_" + indexC + "_selectedRim", persistentData.vehicles[indexC].customizations.selectedRim);
        
        // One key per owned rim, keyed by the rim's catalog index, holding which of that rim's
        // owned colors is selected; an empty ownedRims array writes no rim color keys.
        for (int i = 0; i < persistentData.vehicles[indexC].customizations.ownedRims.Length; i++)
        {
			PlayerPrefsObscured.SetInt("vehicle_" + indexC + "_indexRim_" + persistentData.vehicles[indexC].customizations.ownedRims[i].indexRim 
		                             + "_selectedRimColor", persistentData.vehicles[indexC].customizations.ownedRims[i].selectedRimColor);
        }
        
		PlayerPrefsObscured.SetInt("vehicle_" + indexC + "_selectedTire", persistentData.vehicles[indexC].customizations.selectedTire);

		PlayerPrefsObscured.SetInt("vehicle_" + indexC + "_selectedEnginePerf", persistentData.vehicles[indexC].customizations.selectedEnginePerf);
		PlayerPrefsObscured.SetInt("vehicle_" + indexC + "_selectedTurboPerf", persistentData.vehicles[indexC].customizations.selectedTurboPerf);
		PlayerPrefsObscured.SetInt("vehicle_" + indexC + "_selectedFirmwarePerf", persistentData.vehicles[indexC].customizations.selectedFirmwarePerf);
		PlayerPrefsObscured.SetInt("vehicle_" + indexC + "_selectedAirIntakePerf", persistentData.vehicles[indexC].customizations.selectedAirIntakePerf);
		PlayerPrefsObscured.SetInt("vehicle_" + indexC + "_selectedExhaustPerf", persistentData.vehicles[indexC].customizations.selectedExhaustPerf);
		PlayerPrefsObscured.SetInt("vehicle_" + indexC + "_selectedWeightRedPerf", persistentData.vehicles[indexC].customizations.selectedWeightRedPerf);
		PlayerPrefsObscured.SetInt("vehicle_" + indexC + "_selectedSuspHeightPerf", persistentData.vehicles[indexC].customizations.selectedSuspHeightPerf);

		// Camber, steering angle, weight distribution and final ratio are stored as floats, while
		// the part selections above are stored as ints.
		PlayerPrefsObscured.SetFloat("vehicle_" + indexC + "_selectedFrontCamberFactor", persistentData.vehicles[indexC].customizations.selectedFrontCamberFactor);
		PlayerPrefsObscured.SetFloat("vehicle_" + indexC + "_selectedRearCamberFactor", persistentData.vehicles[indexC].customizations.selectedRearCamberFactor);
		PlayerPrefsObscured.SetFloat("vehicle_" + indexC + "_selectedSteeringAngleFactor", persistentData.vehicles[indexC].customizations.selectedSteeringAngleFactor);
		PlayerPrefsObscured.SetFloat("vehicle_" + indexC + "_selectedWeightDistrFactor", persistentData.vehicles[indexC].customizations.selectedWeightDistrFactor);
		// Gear ratios are joined with commas and no trailing comma: ratios 3.5, 2.1 and 1.4 become
		// "3.5,2.1,1.4", a single ratio is stored without any comma, and an empty array stores an
		// empty string.
		string selectedGearRatios = string.Empty;
		for (int i = 0; i < persistentData.vehicles[indexC].customizations.selectedGearRatios.Length; i++)
		{
			// Only the last element skips the separator.
			if (i != persistentData.vehicles[indexC].customizations.selectedGearRatios.Length - 1)
			{
				selectedGearRatios += persistentData.vehicles[indexC].customizations.selectedGearRatios[i] + ",";
				
			}
			else
			{
				selectedGearRatios += persistentData.vehicles[indexC].customizations.selectedGearRatios[i];
			}
		}
		PlayerPrefsObscured.SetString("vehicle_" + indexC + "_selectedGearRatios", selectedGearRatios);
		PlayerPrefsObscured.SetFloat("vehicle_" + indexC + "_selectedFinalRatio", persistentData.vehicles[indexC].customizations.selectedFinalRatio);
		PlayerPrefsObscured.SetInt("vehicle_" + indexC + "_selectedShiftTimePerf", persistentData.vehicles[indexC].customizations.selectedShiftTimePerf);
		PlayerPrefsObscured.SetInt("vehicle_" + indexC + "_selectedTireTypeIndex", persistentData.vehicles[indexC].customizations.selectedTireTypeIndex);
		
        // Save now
		PlayerPrefsObscured.Save();
	}
	
	/// <summary>
	/// Resets isPurchaseCompleted to false each time the in-app purchase panel opens, then shows or
	/// hides the ad objects inside it and hides the banner.
	/// </summary>
	private void ShowInAppPurchasePanel()
	{
		persistentData.isPurchaseCompleted = false;
		
		InAppPurchasePanel.SetActive(true);
		// The true argument includes inactive children, so ad objects hidden on an earlier opening
		// are still found and can be shown again.
		Ads[] ads = InAppPurchasePanel.GetComponentsInChildren<Ads>(true);
		// Ads are hidden when a purchase has been made, or in the paid version on any platform
		// except the iPhone player and the macOS editor; in every other case, including the paid
		// version on iPhone, they are shown.
		if ((persistentData.paidVersion && (Application.platform != RuntimePlatform.IPhonePlayer) && (Application.platform != RuntimePlatform.OSXEditor))
            || persistentData.purchaseMade)
		{
			foreach (Ads ad in ads)
			{
				ad.gameObject.SetActive(false);
			}
		}
		else
		{	
			foreach (Ads ad in ads)
			{
				ad.gameObject.SetActive(true);
			}
		}

		// The banner is hidden whichever branch ran.
		HideBanner();
	}
	
	/// <summary>
	/// OK on the dialog opens the buy panel only for a turbo purchase, a pending race start or a
	/// pending back navigation; in any other case it does nothing.
	/// </summary>
	private void OnDialogOkClick()
	{
		if ((mode == MenuMode.turboPurchase) || isStartRace || goBack)
		{
			ShowBuyPanel();
		}
	}
	
	/// <summary>
	/// With goBack pending, cancel restores the body color or vinyl flag, saves and reloads the
	/// profile and returns to the category screen for the current mode; otherwise, with isStartRace
	/// set, it starts the race; with neither, nothing happens.
	/// </summary>
	private void OnDialogCancelClick()
	{
		if (goBack)
		{
			nextButton.spriteName = "GO_button";
		
			// In body color or vinyl mode, isLastSelectionBodyColor picks which of the two flags
			// is set to true; the other flag is left as it was.
			if (mode == MenuMode.bodyColorSelection)
			{
				if (persistentData.vehicles[indexC].customizations.isLastSelectionBodyColor)
				{
					isBodyColorSelected = true;
				}
				else
				{
					isVilynSelected = true;
				}
			}
			else if (mode == MenuMode.vinylSelection)
			{
				if (!persistentData.vehicles[indexC].customizations.isLastSelectionBodyColor)
				{
					isVilynSelected = true;
				}
				else
				{
					isBodyColorSelected = true;
				}
			}
            
            // Saving first writes the in-memory profile, so LoadLocalVehicleProfile(true) reloads
            // exactly what was just stored, and UpdateCarSpecsUI then shows the reloaded figures.
            SaveLocalVehicleProfile();
			LoadLocalVehicleProfile(true);           
            UpdateCarSpecsUI();
			
			// Mode to screen: the five engine-side parts go to the performance screen; weight
			// reduction, suspension height, camber, steering angle, weight distribution and tire
			// type go to handling; gear ratios and shift time go to transmission; tuning goes to
			// tuning; any other mode, including car, track and paint modes, goes to the
			// customization screen.
			if ((mode == MenuMode.engineSelection)
				|| (mode == MenuMode.turboSelection)
				|| (mode == MenuMode.firmwareSelection)
				|| (mode == MenuMode.airIntakeSelection)
				|| (mode == MenuMode.exhaustSelection))
			{
				EnablePerformanceSelection();
			}
			else if ((mode == MenuMode.weightRedSelection)
				|| (mode == MenuMode.suspHeightSelection)
				|| (mode == MenuMode.camberSelection)
				|| (mode == MenuMode.steeringAngleSelection)
				|| (mode == MenuMode.weightDistrSelection)
				|| (mode == MenuMode.tireTypeSelection))
			{
				EnableHandlingSelection();
			}
			else if ((mode == MenuMode.gearRatiosSelection)
				|| (mode == MenuMode.shiftTimeSelection))
			{
				EnableTransmissionSelection();
			}
			else if (mode == MenuMode.tuningSelection)
			{
				EnableTuningSelection();
			}
			else
			{
				EnableCustomizationSelection();
			}
			// Cleared last so the pending back navigation is acted on once.
			goBack = false;
		}
		else if (isStartRace)
		{
			StartRace();
		}
	}
	
	/// <summary>
	/// Completes a purchase offered by ShowBuyPanel, which must run first because it sets
	/// isCashEnough; canBuy must also be true. On success it spends cost, marks the item for the
	/// current mode as owned in persistentData and in PlayerPrefsObscured, updates labels and
	/// sprites, recomputes power, saves locally and to the cloud and closes the panel. On failure
	/// it closes the panel and, when buying was allowed, opens the in-app purchase panel.
	/// </summary>
	private void OnBuyOkClick()
	{
		if ((canBuy) && (isCashEnough))
		{
			if (cashSound != null)
			{
				cashSound.Play();
			}

			// In testing mode no cash is taken, matching ShowBuyPanel, which treats testing as
			// always having enough cash.
			if (!persistentData.testing)
				persistentData.cash -= cost;
            
            cashLabel.text = "" + persistentData.cash + "";
			
			// Cash is stored cast to int.
			PlayerPrefsObscured.SetInt("cash", (int)persistentData.cash);
			
			// Track and car purchases mark the item owned with a "true" key and make it the
			// selected track or vehicle; no owned array is extended for them.
			if (mode == MenuMode.trackSelection)
			{
				persistentData.tracks[indexT].locked = false;
				
				persistentData.selectedTrack = indexT;
				PlayerPrefsObscured.SetInt("selectedTrack", persistentData.selectedTrack);
				
				PlayerPrefsObscured.SetString("track_" + indexT + "", "true");
				
				selectionNameLabel.text = persistentData.tracks[indexT].name;
			}
			else if (mode == MenuMode.carSelection)
			{
                persistentData.vehicles[indexC].customizations.owned = true;
				
				persistentData.selectedVehicle = indexC;
				
				PlayerPrefsObscured.SetInt("selectedVehicle", persistentData.selectedVehicle);
				PlayerPrefsObscured.SetString("vehicle_" + indexC + "", "true");
				
				selectionNameLabel.text = persistentData.vehicles[indexC].name;
			}
			else if (mode == MenuMode.bodyColorSelection)
			{
                // Pattern for this and the part branches below: a new owned record holding the
                // catalog index goes through AddItemToArray, the selected field is set to the
                // array's last position, and a key ending in the catalog index records ownership.
                // The selected field is a position in the owned array: if ownedBodyColors grows
                // from 2 to 3 entries, selectedBodyColor becomes 2 whatever catalog index was
                // bought.
                OwnedBodyColor ownedBodyColor = new OwnedBodyColor();                
                ownedBodyColor.indexBodyColor = indexBodyColor;
				
                persistentData.vehicles[indexC].customizations.ownedBodyColors = persistentData.AddItemToArray<OwnedBodyColor>(persistentData.vehicles[indexC].customizations.ownedBodyColors, ownedBodyColor);
                persistentData.vehicles[indexC].customizations.selectedBodyColor = persistentData.vehicles[indexC].customizations.ownedBodyColors.Length - 1;
                
				PlayerPrefsObscured.SetString("vehicle_" + indexC + "_indexBodyColor_" + ownedBodyColor.indexBodyColor + "", "true");
				
				selectionNameLabel.text = persistentData.bodyColors[indexBodyColor].name;
				
				// ownedGOs is indexed by catalog index, so the entry for the bought item is
				// activated.
				ownedGOs[indexBodyColor].SetActive(true);
				
				// Buying a body color makes paint the active choice and clears the vinyl flag; the
				// vinyl branch does the reverse.
				isBodyColorSelected = true;
				isVilynSelected = false;
			}
			else if (mode == MenuMode.vinylSelection)
			{
                OwnedVinyl ownedVinyl = new OwnedVinyl();                
                ownedVinyl.indexVinyl = indexVinyl;
				
				
                persistentData.vehicles[indexC].customizations.ownedVinyls = persistentData.AddItemToArray<OwnedVinyl>(persistentData.vehicles[indexC].customizations.ownedVinyls, ownedVinyl);
                persistentData.vehicles[indexC].customizations.selectedVinyl = persistentData.vehicles[indexC].customizations.ownedVinyls.Length - 1;
                
				PlayerPrefsObscured.SetString("vehicle_" + indexC + "_indexVinyl_" + ownedVinyl.indexVinyl + "", "true");   
                selectionNameLabel.text = persistentData.vehicles[indexC].vinyls[indexVinyl].name;

				ownedGOs[indexVinyl].SetActive(true);
				
				isVilynSelected = true;
				isBodyColorSelected = false;
			}
			else if (mode == MenuMode.rimSelection)
			{
                OwnedRim ownedRim = new OwnedRim();                
                ownedRim.indexRim = indexRim;
				
				// A new rim starts with its catalog default color as the only entry of its
				// comma-separated owned color list, and indexRimColor is set to that color. The
				// rim's key stores this list rather than "true".
				ownedRim.indexColors = persistentData.rims[indexRim].indexColor + "";
				indexRimColor = persistentData.rims[indexRim].indexColor;
				
				
                persistentData.vehicles[indexC].customizations.ownedRims = persistentData.AddItemToArray<OwnedRim>(persistentData.vehicles[indexC].customizations.ownedRims, ownedRim);
                persistentData.vehicles[indexC].customizations.selectedRim = persistentData.vehicles[indexC].customizations.ownedRims.Length - 1;
                
				PlayerPrefsObscured.SetString("vehicle_" + indexC + "_indexRim_" + ownedRim.indexRim + "", 
					ownedRim.indexColors);   
				
				// Owning a rim enables the rim color and tire buttons.
				changeRimColorButton.SetActive(true);
				changeTireButton.SetActive(true);
				
                selectionNameLabel.text = persistentData.rims[indexRim].name;
				
				ownedGOs[indexRim].SetActive(true);
			}
			else if (mode == MenuMode.rimColorSelection)
			{
				// Buying a rim color appends indexRimColor to the selected owned rim's color list.
				// Example: "2,5" with indexRimColor 7 becomes "2,5,7", which splits into 3
				// entries, so selectedRimColor becomes 2, the position of the new color.
				OwnedRim currentOwnedRim = persistentData.vehicles[indexC].customizations.ownedRims[persistentData.vehicles[indexC].customizations.selectedRim];

				currentOwnedRim.indexColors = currentOwnedRim.indexColors + "," + indexRimColor;
				
				persistentData.vehicles[indexC].customizations.ownedRims[persistentData.vehicles[indexC].customizations.selectedRim].selectedRimColor 
					= persistentData.vehicles[indexC].customizations.ownedRims[persistentData.vehicles[indexC].customizations.selectedRim].indexColors.Split(new char[]{','}).Length - 1;
                
				// The whole updated color list is stored under the rim's key, replacing the
				// previous list.
				PlayerPrefsObscured.SetString("vehicle_" + indexC + "_indexRim_" + indexRim + "",
					persistentData.vehicles[indexC].customizations.ownedRims[persistentData.vehicles[indexC].customizations.selectedRim].indexColors);   
				selectionNameLabel.text = persistentData.rimColors[indexRimColor].name;
				
				ownedGOs[indexRimColor].SetActive(true);
			}
			else if (mode == MenuMode.tireSelection)
			{
				OwnedTire ownedTire = new OwnedTire();
				ownedTire.indexTire = indexTire;
				
				
				persistentData.vehicles[indexC].customizations.ownedTires = persistentData.AddItemToArray<OwnedTire>(persistentData.vehicles[indexC].customizations.ownedTires, ownedTire);
				persistentData.vehicles[indexC].customizations.selectedTire = persistentData.vehicles[indexC].customizations.ownedTires.Length - 1;
				
				PlayerPrefsObscured.SetString("vehicle_" + indexC + "_indexTire_" + ownedTire.indexTire + "", "true");
				
				selectionNameLabel.text = persistentData.tires[indexTire].name;
				
				ownedGOs[indexTire].SetActive(true);
			}
			else if (mode == MenuMode.engineSelection)
			{
				OwnedEnginePerformance ownedEnginePerformance = new OwnedEnginePerformance();
				ownedEnginePerformance.indexPerf = indexPerfEngine;
				
				
				persistentData.vehicles[indexC].customizations.ownedEnginePerformances = persistentData.AddItemToArray<OwnedEnginePerformance>(persistentData.vehicles[indexC].customizations.ownedEnginePerformances, ownedEnginePerformance);
				persistentData.vehicles[indexC].customizations.selectedEnginePerf = persistentData.vehicles[indexC].customizations.ownedEnginePerformances.Length - 1;
				
				PlayerPrefsObscured.SetString("vehicle_" + indexC + "_indexPerfEngine_" + ownedEnginePerformance.indexPerf + "", "true");
				
				selectionNameLabel.text = persistentData.enginePerformances[indexPerfEngine].name;
				
				// Stage sprite names use two digits: index 3 gives "Stages_03", index 12 gives
				// "Stages_12". The bought stage and the next stage are updated; the length check
				// skips the next stage when the last engine stage was bought, so no index past the
				// catalog is used.
				stages[indexPerfEngine].GetComponent<UISprite>().spriteName = "Stages_" + ((indexPerfEngine < 10) ? "0" : "") + indexPerfEngine;
				if (indexPerfEngine + 1 < persistentData.enginePerformances.Length)
				{
					stages[indexPerfEngine + 1].GetComponent<UISprite>().spriteName = "Stages_" + (((indexPerfEngine + 1) < 10) ? "0" : "") + (indexPerfEngine + 1);
				}
				
				// The first UISprite under the bought stage's thumbnail is set to the gold sprite.
				thumbsGOs[indexPerfEngine].GetComponentsInChildren<UISprite>()[0].spriteName = "Button_Stage_Gold";
			}
			else if (mode == MenuMode.turboSelection)
			{
				// Same steps as the engine branch, using the turbo catalog, indexPerfTurbo and its
				// own key prefix.
				OwnedTurboPerformance ownedTurboPerformance = new OwnedTurboPerformance();
				ownedTurboPerformance.indexPerf = indexPerfTurbo;
				
				
				persistentData.vehicles[indexC].customizations.ownedTurboPerformances = persistentData.AddItemToArray<OwnedTurboPerformance>(persistentData.vehicles[indexC].customizations.ownedTurboPerformances, ownedTurboPerformance);
				persistentData.vehicles[indexC].customizations.selectedTurboPerf = persistentData.vehicles[indexC].customizations.ownedTurboPerformances.Length - 1;
				
				PlayerPrefsObscured.SetString("vehicle_" + indexC + "_indexPerfTurbo_" + ownedTurboPerformance.indexPerf + "", "true");
				
				selectionNameLabel.text = persistentData.turboPerformances[indexPerfTurbo].name;
				
				stages[indexPerfTurbo].GetComponent<UISprite>().spriteName = "Stages_" + ((indexPerfTurbo < 10) ? "0" : "") + indexPerfTurbo;
				if (indexPerfTurbo + 1 < persistentData.turboPerformances.Length)
				{
					stages[indexPerfTurbo + 1].GetComponent<UISprite>().spriteName = "Stages_" + (((indexPerfTurbo + 1) < 10) ? "0" : "") + (indexPerfTurbo + 1);
				}
				
				thumbsGOs[indexPerfTurbo].GetComponentsInChildren<UISprite>()[0].spriteName = "Button_Stage_Gold";
			}
			else if (mode == MenuMode.turboPurchase)
			{
				// A turbo purchase adds no owned record: it sets the aftermarket flag and
				// turboCharged, stores the key "vehicle_<indexC>_isTurboAfterMarket_" with its
				// trailing underscore, and recomputes the drivetrain from its current power
				// multiplier, torque file or curve setting and max turbo pressure before
				// refreshing the specs.
				persistentData.vehicles[indexC].customizations.isTurboAfterMarket = true;
				drivetrain.turboCharged = true;

				PlayerPrefsObscured.SetString("vehicle_" + indexC + "_isTurboAfterMarket_", "true");
				

				drivetrain.CalcValues(drivetrain.powerMultiplier, (drivetrain.userTorqueFile || drivetrain.useTorqueCurve), drivetrain.maxTurboPressure);
				UpdateCarSpecsUI();
			}
			else if (mode == MenuMode.firmwareSelection)
			{
				// Firmware, air intake, exhaust, weight reduction and suspension height below
				// repeat the engine branch's steps with their own catalogs, indices and key
				// prefixes.
				OwnedFirmwarePerformance ownedFirmwarePerformance = new OwnedFirmwarePerformance();
				ownedFirmwarePerformance.indexPerf = indexPerfFirmware;
				
				
				persistentData.vehicles[indexC].customizations.ownedFirmwarePerformances = persistentData.AddItemToArray<OwnedFirmwarePerformance>(persistentData.vehicles[indexC].customizations.ownedFirmwarePerformances, ownedFirmwarePerformance);
				persistentData.vehicles[indexC].customizations.selectedFirmwarePerf = persistentData.vehicles[indexC].customizations.ownedFirmwarePerformances.Length - 1;
				
				PlayerPrefsObscured.SetString("vehicle_" + indexC + "_indexPerfFirmware_" + ownedFirmwarePerformance.indexPerf + "", "true");
				
				selectionNameLabel.text = persistentData.firmwarePerformances[indexPerfFirmware].name;
				
				stages[indexPerfFirmware].GetComponent<UISprite>().spriteName = "Stages_" + ((indexPerfFirmware < 10) ? "0" : "") + indexPerfFirmware;
				if (indexPerfFirmware + 1 < persistentData.firmwarePerformances.Length)
				{
					stages[indexPerfFirmware + 1].GetComponent<UISprite>().spriteName = "Stages_" + (((indexPerfFirmware + 1) < 10) ? "0" : "") + (indexPerfFirmware + 1);
				}
				
				thumbsGOs[indexPerfFirmware].GetComponentsInChildren<UISprite>()[0].spriteName = "Button_Stage_Gold";
			}
			else if (mode == MenuMode.airIntakeSelection)
			{
				OwnedAirIntakePerformance ownedAirIntakePerformance = new OwnedAirIntakePerformance();
				ownedAirIntakePerformance.indexPerf = indexPerfAirIntake;
				
				
				persistentData.vehicles[indexC].customizations.ownedAirIntakePerformances = persistentData.AddItemToArray<OwnedAirIntakePerformance>(persistentData.vehicles[indexC].customizations.ownedAirIntakePerformances, ownedAirIntakePerformance);
				persistentData.vehicles[indexC].customizations.selectedAirIntakePerf = persistentData.vehicles[indexC].customizations.ownedAirIntakePerformances.Length - 1;
				
				PlayerPrefsObscured.SetString("vehicle_" + indexC + "_indexPerfAirIntake_" + ownedAirIntakePerformance.indexPerf + "", "true");
				
				selectionNameLabel.text = persistentData.airIntakePerformances[indexPerfAirIntake].name;
				
				stages[indexPerfAirIntake].GetComponent<UISprite>().spriteName = "Stages_" + ((indexPerfAirIntake < 10) ? "0" : "") + indexPerfAirIntake;
				if (indexPerfAirIntake + 1 < persistentData.airIntakePerformances.Length)
				{
					stages[indexPerfAirIntake + 1].GetComponent<UISprite>().spriteName = "Stages_" + (((indexPerfAirIntake + 1) < 10) ? "0" : "") + (indexPerfAirIntake + 1);
				}
				
				thumbsGOs[indexPerfAirIntake].GetComponentsInChildren<UISprite>()[0].spriteName = "Button_Stage_Gold";
			}
			else if (mode == MenuMode.exhaustSelection)
			{
				OwnedExhaustPerformance ownedExhaustPerformance = new OwnedExhaustPerformance();
				ownedExhaustPerformance.indexPerf = indexPerfExhaust;
				
				
				persistentData.vehicles[indexC].customizations.ownedExhaustPerformances = persistentData.AddItemToArray<OwnedExhaustPerformance>(persistentData.vehicles[indexC].customizations.ownedExhaustPerformances, ownedExhaustPerformance);
				persistentData.vehicles[indexC].customizations.selectedExhaustPerf = persistentData.vehicles[indexC].customizations.ownedExhaustPerformances.Length - 1;
				
				PlayerPrefsObscured.SetString("vehicle_" + indexC + "_indexPerfExhaust_" + ownedExhaustPerformance.indexPerf + "", "true");
				
				selectionNameLabel.text = persistentData.exhaustPerformances[indexPerfExhaust].name;
				
				stages[indexPerfExhaust].GetComponent<UISprite>().spriteName = "Stages_" + ((indexPerfExhaust < 10) ? "0" : "") + indexPerfExhaust;
				if (indexPerfExhaust + 1 < persistentData.exhaustPerformances.Length)
				{
					stages[indexPerfExhaust + 1].GetComponent<UISprite>().spriteName = "Stages_" + (((indexPerfExhaust + 1) < 10) ? "0" : "") + (indexPerfExhaust + 1);
				}
				
				thumbsGOs[indexPerfExhaust].GetComponentsInChildren<UISprite>()[0].spriteName = "Button_Stage_Gold";
			}
			else if (mode == MenuMode.weightRedSelection)
			{
				OwnedWeightRedPerformance ownedWeightRedPerformance = new OwnedWeightRedPerformance();
				ownedWeightRedPerformance.indexPerf = indexPerfWeightRed;
				
				
				persistentData.vehicles[indexC].customizations.ownedWeightRedPerformances = persistentData.AddItemToArray<OwnedWeightRedPerformance>(persistentData.vehicles[indexC].customizations.ownedWeightRedPerformances, ownedWeightRedPerformance);
				persistentData.vehicles[indexC].customizations.selectedWeightRedPerf = persistentData.vehicles[indexC].customizations.ownedWeightRedPerformances.Length - 1;
				
				PlayerPrefsObscured.SetString("vehicle_" + indexC + "_indexPerfWeightRed_" + ownedWeightRedPerformance.indexPerf + "", "true");
				
				selectionNameLabel.text = persistentData.weightRedPerformances[indexPerfWeightRed].name;
				
				stages[indexPerfWeightRed].GetComponent<UISprite>().spriteName = "Stages_" + ((indexPerfWeightRed < 10) ? "0" : "") + indexPerfWeightRed;
				if (indexPerfWeightRed + 1 < persistentData.weightRedPerformances.Length)
				{
					stages[indexPerfWeightRed + 1].GetComponent<UISprite>().spriteName = "Stages_" + (((indexPerfWeightRed + 1) < 10) ? "0" : "") + (indexPerfWeightRed + 1);
				}
				
				thumbsGOs[indexPerfWeightRed].GetComponentsInChildren<UISprite>()[0].spriteName = "Button_Stage_Gold";
			}
			else if (mode == MenuMode.suspHeightSelection)
			{
				OwnedSuspHeightPerformance ownedSuspHeightPerformance = new OwnedSuspHeightPerformance();
				ownedSuspHeightPerformance.indexPerf = indexPerfSuspHeight;
				
				
				persistentData.vehicles[indexC].customizations.ownedSuspHeightPerformances = persistentData.AddItemToArray<OwnedSuspHeightPerformance>(persistentData.vehicles[indexC].customizations.ownedSuspHeightPerformances, ownedSuspHeightPerformance);
				persistentData.vehicles[indexC].customizations.selectedSuspHeightPerf = persistentData.vehicles[indexC].customizations.ownedSuspHeightPerformances.Length - 1;
				
				PlayerPrefsObscured.SetString("vehicle_" + indexC + "_indexPerfSuspHeight_" + ownedSuspHeightPerformance.indexPerf + "", "true");
				
				selectionNameLabel.text = persistentData.suspHeightPerformances[indexPerfSuspHeight].name;
				
				stages[indexPerfSuspHeight].GetComponent<UISprite>().spriteName = "Stages_" + ((indexPerfSuspHeight < 10) ? "0" : "") + indexPerfSuspHeight;
				if (indexPerfSuspHeight + 1 < persistentData.suspHeightPerformances.Length)
				{
					stages[indexPerfSuspHeight + 1].GetComponent<UISprite>().spriteName = "Stages_" + (((indexPerfSuspHeight + 1) < 10) ? "0" : "") + (indexPerfSuspHeight + 1);
				}
				
				thumbsGOs[indexPerfSuspHeight].GetComponentsInChildren<UISprite>()[0].spriteName = "Button_Stage_Gold";
			}
			else if (mode == MenuMode.shiftTimeSelection)  
            {
				// Shift time is the only transmission item bought here; gear ratios and final
				// ratio are saved as values in SaveLocalVehicleProfile.
				OwnedShiftTimePerformance ownedShiftTimePerformance = new OwnedShiftTimePerformance();
                ownedShiftTimePerformance.indexPerf = indexPerfShiftTime;


				persistentData.vehicles[indexC].customizations.ownedShiftTimePerformances = persistentData.AddItemToArray<OwnedShiftTimePerformance>(persistentData.vehicles[indexC].customizations.ownedShiftTimePerformances, ownedShiftTimePerformance);
				persistentData.vehicles[indexC].customizations.selectedShiftTimePerf = persistentData.vehicles[indexC].customizations.ownedShiftTimePerformances.Length - 1;

				PlayerPrefsObscured.SetString("vehicle_" + indexC + "_indexPerfShiftTime_" + ownedShiftTimePerformance.indexPerf + "", "true");

				selectionNameLabel.text = persistentData.shiftTimePerformances[indexPerfShiftTime].name;

				stages[indexPerfShiftTime].GetComponent<UISprite>().spriteName = "Stages_" + ((indexPerfShiftTime < 10) ? "0" : "") + indexPerfShiftTime;
				if (indexPerfShiftTime + 1 < persistentData.shiftTimePerformances.Length)
				{
					stages[indexPerfShiftTime + 1].GetComponent<UISprite>().spriteName = "Stages_" + (((indexPerfShiftTime + 1) < 10) ? "0" : "") + (indexPerfShiftTime + 1);
				}

				thumbsGOs[indexPerfShiftTime].GetComponentsInChildren<UISprite>()[0].spriteName = "Button_Stage_Gold";
			}

			// Runs after every successful branch, including track purchases: power is recomputed
			// for indexC, the profile is saved locally, then sent to the cloud.
			persistentData.UpdateActualPower(drivetrain, indexC);
			
			SaveLocalVehicleProfile();
            persistentData.SaveLocalDataToCloud(indexC, -1, -1, false);
			
			// Track mode uses the select-only button sprite; every other mode uses the GO sprite.
			if (mode == MenuMode.trackSelection)
			{
				nextButton.spriteName = "SelectSelectOnly";
			}
			else
			{
				nextButton.spriteName = "GO_button";
			}
			
			
			selectionNameCost.SetActive(false);
			
			// The shown item now counts as owned, and the cost label is hidden.
			isItemOwned = true;
			
			buyPanel.SetActive(false);
		}
		else
		{
			// Failure path, reached when buying is not allowed or cash is short. goBack is cleared
			// so the back navigation below is skipped. With canBuy true the cash was short, so the
			// in-app purchase panel opens; with canBuy false the panel just closes.
			isItemOwned = false;
			goBack = false;
			
			buyPanel.SetActive(false);
			
			if (canBuy)
			{
				ShowInAppPurchasePanel();
			}
		}
		
		// After a successful purchase with goBack pending, the profile is saved and reloaded and
		// the category screen for the mode is restored. Unlike the cancel paths, the body color
		// and vinyl flags are not restored here; the purchase branches set them for those modes.
		if (goBack)
		{
            SaveLocalVehicleProfile();
            LoadLocalVehicleProfile(true);
            
			if ((mode == MenuMode.engineSelection)
				|| (mode == MenuMode.turboSelection)
				|| (mode == MenuMode.firmwareSelection)
				|| (mode == MenuMode.airIntakeSelection)
				|| (mode == MenuMode.exhaustSelection))
			{
				EnablePerformanceSelection();
			}
			else if ((mode == MenuMode.weightRedSelection)
				|| (mode == MenuMode.suspHeightSelection)
				|| (mode == MenuMode.camberSelection)
				|| (mode == MenuMode.steeringAngleSelection)
				|| (mode == MenuMode.weightDistrSelection)
				|| (mode == MenuMode.tireTypeSelection))
			{
				EnableHandlingSelection();
			}
			else if ((mode == MenuMode.gearRatiosSelection)
				|| (mode == MenuMode.shiftTimeSelection))
			{
				EnableTransmissionSelection();
			}
			else if (mode == MenuMode.tuningSelection)
			{
				EnableTuningSelection();
			}
			else
			{
				EnableCustomizationSelection();
			}
			goBack = false;
		}
	}
	
	/// <summary>
	/// Cancel on the buy panel acts only with goBack pending, following the dialog cancel's back
	/// path except that UpdateCarSpecsUI is not called; without goBack it does nothing.
	/// </summary>
	private void OnBuyCancelClick()
	{
		if (goBack)
		{
			nextButton.spriteName = "GO_button";
			
			if (mode == MenuMode.bodyColorSelection)
			{
				if (persistentData.vehicles[indexC].customizations.isLastSelectionBodyColor)
				{
					isBodyColorSelected = true;
				}
				else
				{
					isVilynSelected = true;
				}
			}
			else if (mode == MenuMode.vinylSelection)
			{
				if (!persistentData.vehicles[indexC].customizations.isLastSelectionBodyColor)
				{
					isVilynSelected = true;
				}
				else
				{
					isBodyColorSelected = true;
				}
			}
			
            SaveLocalVehicleProfile();
            LoadLocalVehicleProfile(true);
			
			if ((mode == MenuMode.engineSelection)
				|| (mode == MenuMode.turboSelection)
				|| (mode == MenuMode.firmwareSelection)
				|| (mode == MenuMode.airIntakeSelection)
				|| (mode == MenuMode.exhaustSelection))
			{
				EnablePerformanceSelection();
			}
			else if ((mode == MenuMode.weightRedSelection)
				|| (mode == MenuMode.suspHeightSelection)
				|| (mode == MenuMode.camberSelection)
				|| (mode == MenuMode.steeringAngleSelection)
				|| (mode == MenuMode.weightDistrSelection)
				|| (mode == MenuMode.tireTypeSelection))
			{
				EnableHandlingSelection();
			}
			else if ((mode == MenuMode.gearRatiosSelection)
				|| (mode == MenuMode.shiftTimeSelection))
			{
				EnableTransmissionSelection();
			}
			else if (mode == MenuMode.tuningSelection)
			{
				EnableTuningSelection();
			}
			else
			{
				EnableCustomizationSelection();
			}
			goBack = false;
		}
	}

	/// <summary>
	/// Shows the buy panel, clears isStartRace and builds its text from a noun chosen by mode, with
	/// "this item" for any mode not listed. It sets isCashEnough, which OnBuyOkClick reads next.
	/// </summary>
	private void ShowBuyPanel()
	{
		buyPanel.SetActive(true);
		isStartRace = false;
		
		string itemWord = "this item";
		if (mode == MenuMode.trackSelection)
		{
			itemWord = "this track";
		}
		else if (mode == MenuMode.carSelection)
		{
			itemWord = "this vehicle";
		}
		else if (mode == MenuMode.vinylSelection)
		{
			itemWord = "this vinyl";
		}
		else if (mode == MenuMode.bodyColorSelection)
		{
			itemWord = "this body color";
		}
		else if (mode == MenuMode.rimSelection)
		{
			itemWord = "these rims";
		}
		else if (mode == MenuMode.rimColorSelection)
		{
			itemWord = "this rim color";
		}
		else if (mode == MenuMode.tireSelection)
		{
			itemWord = "this tire";
		}
		else if ((mode == MenuMode.engineSelection)
			|| (mode == MenuMode.turboSelection)
			|| (mode == MenuMode.firmwareSelection)
			|| (mode == MenuMode.airIntakeSelection)
			|| (mode == MenuMode.exhaustSelection)
			|| (mode == MenuMode.weightRedSelection)
			|| (mode == MenuMode.suspHeightSelection)
			|| (mode == MenuMode.shiftTimeSelection))
		{
			itemWord = "this upgrade";
		}
		else if (mode == MenuMode.turboPurchase)
		{
			itemWord = "a turbocharger";
		}
		
		
		// When buying is not allowed, reasonText becomes the whole message and isCashEnough keeps
		// its earlier value; OnBuyOkClick still takes its failure path because canBuy is false.
		if (!canBuy)
		{
			buyLabel.text = reasonText;
		}
		else
		{
			// Example: with cash 500, a cost of 800 sets isCashEnough false and asks to buy more
			// cash, so OK then opens the in-app purchase panel; a cost of 500 equals cash and
			// counts as enough.
			if ((cost <= persistentData.cash) || persistentData.testing)
			{
				isCashEnough = true;
				buyLabel.text = "Please confirm the purchase of " + itemWord + "\n\n";
			}
			else
			{
				isCashEnough = false;
				buyLabel.text = "You don't have enough cash to buy " + itemWord + ".\n";
				buyLabel.text += "Would you like to buy some more cash?\n\n";
			}
			// Both messages end with current cash and item cost, each followed by creditString.
			buyLabel.text += "Your current cash: " + persistentData.cash + persistentData.creditString + "\nItem cost: " + cost + persistentData.creditString;
		}
	}
	
	/// <summary>
	/// Only activates the free-version buy panel; no flags are changed.
	/// </summary>
	private void ShowBuyPanelFreeVersion()
	{
		buyPanelFreeVersion.SetActive(true);
	}
	
	/// <summary>
	/// Leaves career mode and goes from the initial menu to track selection in the selection menu
	/// with both arrows shown; careerButton is hidden only when it is set.
	/// </summary>
	private void OnRaceClick()
	{
		persistentData.careerMode = false;
		
		if (careerButton != null)
		{
			careerButton.SetActive(false);
		}

		InitialMenu.SetActive(false);
		
		selectMenu.SetActive(true);
		leftArrow.SetActive(true);
		rightArrow.SetActive(true);

		EnableTrackSelection();
	}
}
