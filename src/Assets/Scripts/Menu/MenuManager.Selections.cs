/*
 * Switches the menu between its selection screens (track, career, car, the tuning sub-menus and
 * customization) by setting `mode`, toggling panel visibility and then redrawing the current item
 * through `OnChangeVehicleClick`, `OnChangeTrackClick` or `OnChangeChampionshipClick`. The Tuning,
 * Customization and back handlers share `isItemOwned`, `canBuy`, `goBack` and `indexC`, so an
 * unowned item picked in a part-selection mode opens the pending-purchase dialog instead of
 * leaving the screen. The same partial class also saves the player name locally and to cloud
 * storage, starts coin purchases and restores, and shows or hides ad banners. Two App42 callback
 * classes report leaderboard load and save results back onto the `MenuManager` and clear its
 * `loading` and `saving` flags.
 */
using System.Collections.Generic;
using System.Collections;
using System;
using UnityEngine;
using com.shephertz.app42.paas.sdk.csharp;
using com.shephertz.app42.paas.sdk.csharp.storage;
using WellFired;
using CodeStage.AntiCheat.ObscuredTypes;
using CodeStage.AntiCheat;
using Trollpants.CloudOnce;

public partial class MenuManager : MonoBehaviour {
	/// <summary>
	/// Track screen setup; `paidOnlySprite` is re-bound to the child of `tracksPanel`, so later
	/// code that uses it acts on the track panel's sprite, not the career panel's.
	/// </summary>
	void EnableTrackSelection () {
		mode = MenuMode.trackSelection;
		nextButton.spriteName = "SelectSelectOnly";
		
		rotateButton.SetActive(false);
		
		tracksPanel.SetActive(true);
		customizationsMenu.SetActive(false);
		customizationsPanel.SetActive(false);
		
		selectLabel.gameObject.SetActive(false);
		selectionName.SetActive(false);
		paidOnlySprite = FindChildGOByName(tracksPanel, "PaidVersionOnlySprite");
		paidOnlySpriteVehicle.SetActive(false);
		
		// -1 matches no array index, so the call receives two different indices and handles the
		// current track as a change.
		previousIndexT = -1;
		OnChangeTrackClick(indexT, previousIndexT);
		
		// Three parents up from `carSpecsValues` is the whole specs block; the track and career
		// screens hide it, while car and performance selection show it.
		carSpecsValues.transform.parent.parent.parent.gameObject.SetActive(false);
		
		if ( carTuningButton != null )
			carTuningButton.SetActive(false);
		
		if ( carCustomizationButton != null )
			carCustomizationButton.SetActive(false);
	}
	
	/// <summary>
	/// `careerMode` set here is read by `OnGoBack` in car selection to return to the career screen
	/// instead of the race screen.
	/// </summary>
	void OnCareerClick () {
		persistentData.careerMode = true;
		
		if ( raceButton != null )
			raceButton.SetActive(false);
		
		InitialMenu.SetActive(false);
		selectMenu.SetActive(true);
		leftArrow.SetActive(true);
		rightArrow.SetActive(true);
		
		EnableCareerSelection();
	}
	
	void EnableCareerSelection () {
		mode = MenuMode.careerSelection;
		nextButton.spriteName = "SelectSelectOnly";
		
		rotateButton.SetActive(false);
		
		careerPanel.SetActive(true);
		customizationsMenu.SetActive(false);
		customizationsPanel.SetActive(false);
		
		selectLabel.gameObject.SetActive(false);
		selectionName.SetActive(false);
		// Cached grid used by `RenderChampionshipRaces` to re-layout the track clones; that use is
		// null-checked.
		championshipGrid = careerPanel.GetComponentInChildren<UIGrid>();
		paidOnlySprite = FindChildGOByName(careerPanel, "PaidVersionOnlySprite");
		paidOnlySpriteVehicle.SetActive(false);
		
		// Championship clones are loaded before the change call below, which is where the
		// championship gets redrawn.
		LoadChampionshipClones();
		
		previousIndexCR = -1;
		OnChangeChampionshipClick(indexCR, previousIndexCR);
		
		carSpecsValues.transform.parent.parent.parent.gameObject.SetActive(false);
		
		if ( carTuningButton != null )
			carTuningButton.SetActive(false);
		
		if ( carCustomizationButton != null )
			carCustomizationButton.SetActive(false);
		
		// Career play is fixed to drift races whenever this screen opens.
		persistentData.raceMode = RaceMode.driftRace;
	}
	
	void OnSelectPerformanceClick () {
		EnablePerformanceSelection();
	}
	
	/// <summary>
	/// Unlike handling and transmission, this screen shows the specs block, its frame and the grid,
	/// and fills them via `UpdateCarSpecsUI`; camera dragging is turned off so the view stays on
	/// the stats.
	/// </summary>
	void EnablePerformanceSelection () {
		mode = MenuMode.performanceSelection;
		tuningMenu.SetActive(false);
		performanceMenu.SetActive(true);
		
		draggablePanel.SetActive(false);

		rotateButton.SetActive(true);
		
		selectionNameCost.SetActive(false);
		
		carSpecsValues.transform.parent.parent.parent.gameObject.SetActive(true);
		carSpecsValuesFrame.SetActive(true);
		gridGameObject.SetActive(true);
		
		UpdateCarSpecsUI();
		
		// Moves the camera to location 0; the drag flag is then set on whichever location is now
		// active.
		pitchCamera.SetTarget(0, true);
		pitchCamera.cameraLocations[pitchCamera.activeLocation].isDraggingEnabled = false;
		
		// `goBack` is true only when `OnGoBack` routed here from a part screen; the vehicle is
		// redrawn and the flag is cleared before `OnGoBack` clears it again.
		if ( goBack ) {
			OnChangeVehicleClick();
			goBack = false;
		}
	}

	void OnSelectHandlingClick () {
		EnableHandlingSelection();
	}
	
	void EnableHandlingSelection () {
		mode = MenuMode.handlingSelection;
		tuningMenu.SetActive(false);
		handlingMenu.SetActive(true);
		
		draggablePanel.SetActive(false);

		// These sliders and panels belong to individual part modes (camber, steering angle, tire
		// type, weight distribution, gear ratios) and start hidden on the handling menu.
		frontCamberSlider.transform.parent.gameObject.SetActive(false);
		steeringAngleSlider.transform.parent.gameObject.SetActive(false);
		tireTypePanel.SetActive(false);
		weightDistrSlider.transform.parent.gameObject.SetActive(false);
		gearRatiosPanel.SetActive(false);
		
		carSpecsValues.transform.parent.parent.parent.gameObject.SetActive(false);
		selectionNameCost.SetActive(false);
		
		rotateButton.SetActive(true);
		
		// Both front wheels are set to zero steering so the car is shown with straight wheels.
		carDynamics.axles.frontAxle.wheels[0].steering = carDynamics.axles.frontAxle.wheels[1].steering = 0f;
		
		pitchCamera.SetTarget(0, true);
		pitchCamera.cameraLocations[pitchCamera.activeLocation].isDraggingEnabled = true;
		
		if ( goBack ) {
			OnChangeVehicleClick();
			goBack = false;
		}
	}
	
	void OnSelectTransmissionClick () {
		EnableTransmissionSelection();
	}
	
	void EnableTransmissionSelection () {
		mode = MenuMode.transmissionSelection;
		tuningMenu.SetActive(false);
		transmissionMenu.SetActive(true);
		
		draggablePanel.SetActive(false);

		rotateButton.SetActive(true);
		
		selectionNameCost.SetActive(false);
		gearRatiosPanel.SetActive(false);
		
		carSpecsValues.transform.parent.parent.parent.gameObject.SetActive(false);
		
		pitchCamera.SetTarget(0, true);
		pitchCamera.cameraLocations[pitchCamera.activeLocation].isDraggingEnabled = true;
		
		if ( goBack ) {
			OnChangeVehicleClick();
			goBack = false;
		}
	}
	
	/// <summary>
	/// Three cases: an unowned car in car selection opens a buy panel (the free-version panel when
	/// the car is paid-only and the app is not paid); an unowned, buyable part asks for
	/// confirmation; anything else saves and opens tuning.
	/// </summary>
	void OnTuningClick () {
		if ( mode == MenuMode.carSelection && isItemOwned == false ) {
			if ( onlyInPaidVersion && persistentData.paidVersion == false )
				ShowBuyPanelFreeVersion();
			else
				ShowBuyPanel();
		} else if ( mode == MenuMode.bodyColorSelection || mode == MenuMode.vinylSelection || 
					mode == MenuMode.rimSelection || mode == MenuMode.rimColorSelection || mode == MenuMode.tireSelection ||
					mode == MenuMode.engineSelection || mode == MenuMode.turboSelection || mode == MenuMode.firmwareSelection || mode == MenuMode.airIntakeSelection || mode == MenuMode.exhaustSelection ||
					mode == MenuMode.weightRedSelection || mode == MenuMode.suspHeightSelection || mode == MenuMode.camberSelection || mode == MenuMode.steeringAngleSelection || mode == MenuMode.weightDistrSelection || mode == MenuMode.gearRatiosSelection || mode == MenuMode.shiftTimeSelection || mode == MenuMode.tireTypeSelection ) {
			if ( isItemOwned == false && canBuy == true ){
				// The destination mode is stored before the dialog opens, so the code that answers
				// the dialog sees `tuningSelection` rather than the part mode; `goBack` is left
				// set for the Enable method reached afterwards.
				mode = MenuMode.tuningSelection;
				goBack=true;
				ShowDialogAreYouSure();
			} else {
				// Records which of body color or vinyl was confirmed last, and only for owned
				// items, so the saved profile knows which one to apply.
				if ( mode == MenuMode.bodyColorSelection && isBodyColorSelected == true && isItemOwned == true )
					persistentData.vehicles[indexC].customizations.isLastSelectionBodyColor = true;
				else if ( mode == MenuMode.vinylSelection && isVilynSelected == true && isItemOwned == true )
					persistentData.vehicles[indexC].customizations.isLastSelectionBodyColor = false;
				
				SaveLocalVehicleProfile();
				
				EnableTuningSelection();
			}
		} else {
			EnableTuningSelection();
		}
	}
	
	/// <summary>
	/// `canBuy` is reset to true here, so every visit to tuning re-enables the purchase prompt for
	/// unowned parts.
	/// </summary>
	void EnableTuningSelection () {
		mode = MenuMode.tuningSelection;
		canBuy = true;
		bottomLeftButtons.SetActive(false);
		bottomRightButtons.SetActive(false);

		rotateButton.SetActive(true);
		
		leftArrow.SetActive(false);
		rightArrow.SetActive(false);
		
		customizationsPanel.SetActive(true);
		customizationsMenu.SetActive(false);
		
		tuningMenu.SetActive(true);
		performanceMenu.SetActive(false);
		handlingMenu.SetActive(false);
		transmissionMenu.SetActive(false);
		
		draggablePanel.SetActive(false);
		
		selectionNameCost.SetActive(false);
		
		frontCamberSlider.transform.parent.gameObject.SetActive(false);
		steeringAngleSlider.transform.parent.gameObject.SetActive(false);
		tireTypePanel.SetActive(false);
		weightDistrSlider.transform.parent.gameObject.SetActive(false);
		gearRatiosPanel.SetActive(false);
		carSpecsValues.transform.parent.parent.parent.gameObject.SetActive(false);
		
		carDynamics.axles.frontAxle.wheels[0].steering = carDynamics.axles.frontAxle.wheels[1].steering = 0f;
		
		pitchCamera.cameraLocations[pitchCamera.activeLocation].isDraggingEnabled = true;
		
		// Banners are hidden while tuning; `ShowBanner` also refuses to show while
		// `customizationsPanel` is active.
		HideBanner();

		// Setting the previous index equal to the current one makes `OnChangeVehicleClick` see the
		// same car rather than a switch.
		previousIndexC = indexC;
		OnChangeVehicleClick();
	}
	
	/// <summary>
	/// Same decision logic as `OnTuningClick`, but the confirmed or pending destination is the
	/// customization screen.
	/// </summary>
	void OnCustomizationClick () {
		if ( mode == MenuMode.carSelection && isItemOwned == false ) {
			if ( onlyInPaidVersion && persistentData.paidVersion == false )
				ShowBuyPanelFreeVersion();
			else
				ShowBuyPanel();
		} else if ( mode == MenuMode.bodyColorSelection || mode == MenuMode.vinylSelection || 
					mode == MenuMode.rimSelection || mode == MenuMode.rimColorSelection || mode == MenuMode.tireSelection ||
					mode == MenuMode.engineSelection || mode == MenuMode.turboSelection || mode == MenuMode.firmwareSelection || mode == MenuMode.airIntakeSelection || mode == MenuMode.exhaustSelection ||
					mode == MenuMode.weightRedSelection || mode == MenuMode.suspHeightSelection || mode == MenuMode.camberSelection || mode == MenuMode.steeringAngleSelection || mode == MenuMode.weightDistrSelection || mode == MenuMode.gearRatiosSelection || mode == MenuMode.shiftTimeSelection || mode == MenuMode.tireTypeSelection ) {
			if ( isItemOwned == false && canBuy == true ){
				mode = MenuMode.customizationSelection;
				goBack = true;
				ShowDialogAreYouSure();
			} else {
				if ( mode == MenuMode.bodyColorSelection && isBodyColorSelected == true && isItemOwned == true )
					persistentData.vehicles[indexC].customizations.isLastSelectionBodyColor = true;
				else if ( mode == MenuMode.vinylSelection && isVilynSelected == true && isItemOwned == true )
					persistentData.vehicles[indexC].customizations.isLastSelectionBodyColor = false;
				
				SaveLocalVehicleProfile();
				
				EnableCustomizationSelection();
			}
		} else {
			EnableCustomizationSelection();
		}
	}
	
	/// <summary>
	/// Differs from tuning: shows `customizationsMenu` and the rim-color and tire buttons, does not
	/// reset `canBuy`, and leaves camera dragging as it is.
	/// </summary>
	void EnableCustomizationSelection () {
		mode = MenuMode.customizationSelection;
		bottomLeftButtons.SetActive(false);
		bottomRightButtons.SetActive(false);
		
		rotateButton.SetActive(true);
		
		leftArrow.SetActive(false);
		rightArrow.SetActive(false);
		
		customizationsPanel.SetActive(true);
		customizationsMenu.SetActive(true);
		
		tuningMenu.SetActive(false);
		performanceMenu.SetActive(false);
		handlingMenu.SetActive(false);
		transmissionMenu.SetActive(false);
		
		changeRimColorButton.SetActive(true);
		changeTireButton.SetActive(true);
		
		draggablePanel.SetActive(false);
		
		selectionNameCost.SetActive(false);
		
		frontCamberSlider.transform.parent.gameObject.SetActive(false);
		steeringAngleSlider.transform.parent.gameObject.SetActive(false);
		tireTypePanel.SetActive(false);
		weightDistrSlider.transform.parent.gameObject.SetActive(false);
		gearRatiosPanel.SetActive(false);
		carSpecsValues.transform.parent.parent.parent.gameObject.SetActive(false);
		
		carDynamics.axles.frontAxle.wheels[0].steering = carDynamics.axles.frontAxle.wheels[1].steering = 0f;
		
		
		HideBanner();

		previousIndexC = indexC;
		OnChangeVehicleClick();
	}
	
	/// <summary>
	/// Restores the car-browsing layout: bottom buttons, arrows and the specs block are shown, but
	/// its frame and grid stay hidden until performance selection.
	/// </summary>
	void EnableCarSelection () {
		mode = MenuMode.carSelection;
		bottomLeftButtons.SetActive(true);
		bottomRightButtons.SetActive(true);
		
		tracksPanel.SetActive(false);
		careerPanel.SetActive(false);
		
		leftArrow.SetActive(true);
		rightArrow.SetActive(true);
		
		customizationsMenu.SetActive(false);
		customizationsPanel.SetActive(false);
		
		tuningMenu.SetActive(false);
		performanceMenu.SetActive(false);
		handlingMenu.SetActive(false);
		transmissionMenu.SetActive(false);
		
		carSpecsValues.transform.parent.parent.parent.gameObject.SetActive(true);
		
		// The frame is found once, as the first `UISprite` under the specs block's parent, and
		// then reused; `EnablePerformanceSelection` uses it without a null check.
		if ( carSpecsValuesFrame == null )
			carSpecsValuesFrame = carSpecsValues.transform.parent.GetComponentInChildren<UISprite>().gameObject;
		carSpecsValuesFrame.SetActive(false);
		gridGameObject.SetActive(false);
		
		selectLabel.gameObject.SetActive(false);
		selectionName.SetActive(true);
		
		// Called after `customizationsPanel` is deactivated above, since `ShowBanner` skips the
		// banner while that panel is active.
		ShowBanner();

		previousIndexC = indexC;
		OnChangeVehicleClick();
		
		if ( carTuningButton != null )
			carTuningButton.SetActive(true);
		
		if ( carCustomizationButton != null )
			carCustomizationButton.SetActive(true);
	}

	/// <summary>
	/// Fills clone `i` for each track `i` of the championship, so `championshipClones` needs at
	/// least as many entries as the championship has tracks; clones beyond that count are left as
	/// they are. The selected track `indexInC` is drawn white and the others gray; for example,
	/// with 3 tracks and `indexInC` = 1, clone 1 is white and clones 0 and 2 are at 0.35 gray.
	/// </summary>
	void RenderChampionshipRaces (int index) {
		championshipName.text = persistentData.championships[index].name + " Championship";
		
		// `i` is a class field, not a local, so any other method that uses `i` between these
		// iterations would disturb this loop.
		for (i=0; i<persistentData.championships[index].tracks.Length; i++) {
			UISprite trackSprite;
			Championship.Track track = persistentData.championships[index].tracks[i];
			championshipClones[i].SetActive(true);
			trackSprite = FindChildGOByName(championshipClones[i], "trackSprite").GetComponent<UISprite>();
			// A championship track stores an index into the global `persistentData.tracks` list,
			// and its sprite is looked up there.
			trackSprite.spriteName = persistentData.tracks[track.index].spriteName;
			
			if ( i == indexInC )
				trackSprite.color = Color.white;
			else
				trackSprite.color = new Color(0.35f, 0.35f, 0.35f);
			
			// Tags each track sprite with its position, so a click on the sprite can tell which
			// race of the championship was picked.
			FindChildGOByName(championshipClones[i], "trackSprite").GetComponent<TrackIndex>().indexInChampionship = i;

			// Sprite names are built from the medal enum value, such as "medal_" followed by
			// `gold`.
			FindChildGOByName(championshipClones[i], "medalSprite").GetComponent<UISprite>().spriteName = "medal_" + track.medal;
		}
		
		if ( championshipGrid != null )
			championshipGrid.repositionNow = true;

		FindChildGOByName(careerPanel, "cupSprite").GetComponent<UISprite>().spriteName = "cup_" + persistentData.championships[index].cup;
	}
	
	/// <summary>
	/// Sets every track medal and every cup to gold in memory only; nothing is saved here.
	/// </summary>
	void MakeAllChampGold () {
		for (i=0; i<persistentData.championships.Length; i++) {
			for (j=0; j<persistentData.championships[i].tracks.Length; j++) {
				persistentData.championships[i].tracks[j].medal = Championship.Medal.gold;
			}
			persistentData.championships[i].cup = Championship.Medal.gold;
		}
	}
	
	/// <summary>
	/// Empty input is ignored. Otherwise the name is copied to the welcome field, stored in
	/// `PlayerPrefs` and written to cloud variables before a cloud save.
	/// </summary>
	public void OnPlayerNameSubmit () {
		if ( playerName.text != string.Empty ) {
			welcomePlayerName.text = persistentData.playerName = playerName.text;
			// Concatenating `String.Empty` turns a null name into an empty string before it is
			// stored.
			PlayerPrefs.SetString("playerName", persistentData.playerName+String.Empty);
			PlayerPrefs.Save();
			
			CloudVariables.playerName = persistentData.playerName;
			Cloud.Provider.Storage.Save();
		}
	}
	
	/// <summary>
	/// Mirror of `OnPlayerNameSubmit` for the welcome field; both fields end up showing the same
	/// name.
	/// </summary>
	public void OnWelcomePlayerNameSubmit () {
		if ( welcomePlayerName.text != string.Empty ) {
			playerName.text = persistentData.playerName = welcomePlayerName.text;
			PlayerPrefs.SetString("playerName", persistentData.playerName+String.Empty);
			PlayerPrefs.Save();
			
			CloudVariables.playerName = persistentData.playerName;
			Cloud.Provider.Storage.Save();
		}
	}
	
	void OnCarDrop () {
		DropCar();
	}
	
	/// <summary>
	/// Does nothing if the car has no rigidbody or is paid-only in a free build. Otherwise it
	/// releases kinematic mode so physics takes over, and places the car 0.1 units above the spawn
	/// point along the spawn's up axis.
	/// </summary>
	void DropCar () {
		if ( currentVehicle.rigidbody != null ) {
			if ( ( persistentData.vehicles[indexC].onlyInPaidVersion == true && persistentData.paidVersion == true ) || persistentData.vehicles[indexC].onlyInPaidVersion == false ) {
				currentVehicle.rigidbody.isKinematic = false;
				currentVehicle.transform.position = spawnPosition.transform.position + 0.1f*spawnPosition.transform.up;
			}
		}
	}
	
	/// <summary>
	/// `goBack` is raised first so that any Enable method reached below redraws the vehicle; each
	/// branch that finishes navigation clears it again. `onlyInPaidVersion` is cleared on every
	/// back press.
	/// </summary>
	void OnGoBack () {
		goBack=true;
		onlyInPaidVersion = false;
		
		if ( mode == MenuMode.trackSelection ) {
			// An unowned track resets the selection to track 0; an owned one is pushed to the
			// cloud only if it differs from the cloud's stored selection.
			if ( isItemOwned == false ) {
				indexT = previousIndexT = 0;
				persistentData.selectedTrack = indexT;
			} else if ( CloudVariables.selectedTrack != indexT ) {
				persistentData.SaveLocalDataToCloud();					
			}
			SaveLocalVehicleProfile();
			Init();
			goBack = false;
		} else if ( mode == MenuMode.careerSelection ) {
			if ( isItemOwned == false ) {
				indexCR = previousIndexCR = 0;
				persistentData.selectedChampionship = indexCR;
			} else if ( CloudVariables.selectedChampionship != indexCR ) {
				persistentData.SaveLocalDataToCloud();
			}

			SaveLocalVehicleProfile();
			Init();
			goBack = false;
		} else if ( mode == MenuMode.carSelection ) {
			// Leaving car selection on an unowned car reloads the saved profile, undoing the
			// preview; the camera then moves to its last location.
			if ( isItemOwned == false )
				LoadLocalVehicleProfile();
				
			if ( CloudVariables.selectedVehicle != indexC ) {
				persistentData.SaveLocalDataToCloud();
			}
				
			pitchCamera.SetTarget(pitchCamera.cameraLocations.Length-1, false);
			
			if ( persistentData.careerMode ) OnCareerClick();
			else OnRaceClick();
			
			goBack = false;
		} else if ( mode == MenuMode.tuningSelection || mode == MenuMode.customizationSelection ) {
			if ( isItemOwned == false )
				LoadLocalVehicleProfile();
			else if ( isSelectionChanged == true ) {
				persistentData.SaveLocalDataToCloud(indexC);
				isSelectionChanged = false;
			}
			
			EnableCarSelection();
			goBack = false;
		} else if ( mode == MenuMode.performanceSelection || mode == MenuMode.handlingSelection || mode == MenuMode.transmissionSelection || mode == MenuMode.turboPurchase ) {
			EnableTuningSelection();
			goBack = false;
		} else if ( mode == MenuMode.bodyColorSelection || mode == MenuMode.vinylSelection || 
					mode == MenuMode.rimSelection || mode == MenuMode.rimColorSelection || mode == MenuMode.tireSelection ||
					mode == MenuMode.engineSelection || mode == MenuMode.turboSelection || mode == MenuMode.firmwareSelection || mode == MenuMode.airIntakeSelection || mode == MenuMode.exhaustSelection ||
					mode == MenuMode.weightRedSelection || mode == MenuMode.suspHeightSelection || mode == MenuMode.camberSelection || mode == MenuMode.steeringAngleSelection || mode == MenuMode.weightDistrSelection || mode == MenuMode.gearRatiosSelection || mode == MenuMode.shiftTimeSelection || mode == MenuMode.tireTypeSelection ) {
			if ( isItemOwned == false && canBuy == true ){
				ShowDialogAreYouSure();
			} else {
				if ( mode == MenuMode.bodyColorSelection && isBodyColorSelected == true && isItemOwned == true )
					persistentData.vehicles[indexC].customizations.isLastSelectionBodyColor = true;
				else if ( mode == MenuMode.vinylSelection && isVilynSelected == true && isItemOwned == true )
					persistentData.vehicles[indexC].customizations.isLastSelectionBodyColor = false;
				
				SaveLocalVehicleProfile();
				LoadLocalVehicleProfile();
				UpdateCarSpecsUI();
				

				// Routes the part back to its group: engine parts to performance, chassis parts to
				// handling, gearing to transmission, and anything else (body color, vinyl, rims,
				// rim color, tires) to customization. For example, an owned engine part calls
				// `EnablePerformanceSelection`, which sees `goBack` set and redraws the vehicle.
				if ( mode == MenuMode.engineSelection || mode == MenuMode.turboSelection || mode == MenuMode.firmwareSelection || mode == MenuMode.airIntakeSelection || mode == MenuMode.exhaustSelection) {
					EnablePerformanceSelection();
				} else if ( mode == MenuMode.weightRedSelection || mode == MenuMode.suspHeightSelection || mode == MenuMode.camberSelection || mode == MenuMode.steeringAngleSelection || mode == MenuMode.weightDistrSelection || mode == MenuMode.tireTypeSelection ) {
					EnableHandlingSelection();
				} else if ( mode == MenuMode.gearRatiosSelection || mode == MenuMode.shiftTimeSelection ) {
					EnableTransmissionSelection();
				} else if ( mode == MenuMode.tuningSelection ) {
					EnableTuningSelection();
				} else {
					EnableCustomizationSelection();
				}
				
				// Re-arms the purchase prompt for the next part screen.
				canBuy = true;
				goBack = false;
			}
		} else if ( mode == MenuMode.bottomMenu ) {
			exitPanel.SetActive(true);
		}
	}

	/// <summary>
	/// Builds the pending-purchase text and shows it with the dialog buttons enabled.
	/// </summary>
	void ShowDialogAreYouSure () {
		string message;
		
		message = "Pending Purchase";
		message += "\n\n";
		message += "Selected item has not been purchased yet.\nBuy it now?";
		message += "\n";
			
		ShowDialogPanel(message);
	}

	/// <summary>
	/// Passing true to `GetComponentsInChildren` includes inactive buttons, so buttons hidden by an
	/// earlier call with `showButtons` false can be turned back on. The message goes into the first
	/// `UILabel` found in the panel.
	/// </summary>
	void ShowDialogPanel (string message, bool showButtons=true) {
		lockedPanel.SetActive(true);
		UIButton[] uiButtons = lockedPanel.GetComponentsInChildren<UIButton>(true);
		
		if ( showButtons )
			foreach ( UIButton button in uiButtons )
				button.gameObject.SetActive(true);
		else
			foreach ( UIButton button in uiButtons )
				button.gameObject.SetActive(false);
				
		
		UILabel label = lockedPanel.GetComponentInChildren<UILabel>();
		label.text = message;
	}

	void HideDialogPanel () {
		lockedPanel.SetActive(false);
	}
	
	/// <summary>
	/// Opens the page at once. The 500-cash reward is given only once: after a 2-second wait the
	/// flag is checked again, so if it was set during the wait, nothing is awarded.
	/// </summary>
	IEnumerator OnFacebookClick () {
		Application.OpenURL("https://www.facebook.com/pages/Example-Game/000000000000000");

		if ( persistentData.facebook500 == false ) {
			yield return new WaitForSeconds(2);
			if ( persistentData.facebook500 )
				yield break;

			facebook500.gameObject.SetActive(false);
			persistentData.cash += 500;
			cashLabel.text = persistentData.cash+String.Empty;
			// Cash is stored as an int through the obscured prefs, while the flag goes to plain
			// `PlayerPrefs`; both are saved before the cloud sync.
			PlayerPrefsObscured.SetInt("cash", (int) persistentData.cash);
			PlayerPrefsObscured.Save();
			PlayerPrefs.SetString("facebook500", "true");
			PlayerPrefs.Save();
			persistentData.facebook500 = true;
			
			persistentData.SaveLocalDataToCloud();
		}
	}
	
	void OnFullVersionClick () {
		string appStoreUrl       = "https://play.google.com/store/apps/details?id=com.example.game";
		
		Application.OpenURL(appStoreUrl);
	}
	
	/// <summary>
	/// Sends a message by method name to the `UniRate` instance; the receiving method must keep
	/// that exact name.
	/// </summary>
	void OnRateClick () {
		UniRate.Instance.SendMessage("UniRateUserWantToRate");
	}
	
	/// <summary>
	/// Each coin handler shows "Please wait..." with no buttons and buys the catalogue item at a
	/// fixed index (0 to 4 across the five handlers), so the order of `AllPurchasableItems` must
	/// match these handlers. The dialog stays open until it is hidden elsewhere.
	/// </summary>
	void OnBuy500000CoinsClick () {
		ShowDialogPanel("\n\nPlease wait...", false);
		Unibiller.initiatePurchase(global::Unibiller.AllPurchasableItems[0], string.Empty);
	}
	
	void OnBuy2000000CoinsClick () {
		ShowDialogPanel("\n\nPlease wait...", false);
		Unibiller.initiatePurchase(global::Unibiller.AllPurchasableItems[1], string.Empty);
	}

	void OnBuy5000000CoinsClick () {
		ShowDialogPanel("\n\nPlease wait...", false);
		Unibiller.initiatePurchase(global::Unibiller.AllPurchasableItems[2], string.Empty);
	}
	
	void OnBuy15000000CoinsClick () {
		ShowDialogPanel("\n\nPlease wait...", false);
		Unibiller.initiatePurchase(global::Unibiller.AllPurchasableItems[3], string.Empty);
	}
	
	void OnBuy30000000CoinsClick () {
		ShowDialogPanel("\n\nPlease wait...", false);
		Unibiller.initiatePurchase(global::Unibiller.AllPurchasableItems[4], string.Empty);
	}

	/// <summary>
	/// Uses the same button-less wait dialog as the purchases while restoring transactions.
	/// </summary>
	void OnRestorePurchases () {
		ShowDialogPanel("\n\nPlease wait...", false);
		Unibiller.restoreTransactions();
	}
	
	/// <summary>
	/// Shows the banner only when ads are enabled and the customization panel is not active in the
	/// hierarchy; in the editor a sample texture is shown as well.
	/// </summary>
	void ShowBanner () {
		Debug.Log("ShowBanner " + persistentData.showAds);
		if ( persistentData.showAds == true ) {
			if ( customizationsPanel.activeInHierarchy == false ) {	
				if ( Application.isEditor && adSampleTexture )
					adSampleTexture.SetActive(true);
				
				persistentData.ShowBanner();
			}
		}
	}
	
	/// <summary>
	/// Unlike `ShowBanner`, this checks no panel state, so it hides the banner from any screen.
	/// </summary>
	void HideBanner () {
		Debug.Log("HideBanner " + persistentData.showAds);
		if ( persistentData.showAds == true ) {
			if ( Application.isEditor && adSampleTexture )
				adSampleTexture.SetActive(false);
			
			persistentData.HideBanner();
		}
	}
	
	/// <summary>
	/// Groups one score entry: track time and creation time are kept as strings, points and the
	/// vehicle index as integers.
	/// </summary>
	private struct PlayerLocalScore {
		public string playerName;
		public string trackName;
		public string trackTime;
		public int trackPoints;
		public int selectedVehicle;
		public string countryCode;
		public string createTime;
	}
}

/// <summary>
/// App42 callback for leaderboard loading; on success the response is cast to `Storage` and its
/// JSON documents are passed to `RenderJSONLeaderboard`.
/// </summary>
public class UnityLoadingCallBack: App42CallBack
{
	public MenuManager menuManager;
	
	public UnityLoadingCallBack(MenuManager mmenuManager) {
		menuManager = mmenuManager;
	}
	
	public void OnSuccess(object response)
	{	
		Debug.Log("leaderboard loading OK");
		com.shephertz.app42.paas.sdk.csharp.storage.Storage storage = (com.shephertz.app42.paas.sdk.csharp.storage.Storage)response;
		
		IList<com.shephertz.app42.paas.sdk.csharp.storage.Storage.JSONDocument> jsonDocList = storage.GetJsonDocList();
		
		menuManager.RenderJSONLeaderboard(jsonDocList);
		menuManager.loading = false;
	}
 
	/// <summary>
	/// The exception is cast to `App42Exception`, which throws for any other type. Every branch
	/// shows an error label, and `loading` and `isNextPage` are cleared at the end either way.
	/// </summary>
	public void OnException(System.Exception e)
	{	
		App42Exception ex = (App42Exception)e;
		
		int appErrorCode = ex.GetAppErrorCode();
		int httpErrorCode = ex.GetHttpErrorCode();
		
		Debug.Log(appErrorCode);
		Debug.Log(httpErrorCode);
 
		// For code 2608 the message is shown only when this is not a next-page request, and
		// `startingPoint` steps back one page, clamped at 0. For example, 20 with 10 clones
		// becomes 10, while 5 with 10 clones stays 5.
		if( appErrorCode == 2608) {
			if ( menuManager.isNextPage == false ) {
				menuManager.leaderboardError.SetActive(true);
				menuManager.leaderboardError.GetComponentInChildren<UILabel>().text = "No entries found for this track.";
			}
			if ( menuManager.startingPoint >= menuManager.leaderboardClonesNumber )
				menuManager.startingPoint -= menuManager.leaderboardClonesNumber;
			
			if ( menuManager.startingPoint < 0 )
				menuManager.startingPoint = 0;
		}
		else if( appErrorCode == 2606) {
			menuManager.leaderboardError.SetActive(true);
			menuManager.leaderboardError.GetComponentInChildren<UILabel>().text = "Unable to connect to Online Leaderboard.\nMake sure your device is connected to Internet.";
		}
		else if( appErrorCode == 1401) {
			menuManager.leaderboardError.SetActive(true);
			menuManager.leaderboardError.GetComponentInChildren<UILabel>().text = "Unable to connect to Online Leaderboard.\nMake sure your device is connected to Internet.";
		}
		else if(appErrorCode == 1500) {
			menuManager.leaderboardError.SetActive(true);
			menuManager.leaderboardError.GetComponentInChildren<UILabel>().text = "Unable to connect to Online Leaderboard.\nMake sure your device is connected to Internet.";
		}
		else {
			menuManager.leaderboardError.SetActive(true);
			menuManager.leaderboardError.GetComponentInChildren<UILabel>().text = "Unable to connect to Online Leaderboard.\nMake sure your device is connected to Internet.";
		}
	
		menuManager.loading = false;
		menuManager.isNextPage = false;
	}
}

/// <summary>
/// App42 callback for saving a score; on success it clears `saving` and opens the leaderboard only
/// when `renderScores` is set.
/// </summary>
public class UnitySavingCallBack: App42CallBack
{
	public MenuManager menuManager;
	
	public UnitySavingCallBack(MenuManager mmenuManager) {
		menuManager = mmenuManager;
	}
	
	public void OnSuccess(object response)
	{
		Debug.Log("ledaerboard saving OK");
		com.shephertz.app42.paas.sdk.csharp.storage.Storage storage = (com.shephertz.app42.paas.sdk.csharp.storage.Storage)response;
	 	
		IList<com.shephertz.app42.paas.sdk.csharp.storage.Storage.JSONDocument> jsonDocList = storage.GetJsonDocList();
		
		menuManager.saving = false;
		
		if ( menuManager.renderScores == true )
			menuManager.ShowAndRenderLeaderboard();
	}
 
	/// <summary>
	/// Code 0 shows a connection hint without a code; every other code shows the save error with
	/// the code appended. `saving` is cleared, but the leaderboard is not opened after a failure.
	/// </summary>
	public void OnException(System.Exception e)
	{	
		App42Exception ex = (App42Exception)e;
		
		int appErrorCode = ex.GetAppErrorCode();
		int httpErrorCode = ex.GetHttpErrorCode();
		
		Debug.Log(appErrorCode);
		
		if( appErrorCode == 2608) {
			menuManager.leaderboardError.SetActive(true);
			menuManager.leaderboardError.GetComponentInChildren<UILabel>().text = "An error occurred while saving the score on the online leaderboard. ErrorCode: " + appErrorCode;
		}
		else if( appErrorCode == 2606) {
			menuManager.leaderboardError.SetActive(true);
			menuManager.leaderboardError.GetComponentInChildren<UILabel>().text = "An error occurred while saving the score on the online leaderboard. ErrorCode: " + appErrorCode;
		}
		else if( appErrorCode == 1401) {
			menuManager.leaderboardError.SetActive(true);
			menuManager.leaderboardError.GetComponentInChildren<UILabel>().text = "An error occurred while saving the score on the online leaderboard. ErrorCode: " + appErrorCode;
		}
		else if(appErrorCode == 1500) {
			menuManager.leaderboardError.SetActive(true);
			menuManager.leaderboardError.GetComponentInChildren<UILabel>().text = "An error occurred while saving the score on the online leaderboard. ErrorCode: " + appErrorCode;
		}
		else if(appErrorCode == 0) {
			menuManager.leaderboardError.SetActive(true);
			menuManager.leaderboardError.GetComponentInChildren<UILabel>().text = "An error occurred while saving the score on the online leaderboard. Make sure you are connected to Internet";
		}
		else {
			menuManager.leaderboardError.SetActive(true);
			menuManager.leaderboardError.GetComponentInChildren<UILabel>().text = "An error occurred while saving the score on the online leaderboard. ErrorCode: " + appErrorCode;
		}
		
		menuManager.saving = false;
	}
}
