/*
 * Handles the garage tuning sub-menus: the performance upgrades (firmware, air intake, exhaust,
 * weight reduction, suspension height, shift time) and the handling adjustments (camber, steering
 * angle, tire type, weight distribution). Each upgrade has a select handler, a change handler and
 * a status check. The select handler switches mode, aims the camera and opens the draggable
 * thumbnail list. The change handler runs when a thumbnail is picked. It reads isItemOwned right
 * after the status check sets it, then sets cost, canBuy and reasonText, writes the pick into
 * persistentData and reloads the vehicle profile. The handling handlers write slider values into
 * the vehicle's customizations and apply them to carDynamics at once.
 */
using UnityEngine;
using System;

public partial class MenuManager : MonoBehaviour {

	// Tuning -> Performance  ================================================================
	private void UpdateTurboPerfStatus(int indexPerfTurbo, bool updateSelectedPerf = true) {
		// Scans the owned turbo list of vehicle indexC for an entry whose indexPerf matches. The
		// flag starts false, so a miss or an empty owned list leaves the item not owned.
		isItemOwned = false;
		
		//check if selected performance is owned
		for (int j = 0;j<persistentData.vehicles[indexC].customizations.ownedTurboPerformances.Length;j++){
			if (persistentData.vehicles[indexC].customizations.ownedTurboPerformances[j].indexPerf == indexPerfTurbo){
				isItemOwned = true;
				// Passing false only tests ownership and leaves the vehicle's selected turbo
				// unchanged.
				if(updateSelectedPerf){
					// The stored value is the position j inside the owned array, not the
					// performance index: owned indexPerf values {0, 2} with indexPerfTurbo 2 give
					// j = 1. The loop does not break, so with duplicate entries the last match
					// wins.
					persistentData.vehicles[indexC].customizations.selectedTurboPerf = j;
				}
			}
		}
	}
	
	/// <summary>
	/// Entry point of the firmware sub-menu. In car selection, isItemOwned is whatever the last
	/// status check left, and false blocks entry. A paid-only item in the free version shows the
	/// buy panel; anything else shows the locked dialog. Otherwise, unless firmware is already the
	/// mode, it switches mode and aims pitchCamera at the tire tuning section using the vehicle's Z
	/// shift. It then hides the tuning and performance menus and fills the thumbnail list.
	/// </summary>
	private void OnSelectFirmwarePerformanceClick() {
		if (mode == MenuMode.carSelection &&  !isItemOwned){
			if (onlyInPaidVersion && !persistentData.paidVersion){
				ShowBuyPanelFreeVersion();
			}else{
				//show Locked panel
				string message = "Locked\n\n";
				message += "Buy this car before applying any customization\n";
				ShowDialogPanel(message, true);
			}
		}else if (mode != MenuMode.firmwareSelection) {			
			mode = MenuMode.firmwareSelection;

			pitchCamera.SetTarget((int)SectionType.tireTuningSection, true, null, persistentData.vehicles[indexC].positionShiftZ);
			
			tuningMenu.SetActive(false);
			performanceMenu.SetActive(false);
			
			draggablePanel.SetActive(true);
			LoadThumbsClones();
		}
	}

	/// <summary>
	/// Runs when a firmware thumbnail becomes the pick; setOldIndex false skips restyling the
	/// previous tile. The status check has to come first, because every branch below reads the
	/// isItemOwned it sets.
	/// </summary>
	private void OnChangeFirmwarePerformanceClick(bool setOldIndex = true) {
		UpdateFirmwarePerfStatus(indexPerfFirmware);

		selectionName.SetActive(true);
		selectionNameLabel.text = persistentData.firmwarePerformances[indexPerfFirmware].name;

		if (!isItemOwned) {
			// Unowned: cost takes the catalogue price and the price label shows it; cost +
			// string.Empty turns the int into label text.
			cost = persistentData.firmwarePerformances[indexPerfFirmware].cost;
			selectionNameCost.SetActive(true);
			selectionNameCostLabel.text = cost + string.Empty;
		}else{
			// Owned: cost becomes 0, the price box hides and the next button shows GO_button.
			// isSelectionChanged is raised only when the pick differs from originalIndex, and
			// nothing here clears it.
			if(originalIndex != indexPerfFirmware){
				isSelectionChanged = true;
			}
			nextButton.spriteName = "GO_button";
			selectionNameCost.SetActive(false);
			cost = 0;
		}

		// The previousIndex tile gets the backgroundSelected sprite and the new tile gets
		// backgroundUnselected. previousIndex itself is not updated in this method, and only the
		// new tile is null-checked.
		if (setOldIndex) {
			backgrounds[previousIndex].spriteName = "backgroundSelected";
		}
		if(backgrounds[indexPerfFirmware]!=null){
			backgrounds[indexPerfFirmware].spriteName = "backgroundUnselected";
		}

		// Upgrades unlock in order: any index up to the owned count is buyable. With 2 owned
		// firmware entries, indexes 0 to 2 give canBuy true, while 3 gives false plus the locked
		// reason text.
		if (indexPerfFirmware <= persistentData.vehicles[indexC].customizations.ownedFirmwarePerformances.Length) {
			canBuy = true;
		}
		else {
			canBuy = false;
		}
		if (!canBuy) {
			reasonText = "Locked\n\n";
			reasonText += "Buy all the previous upgrades to unlock this one\n";
		} else {
			reasonText = string.Empty;
		}

		// The pick is written to persistentData even when it is unowned. The reloaded vehicle
		// profile and the refreshed specs therefore show the previewed upgrade.
		persistentData.ChangeFirmwarePerformance(currentVehicle, indexPerfFirmware, indexC);
		LoadLocalVehicleProfile(false);

		//update CarSpecs with the new character
		UpdateCarSpecsUI();
	}

	/// <summary>
	/// Same ownership scan as the turbo check, run over the firmware list. selectedFirmwarePerf
	/// gets the owned-array position of the last match.
	/// </summary>
	private void UpdateFirmwarePerfStatus(int indexPerfFirmware, bool updateSelectedPerf = true) {
		isItemOwned = false;
		
		//check if selected performance is owned
		for (int j = 0;j<persistentData.vehicles[indexC].customizations.ownedFirmwarePerformances.Length;j++){
			if (persistentData.vehicles[indexC].customizations.ownedFirmwarePerformances[j].indexPerf == indexPerfFirmware){
				isItemOwned = true;
				if(updateSelectedPerf){
					persistentData.vehicles[indexC].customizations.selectedFirmwarePerf = j;
				}
			}
		}	
	}

	/// <summary>
	/// Same gate, camera target and panel toggles as the firmware select handler, entering air
	/// intake mode instead.
	/// </summary>
	private void OnSelectAirIntakePerformanceClick() {
		if (mode == MenuMode.carSelection &&  !isItemOwned){
			if (onlyInPaidVersion && !persistentData.paidVersion){
				ShowBuyPanelFreeVersion();
			}else{
				//show Locked panel
				string message = "Locked\n\n";
				message += "Buy this car before applying any customization\n";
				ShowDialogPanel(message, true);
			}
		}else if (mode != MenuMode.airIntakeSelection) {
			mode = MenuMode.airIntakeSelection;

			pitchCamera.SetTarget((int)SectionType.tireTuningSection, true, null, persistentData.vehicles[indexC].positionShiftZ);

			tuningMenu.SetActive(false);
			performanceMenu.SetActive(false);

			draggablePanel.SetActive(true);
			LoadThumbsClones();
		}
	}

	/// <summary>
	/// Mirrors the firmware change handler against the air intake catalogue and owned list.
	/// </summary>
	private void OnChangeAirIntakePerformanceClick(bool setOldIndex = true) {
		UpdateAirIntakePerfStatus(indexPerfAirIntake);

		selectionName.SetActive(true);
		selectionNameLabel.text = persistentData.airIntakePerformances[indexPerfAirIntake].name;

		if (!isItemOwned) {
			cost = persistentData.airIntakePerformances[indexPerfAirIntake].cost;
			selectionNameCost.SetActive(true);
			selectionNameCostLabel.text = cost + string.Empty;
		}else{
			if(originalIndex != indexPerfAirIntake){
				isSelectionChanged = true;
			}
			nextButton.spriteName = "GO_button";
			selectionNameCost.SetActive(false);
			cost = 0;
		}

		if (setOldIndex) {
			backgrounds[previousIndex].spriteName = "backgroundSelected";
		}
		if(backgrounds[indexPerfAirIntake]!=null){
			backgrounds[indexPerfAirIntake].spriteName = "backgroundUnselected";
		}
		
		// With an empty owned list (length 0), only index 0 is buyable.
		if (indexPerfAirIntake <= persistentData.vehicles[indexC].customizations.ownedAirIntakePerformances.Length) {
			canBuy = true;
		}
		else {
			canBuy = false;
		}
		if (!canBuy) {
			reasonText = "Locked\n\n";
			reasonText += "Buy all the previous upgrades to unlock this one\n";
		} else {
			reasonText = string.Empty;
		}

		persistentData.ChangeAirIntakePerformance(currentVehicle, indexPerfAirIntake, indexC);
		LoadLocalVehicleProfile(false);

		//update CarSpecs with the new character
		UpdateCarSpecsUI();
	}

	/// <summary>
	/// Air intake ownership scan; on a match it moves selectedAirIntakePerf unless
	/// updateSelectedPerf is false.
	/// </summary>
	private void UpdateAirIntakePerfStatus(int indexPerfAirIntake, bool updateSelectedPerf = true) {
		isItemOwned = false;

		//check if selected performance is owned
		for (int j = 0;j<persistentData.vehicles[indexC].customizations.ownedAirIntakePerformances.Length;j++){
			if (persistentData.vehicles[indexC].customizations.ownedAirIntakePerformances[j].indexPerf == indexPerfAirIntake){
				isItemOwned = true;
				if(updateSelectedPerf){
					persistentData.vehicles[indexC].customizations.selectedAirIntakePerf = j;
				}
			}
		}	
	}

	/// <summary>
	/// Exhaust select handler, with the same gate, camera target and panel toggles as firmware and
	/// air intake.
	/// </summary>
	private void OnSelectExhaustPerformanceClick() {
		if (mode == MenuMode.carSelection &&  !isItemOwned){
			if (onlyInPaidVersion && !persistentData.paidVersion){
				ShowBuyPanelFreeVersion();
			}else{
				//show Locked panel
				string message = "Locked\n\n";
				message += "Buy this car before applying any customization\n";
				ShowDialogPanel(message, true);
			}
		}else if (mode != MenuMode.exhaustSelection) {
			mode = MenuMode.exhaustSelection;

			pitchCamera.SetTarget((int)SectionType.tireTuningSection, true, null, persistentData.vehicles[indexC].positionShiftZ);

			tuningMenu.SetActive(false);
			performanceMenu.SetActive(false);

			draggablePanel.SetActive(true);
			LoadThumbsClones();
		}
	}

	/// <summary>
	/// Exhaust change handler: status check, then name with price or go button, tile sprites,
	/// in-order unlock check and finally the preview.
	/// </summary>
	private void OnChangeExhaustPerformanceClick(bool setOldIndex = true) {
		UpdateExhaustPerfStatus(indexPerfExhaust);

		selectionName.SetActive(true);
		selectionNameLabel.text = persistentData.exhaustPerformances[indexPerfExhaust].name;

		if (!isItemOwned) {
			cost = persistentData.exhaustPerformances[indexPerfExhaust].cost;
			selectionNameCost.SetActive(true);
			selectionNameCostLabel.text = cost + string.Empty;
		}else{
			if(originalIndex != indexPerfExhaust){
				isSelectionChanged = true;
			}
			nextButton.spriteName = "GO_button";
			selectionNameCost.SetActive(false);
			cost = 0;
		}

		if (setOldIndex) {
			backgrounds[previousIndex].spriteName = "backgroundSelected";
		}
		if(backgrounds[indexPerfExhaust]!=null){
			backgrounds[indexPerfExhaust].spriteName = "backgroundUnselected";
		}
		
		if (indexPerfExhaust <= persistentData.vehicles[indexC].customizations.ownedExhaustPerformances.Length) {
			canBuy = true;
		}
		else {
			canBuy = false;
		}
		if (!canBuy) {
			reasonText = "Locked\n\n";
			reasonText += "Buy all the previous upgrades to unlock this one\n";
		} else {
			reasonText = string.Empty;
		}

		persistentData.ChangeExhaustPerformance(currentVehicle, indexPerfExhaust, indexC);
		LoadLocalVehicleProfile(false);

		//update CarSpecs with the new character
		UpdateCarSpecsUI();
	}

	/// <summary>
	/// Exhaust ownership scan. isItemOwned is shared by every scan, so it only describes the last
	/// list checked.
	/// </summary>
	private void UpdateExhaustPerfStatus(int indexPerfExhaust, bool updateSelectedPerf = true) {
		isItemOwned = false;
		
		//check if selected performance is owned
		for (int j = 0;j<persistentData.vehicles[indexC].customizations.ownedExhaustPerformances.Length;j++){
			if (persistentData.vehicles[indexC].customizations.ownedExhaustPerformances[j].indexPerf == indexPerfExhaust){
				isItemOwned = true;
				if(updateSelectedPerf){
					persistentData.vehicles[indexC].customizations.selectedExhaustPerf = j;
				}
			}
		}	
	}

	/// <summary>
	/// Weight reduction select handler. Past the gate it clears onlyInPaidVersion, which the gate
	/// reads on the next click in car selection. It uses camera target 5 rather than the tire
	/// section.
	/// </summary>
	private void OnSelectWeightRedClick() {
		if (mode == MenuMode.carSelection &&  !isItemOwned){
			if (onlyInPaidVersion && !persistentData.paidVersion){
				ShowBuyPanelFreeVersion();
			}else{
				//show Locked panel
				string message = "Locked\n\n";
				message += "Buy this car before applying any customization\n";
				ShowDialogPanel(message, true);
			}
		}else if (mode != MenuMode.weightRedSelection) {
			onlyInPaidVersion = false;

			mode = MenuMode.weightRedSelection;

			pitchCamera.SetTarget(5, true, null, persistentData.vehicles[indexC].positionShiftZ);
			
			// Besides the tuning menus, it hides the camber, steering, tire type, weight
			// distribution and gear ratio panels. It also straightens both front wheels and hides
			// the grid, but shows the car specs panel and its frame.
			tuningMenu.SetActive(false);
			handlingMenu.SetActive(false);
			transmissionMenu.SetActive(false);
			draggablePanel.SetActive(true);

			frontCamberSlider.transform.parent.gameObject.SetActive(false);
			steeringAngleSlider.transform.parent.gameObject.SetActive(false);
			tireTypePanel.SetActive(false);
			carDynamics.axles.frontAxle.wheels[0].steering = carDynamics.axles.frontAxle.wheels[1].steering = 0;
			weightDistrSlider.transform.parent.gameObject.SetActive(false);
			gearRatiosPanel.SetActive(false);
			carSpecsValues.transform.parent.parent.parent.gameObject.SetActive(true);
			carSpecsValuesFrame.SetActive(true);	
			
			gridGameObject.SetActive(false);
			
			LoadThumbsClones();
		}
	}
	
	/// <summary>
	/// Weight reduction change handler, following the same steps as the firmware one against
	/// weightRedPerformances.
	/// </summary>
	private void OnChangeWeightRedClick(bool setOldIndex = true) {
		UpdateWeightRedPerfStatus(indexPerfWeightRed);
		
		selectionName.SetActive(true);
		selectionNameLabel.text = persistentData.weightRedPerformances[indexPerfWeightRed].name;
		
		if (!isItemOwned) {
			cost = persistentData.weightRedPerformances[indexPerfWeightRed].cost;
			selectionNameCost.SetActive(true);
			selectionNameCostLabel.text = cost + string.Empty;
		}else{
			if(originalIndex != indexPerfWeightRed){
				isSelectionChanged = true;
			}
			nextButton.spriteName = "GO_button";
			selectionNameCost.SetActive(false);
			cost = 0;
		}
		
		if (setOldIndex) {
			backgrounds[previousIndex].spriteName = "backgroundSelected";
		}
		if(backgrounds[indexPerfWeightRed]!=null){
			backgrounds[indexPerfWeightRed].spriteName = "backgroundUnselected";
		}
		
		if (indexPerfWeightRed <= persistentData.vehicles[indexC].customizations.ownedWeightRedPerformances.Length) {
			canBuy = true;
		}
		else {
			canBuy = false;
		}
		if (!canBuy) {
			reasonText = "Locked\n\n";
			reasonText += "Buy all the previous upgrades to unlock this one\n";
		} else {
			reasonText = string.Empty;
		}
		persistentData.ChangeWeightRedPerformance(currentVehicle, indexPerfWeightRed, indexC);
		LoadLocalVehicleProfile(false);
		
		//update CarSpecs with the new character
		UpdateCarSpecsUI();
	}
	
	/// <summary>
	/// Weight reduction ownership scan, moving selectedWeightRedPerf on a match.
	/// </summary>
	private void UpdateWeightRedPerfStatus(int indexPerfWeightRed, bool updateSelectedPerf = true) {
		isItemOwned = false;
		
		//check if selected performance is owned
		for (int j = 0;j<persistentData.vehicles[indexC].customizations.ownedWeightRedPerformances.Length;j++){
			if (persistentData.vehicles[indexC].customizations.ownedWeightRedPerformances[j].indexPerf == indexPerfWeightRed){
				isItemOwned = true;
				if(updateSelectedPerf){
					persistentData.vehicles[indexC].customizations.selectedWeightRedPerf = j;
				}
			}
		}	
	}
	
	/// <summary>
	/// Suspension height select handler: like weight reduction, except that the car specs panel is
	/// hidden rather than shown.
	/// </summary>
	private void OnSelectSuspHeightClick() {
		if (mode == MenuMode.carSelection &&  !isItemOwned){
			if (onlyInPaidVersion && !persistentData.paidVersion){
				ShowBuyPanelFreeVersion();
			}else{
				//show Locked panel
				string message = "Locked\n\n";
				message += "Buy this car before applying any customization\n";
				ShowDialogPanel(message, true);
			}
		}else if (mode != MenuMode.suspHeightSelection) {
			onlyInPaidVersion = false;

			mode = MenuMode.suspHeightSelection;

			pitchCamera.SetTarget(5, true, null, persistentData.vehicles[indexC].positionShiftZ);
			
			tuningMenu.SetActive(false);
			handlingMenu.SetActive(false);
			transmissionMenu.SetActive(false);
			draggablePanel.SetActive(true);
			frontCamberSlider.transform.parent.gameObject.SetActive(false);
			steeringAngleSlider.transform.parent.gameObject.SetActive(false);
			tireTypePanel.SetActive(false);
			carDynamics.axles.frontAxle.wheels[0].steering = carDynamics.axles.frontAxle.wheels[1].steering = 0;
			weightDistrSlider.transform.parent.gameObject.SetActive(false);
			gearRatiosPanel.SetActive(false);
			carSpecsValues.transform.parent.parent.parent.gameObject.SetActive(false);
			gridGameObject.SetActive(false);
			
			LoadThumbsClones();
		}
	}
	
	/// <summary>
	/// Suspension height change handler. Unlike the other upgrade handlers it ends without
	/// UpdateCarSpecsUI, matching its select handler, which hides the specs panel.
	/// </summary>
	private void OnChangeSuspHeightClick(bool setOldIndex = true) {
		UpdateSuspHeightPerfStatus(indexPerfSuspHeight);
		
		selectionName.SetActive(true);
		selectionNameLabel.text = persistentData.suspHeightPerformances[indexPerfSuspHeight].name;
		
		if (!isItemOwned) {
			cost = persistentData.suspHeightPerformances[indexPerfSuspHeight].cost;
			selectionNameCost.SetActive(true);
			selectionNameCostLabel.text = cost + string.Empty;
		}else{
			if(originalIndex != indexPerfSuspHeight){
				isSelectionChanged = true;
			}
			nextButton.spriteName = "GO_button";
			selectionNameCost.SetActive(false);
			cost = 0;
		}
		
		if (setOldIndex) {
			backgrounds[previousIndex].spriteName = "backgroundSelected";
		}
		if(backgrounds[indexPerfSuspHeight]!=null){
			backgrounds[indexPerfSuspHeight].spriteName = "backgroundUnselected";
		}
		
		if (indexPerfSuspHeight <= persistentData.vehicles[indexC].customizations.ownedSuspHeightPerformances.Length) {
			canBuy = true;
		}
		else {
			canBuy = false;
		}
		if (!canBuy) {
			reasonText = "Locked\n\n";
			reasonText += "Buy all the previous upgrades to unlock this one\n";
		} else {
			reasonText = string.Empty;
		}
		persistentData.ChangeSuspHeightPerformance(currentVehicle, indexPerfSuspHeight, indexC);
		LoadLocalVehicleProfile(false);
	}
	
	/// <summary>
	/// Suspension height ownership scan, moving selectedSuspHeightPerf on a match.
	/// </summary>
	private void UpdateSuspHeightPerfStatus(int indexPerfSuspHeight, bool updateSelectedPerf = true) {
		isItemOwned = false;
		
		//check if selected performance is owned
		for (int j = 0;j<persistentData.vehicles[indexC].customizations.ownedSuspHeightPerformances.Length;j++){
			if (persistentData.vehicles[indexC].customizations.ownedSuspHeightPerformances[j].indexPerf == indexPerfSuspHeight){
				isItemOwned = true;
				if(updateSelectedPerf){
					persistentData.vehicles[indexC].customizations.selectedSuspHeightPerf = j;
				}
			}
		}	
	}
	
	/// <summary>
	/// Shift time select handler: like weight reduction, except that it leaves tireTypePanel as it
	/// is.
	/// </summary>
	private void OnSelectShiftTimeClick() {
		if (mode == MenuMode.carSelection &&  !isItemOwned){
			if (onlyInPaidVersion && !persistentData.paidVersion){
				ShowBuyPanelFreeVersion();
			}else{
				//show Locked panel
				string message = "Locked\n\n";
				message += "Buy this car before applying any customization\n";
				ShowDialogPanel(message, true);
			}
		}else if (mode != MenuMode.shiftTimeSelection) {
			onlyInPaidVersion = false;

			mode = MenuMode.shiftTimeSelection;

			pitchCamera.SetTarget(5, true, null, persistentData.vehicles[indexC].positionShiftZ);
			
			tuningMenu.SetActive(false);
			handlingMenu.SetActive(false);
			transmissionMenu.SetActive(false);
			draggablePanel.SetActive(true);
			frontCamberSlider.transform.parent.gameObject.SetActive(false);
			steeringAngleSlider.transform.parent.gameObject.SetActive(false);
			carDynamics.axles.frontAxle.wheels[0].steering = carDynamics.axles.frontAxle.wheels[1].steering = 0;
			weightDistrSlider.transform.parent.gameObject.SetActive(false);
			gearRatiosPanel.SetActive(false);
			carSpecsValues.transform.parent.parent.parent.gameObject.SetActive(true);
			carSpecsValuesFrame.SetActive(true);	
			
			gridGameObject.SetActive(false);
			
			LoadThumbsClones();
		}
	}
	
	/// <summary>
	/// Shift time change handler, following the firmware flow against shiftTimePerformances.
	/// </summary>
	private void OnChangeShiftTimeClick(bool setOldIndex = true) {
		UpdateShiftTimePerfStatus(indexPerfShiftTime);
		
		selectionName.SetActive(true);
		selectionNameLabel.text = persistentData.shiftTimePerformances[indexPerfShiftTime].name;
		
		if (!isItemOwned) {
			cost = persistentData.shiftTimePerformances[indexPerfShiftTime].cost;
			selectionNameCost.SetActive(true);
			selectionNameCostLabel.text = cost + string.Empty;
		}else{
			if(originalIndex != indexPerfShiftTime){
				isSelectionChanged = true;
			}
			nextButton.spriteName = "GO_button";
			selectionNameCost.SetActive(false);
			cost = 0;
		}
		
		if (setOldIndex) {
			backgrounds[previousIndex].spriteName = "backgroundSelected";
		}
		if(backgrounds[indexPerfShiftTime]!=null){
			backgrounds[indexPerfShiftTime].spriteName = "backgroundUnselected";
		}
		
		// With 1 owned shift time upgrade, index 1 is the next buyable one and index 2 is locked.
		if (indexPerfShiftTime <= persistentData.vehicles[indexC].customizations.ownedShiftTimePerformances.Length) {
			canBuy = true;
		}
		else {
			canBuy = false;
		}
		if (!canBuy) {
			reasonText = "Locked\n\n";
			reasonText += "Buy all the previous upgrades to unlock this one\n";
		} else {
			reasonText = string.Empty;
		}
		persistentData.ChangeShiftTimePerformance(currentVehicle, indexPerfShiftTime, indexC);
		LoadLocalVehicleProfile(false);
		
		//update CarSpecs with the new character
		UpdateCarSpecsUI();
	}
	
	/// <summary>
	/// Shift time ownership scan, moving selectedShiftTimePerf on a match.
	/// </summary>
	private void UpdateShiftTimePerfStatus(int indexPerfShiftTime, bool updateSelectedPerf = true) {
		isItemOwned = false;
		
		//check if selected performance is owned
		for (int j = 0;j<persistentData.vehicles[indexC].customizations.ownedShiftTimePerformances.Length;j++){
			if (persistentData.vehicles[indexC].customizations.ownedShiftTimePerformances[j].indexPerf == indexPerfShiftTime){
				isItemOwned = true;
				if(updateSelectedPerf){
					persistentData.vehicles[indexC].customizations.selectedShiftTimePerf = j;
				}
			}
		}	
	}
	
	// Tuning -> Handling  ================================================================
	private void ToggleHandlingPanels(MenuMode mode, string label) {
		// Shared by the handling select handlers. It hides the tuning menu, thumbnail list, specs
		// panel, grid and name box, then shows exactly one panel for the given mode. The mode
		// parameter hides the field of the same name. The label is written even though its box
		// stays hidden. Gear ratios replace the handling menu; every other mode shows it.
		tuningMenu.SetActive(false);
		draggablePanel.SetActive(false);
		carSpecsValues.transform.parent.parent.parent.gameObject.SetActive(false);
		gridGameObject.SetActive(false);
		selectionName.SetActive(false);
		selectionNameLabel.text = label;

		if (mode == MenuMode.steeringAngleSelection) {
			steeringAngleSlider.transform.parent.gameObject.SetActive(true);
		}
		else {
			steeringAngleSlider.transform.parent.gameObject.SetActive(false);
		}

		if (mode == MenuMode.camberSelection) {
			frontCamberSlider.transform.parent.gameObject.SetActive(true);
		}
		else {
			frontCamberSlider.transform.parent.gameObject.SetActive(false);
		}

		if (mode == MenuMode.weightDistrSelection) {
			weightDistrSlider.transform.parent.gameObject.SetActive(true);
		}
		else {
			weightDistrSlider.transform.parent.gameObject.SetActive(false);
		}

		if (mode == MenuMode.tireTypeSelection) {
			tireTypePanel.SetActive(true);
		}
		else {
			tireTypePanel.SetActive(false);
		}

		if (mode == MenuMode.gearRatiosSelection) {
			gearRatiosPanel.SetActive(true);
			handlingMenu.SetActive(false);
		}
		else {
			gearRatiosPanel.SetActive(false);
			handlingMenu.SetActive(true);
		}
	}

	/// <summary>
	/// Camber select handler. After the gate it sets onlyInPaidVersion. The PaidVersionOnlySprite
	/// under the slider's parent is looked up by name on each entry and shown only to free-version
	/// players.
	/// </summary>
	private void OnSelectCamberClick() {
		if (mode == MenuMode.carSelection &&  !isItemOwned){
			if (onlyInPaidVersion && !persistentData.paidVersion){
				ShowBuyPanelFreeVersion();
			}else{
				//show Locked panel
				string message = "Locked\n\n";
				message += "Buy this car before applying any customization\n";
				ShowDialogPanel(message, true);
			}
		}else if (mode != MenuMode.camberSelection) {
			onlyInPaidVersion = true;
			paidOnlySprite = FindChildGOByName( frontCamberSlider.transform.parent.gameObject, "PaidVersionOnlySprite");
			bool showPaidOnlyVersion = (onlyInPaidVersion && ! persistentData.paidVersion);
			paidOnlySprite.SetActive(showPaidOnlyVersion);

			mode = MenuMode.camberSelection;
			pitchCamera.SetTarget(6, true, null, persistentData.vehicles[indexC].positionShiftZ);

			// Panels are toggled first; the sliders are then restored from the saved factors.
			ToggleHandlingPanels(mode, "Camber Adjust");
			
			carDynamics.axles.frontAxle.wheels[0].steering = carDynamics.axles.frontAxle.wheels[1].steering = 0;
			// A factor of -1 means it was never set, and the slider keeps its current position.
			if (persistentData.vehicles[indexC].customizations.selectedFrontCamberFactor != -1) {
				frontCamberSlider.value = persistentData.vehicles[indexC].customizations.selectedFrontCamberFactor;
			}
			if (persistentData.vehicles[indexC].customizations.selectedRearCamberFactor != -1) {
				rearCamberSlider.value = persistentData.vehicles[indexC].customizations.selectedRearCamberFactor;
			}
		}
	}

	/// <summary>
	/// Slider callback in which UIProgressBar.current is the slider that fired. The value is stored
	/// as the front factor and applied with -1 in the rear and steering slots, the same value the
	/// stored factors use for unset. The label shows the front axle camber read back after tuning.
	/// </summary>
	public void OnChangeFrontCamberClick() {
		isSelectionChanged = true;
		
		persistentData.vehicles[indexC].customizations.selectedFrontCamberFactor = UIProgressBar.current.value;
		persistentData.ApplyWheelTuning(carDynamics, indexC, UIProgressBar.current.value, -1, -1);

		frontCamberValue.text = carDynamics.axles.frontAxle.camber + "°";
	}

	/// <summary>
	/// Rear counterpart: passes -1 for front and steering and reads the label from the rear axle.
	/// </summary>
	public void OnChangeRearCamberClick() {
		isSelectionChanged = true;
		
		persistentData.vehicles[indexC].customizations.selectedRearCamberFactor = UIProgressBar.current.value;
		persistentData.ApplyWheelTuning(carDynamics, indexC, -1, UIProgressBar.current.value, -1);

		rearCamberValue.text = carDynamics.axles.rearAxle.camber + "°";
	}

	/// <summary>
	/// Moves both sliders to the midpoint; this method itself writes no camber factor.
	/// </summary>
	public void OnResetCamberClick() {
		frontCamberSlider.value = 0.5f;
		rearCamberSlider.value = 0.5f;
	}

	/// <summary>
	/// Steering angle select handler with the same paid-only setup as camber. It sets steering to 1
	/// on both front wheels, where the performance and camber screens set 0.
	/// </summary>
	private void OnSelectSteeringAngleClick() {
		if (mode == MenuMode.carSelection &&  !isItemOwned){
			if (onlyInPaidVersion && !persistentData.paidVersion){
				ShowBuyPanelFreeVersion();
			}else{
				//show Locked panel
				string message = "Locked\n\n";
				message += "Buy this car before applying any customization\n";
				ShowDialogPanel(message, true);
			}
		}else if (mode != MenuMode.steeringAngleSelection) {
			onlyInPaidVersion = true;
			paidOnlySprite = FindChildGOByName( steeringAngleSlider.transform.parent.gameObject, "PaidVersionOnlySprite");
			bool showPaidOnlyVersion = (onlyInPaidVersion && ! persistentData.paidVersion);
			paidOnlySprite.SetActive(showPaidOnlyVersion);

			mode = MenuMode.steeringAngleSelection;
			pitchCamera.SetTarget(6, true, null, persistentData.vehicles[indexC].positionShiftZ);
						
			ToggleHandlingPanels(mode, "Steering Angle Adjust");
			
			carDynamics.axles.frontAxle.wheels[0].steering = carDynamics.axles.frontAxle.wheels[1].steering = 1;
			if (persistentData.vehicles[indexC].customizations.selectedSteeringAngleFactor != -1) {
				steeringAngleSlider.value = persistentData.vehicles[indexC].customizations.selectedSteeringAngleFactor;
			}
		}
	}

	/// <summary>
	/// Stores the steering factor and applies it with -1 in both camber slots. The label shows the
	/// front axle's resulting maximum steering angle.
	/// </summary>
	public void OnChangeSteeringAngleClick() {
		isSelectionChanged = true;
		
		persistentData.vehicles[indexC].customizations.selectedSteeringAngleFactor = UIProgressBar.current.value;
		persistentData.ApplyWheelTuning(carDynamics, indexC, -1, -1, UIProgressBar.current.value);

		steeringAngleValue.text = carDynamics.axles.frontAxle.maxSteeringAngle + "°";
	}

	public void OnResetSteeringAngleClick() {
		steeringAngleSlider.value = 0.5f;
	}

	/// <summary>
	/// Tire type select handler. Like steering angle, it sets front wheel steering to 1 and
	/// restores the steering slider from its saved factor.
	/// </summary>
	private void OnSelectTireTypeClick() {
		if (mode == MenuMode.carSelection &&  !isItemOwned){
			if (onlyInPaidVersion && !persistentData.paidVersion){
				ShowBuyPanelFreeVersion();
			}else{
				//show Locked panel
				string message = "Locked\n\n";
				message += "Buy this car before applying any customization\n";
				ShowDialogPanel(message, true);
			}
		}else if (mode != MenuMode.tireTypeSelection) {
			onlyInPaidVersion = true;
			paidOnlySprite = FindChildGOByName( tireTypePanel, "PaidVersionOnlySprite");
			bool showPaidOnlyVersion = (onlyInPaidVersion && ! persistentData.paidVersion);
			paidOnlySprite.SetActive(showPaidOnlyVersion);

			mode = MenuMode.tireTypeSelection;
			pitchCamera.SetTarget(6, true, null, persistentData.vehicles[indexC].positionShiftZ);
			
			ToggleHandlingPanels(mode, "Tire Type");
			
			carDynamics.axles.frontAxle.wheels[0].steering = carDynamics.axles.frontAxle.wheels[1].steering = 1;
			if (persistentData.vehicles[indexC].customizations.selectedSteeringAngleFactor != -1) {
				steeringAngleSlider.value = persistentData.vehicles[indexC].customizations.selectedSteeringAngleFactor;
			}
		}
	}
	
	/// <summary>
	/// This button stores tire index 0 and the race button stores 1. ApplyTireTuning runs with true
	/// after the index is stored.
	/// </summary>
	public void OnDriftTireClick() {
		isSelectionChanged = true;
		
		persistentData.vehicles[indexC].customizations.selectedTireTypeIndex = 0;
		persistentData.ApplyTireTuning(carDynamics, indexC,true);
	}
	
	public void OnRaceTireClick() {
		isSelectionChanged = true;
		
		persistentData.vehicles[indexC].customizations.selectedTireTypeIndex = 1;
		persistentData.ApplyTireTuning(carDynamics, indexC,true);
	}

	/// <summary>
	/// Weight distribution select handler. A stored factor of -1 resets the slider to 0.5 through
	/// OnResetWeightDistrClick instead of restoring it.
	/// </summary>
	private void OnSelectWeightDistrClick() {
		if (mode == MenuMode.carSelection &&  !isItemOwned){
			if (onlyInPaidVersion && !persistentData.paidVersion){
				ShowBuyPanelFreeVersion();
			}else{
				//show Locked panel
				string message = "Locked\n\n";
				message += "Buy this car before applying any customization\n";
				ShowDialogPanel(message, true);
			}
		}else if (mode != MenuMode.weightDistrSelection) {
			onlyInPaidVersion = true;
			paidOnlySprite = FindChildGOByName( weightDistrSlider.transform.parent.gameObject, "PaidVersionOnlySprite");
			bool showPaidOnlyVersion = (onlyInPaidVersion && ! persistentData.paidVersion);
			paidOnlySprite.SetActive(showPaidOnlyVersion);

			mode = MenuMode.weightDistrSelection;
			pitchCamera.SetTarget(5, true, null, persistentData.vehicles[indexC].positionShiftZ);

			ToggleHandlingPanels(mode, "Weight Distribution Adjust");
			
			carDynamics.axles.frontAxle.wheels[0].steering = carDynamics.axles.frontAxle.wheels[1].steering = 0;
			if (persistentData.vehicles[indexC].customizations.selectedWeightDistrFactor != -1) {
				weightDistrSlider.value = persistentData.vehicles[indexC].customizations.selectedWeightDistrFactor;
			}
			else {
				OnResetWeightDistrClick();
			}
		}
	}

	/// <summary>
	/// The label shows the front:rear split from carDynamics after applying: a repartition of 0.6
	/// gives 60:40.
	/// </summary>
	public void OnChangeWeightDistrClick() {
		isSelectionChanged = true;
		
		persistentData.vehicles[indexC].customizations.selectedWeightDistrFactor = UIProgressBar.current.value;
		persistentData.ApplyWeightDistrTuning(carDynamics, indexC, UIProgressBar.current.value);
		
		WeightDistrValue.text = (carDynamics.frontRearWeightRepartition * 100) + ":" + (100 - (carDynamics.frontRearWeightRepartition * 100));
	}

	/// <summary>
	/// Midpoint 0.5; this method writes no factor itself.
	/// </summary>
	public void OnResetWeightDistrClick() {
		weightDistrSlider.value = 0.5f;
	}
}
