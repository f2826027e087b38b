/*
 * Drives the garage menu's customization screens for the car at indexC: gear ratio sliders, body
 * colour, vinyl, rims, rim colour and tires, plus spawning and restyling the displayed vehicle.
 * Each OnSelect handler first refuses to open when the car is unowned in car selection mode.
 * Otherwise it switches mode, moves pitchCamera and fills the thumbnail strip or sliders. The
 * colour, vinyl, rim, rim colour and tire OnChange handlers check ownership through an
 * UpdateStatus helper, then either show a cost or mark the choice as changed, and apply it through
 * persistentData. Ownership is held in the shared isItemOwned field, so each UpdateStatus call
 * overwrites it and later steps read the latest result. LoadVehicle swaps the instantiated car,
 * records its stock values with LoadOriginalValues and only then reapplies saved customizations in
 * UpdateVehicle.
 */
using UnityEngine;
using System;

public partial class MenuManager : MonoBehaviour {

    //GEAR RATIOS
    void OnSelectGearRatiosClick(){
        // Entering from car selection with an unowned car is refused. A paid-only car in the free
        // version gets the buy panel, and any other unowned car gets the locked dialog. The same
        // check guards every customization screen in this file.
        if (mode == MenuMode.carSelection && !isItemOwned) {
            if(onlyInPaidVersion && !persistentData.paidVersion)
                ShowBuyPanelFreeVersion();
            else {
                string str =  "Locked\n\n";
                str += "Buy this car before applying any customization\n";
                ShowDialogPanel(str, true);
            }
        }
        else if (mode != MenuMode.gearRatiosSelection) {

            // The gear screen is flagged as paid-only whatever the car, so the sprite below shows
            // whenever paidVersion is false. LoadVehicle sets this flag again from the vehicle
            // data on the next car change.
            onlyInPaidVersion = true;

            // paidOnlySprite is shared with the car selection screen, which points it back at
            // paidOnlySpriteVehicle in OnChangeVehicleClick.
            paidOnlySprite = FindChildGOByName(gearRatiosPanel, "PaidVersionOnlySprite");
            bool activePaidOnly = onlyInPaidVersion && !persistentData.paidVersion;
            paidOnlySprite.SetActive(activePaidOnly);
            
            mode = MenuMode.gearRatiosSelection;
            pitchCamera.SetTarget(5, true, null, persistentData.vehicles[indexC].positionShiftZ);
            ToggleHandlingPanels(mode, "Gear Ratios Adjust");
            // Both front wheels are set to zero steering while this screen opens.
            carDynamics.axles.frontAxle.wheels[0].steering = carDynamics.axles.frontAxle.wheels[1].steering = 0;
        
            // The first two entries of drivetrain.gearRatios are not adjustable, and
            // LoadOriginalValues skips them the same way. With eight entries, six sliders are
            // shown and any further sliders are hidden.
            int numberOfGears = drivetrain.gearRatios.Length-2;
            // The labels are rebuilt on each entry so that label i always belongs to slider i. The
            // OnChangeN handlers write gearRatiosValue[N-1], so each of them needs at least N
            // gears.
            gearRatiosValue = new UILabel[numberOfGears];
            for(int i=0; i < gearRatiosSlider.Length; i++){
                if(i < numberOfGears){
                    gearRatiosSlider[i].gameObject.SetActive(true);
                    gearRatiosValue[i] = FindChildGOByName(gearRatiosSlider[i].gameObject, "valueLabel").GetComponent<UILabel>();
                }else
                    gearRatiosSlider[i].gameObject.SetActive(false);

            }
            finalRatioValue = FindChildGOByName(finalRatioSlider.gameObject, "valueLabel").GetComponent<UILabel>();

            // Saved ratios restore the sliders through the inverse of the handler mapping, value =
            // (ratio - 0.5) / 4.5, so a ratio of 3.2 gives 0.6. The saved array must be no longer
            // than the shown gear count, since its index is used directly on the slider and label
            // arrays.
            if(persistentData.vehicles[indexC].customizations.selectedGearRatios.Length > 0){
                for(int i=0; i < persistentData.vehicles[indexC].customizations.selectedGearRatios.Length; i++){
                    gearRatiosSlider[i].value = (persistentData.vehicles[indexC].customizations.selectedGearRatios[i]-0.5f)/4.5f;
                    gearRatiosValue[i].text = persistentData.vehicles[indexC].customizations.selectedGearRatios[i] + ""; 
                }
                // The final ratio mapping is (ratio - 1) / 4, so 3.5 gives 0.625, covering ratios
                // 1 to 5.
                finalRatioSlider.value = (persistentData.vehicles[indexC].customizations.selectedFinalRatio - 1) / 4;
                finalRatioValue.text = persistentData.vehicles[indexC].customizations.selectedFinalRatio + "";
            }else{
                // On the first visit for this car, the array is sized to the gear count and filled
                // from the stock ratios that LoadOriginalValues recorded when the car was spawned.
                persistentData.vehicles[indexC].customizations.selectedGearRatios = new float[drivetrain.gearRatios.Length-2];
                ResetGearRatios();
            }
            UpdateGridTextureGears();
        }
    }

    /// <summary>
    /// The slider value, 0 to 1, maps linearly to a ratio of 0.5 to 5.0 (0.6 gives 3.2). The ratio
    /// is rounded by RoundTo with 2 as its second argument, stored, and applied as gear 1.
    /// ApplyGearRatiosTuning takes 1-based gear numbers here, and 0 is used for the final ratio.
    /// </summary>
    public void OnChange1GearRatioClick() {
        isSelectionChanged = true;
        persistentData.vehicles[indexC].customizations.selectedGearRatios[0] = persistentData.RoundTo(4.5f * UIProgressBar.current.value + 0.5f, 2);
        persistentData.ApplyGearRatiosTuning(drivetrain, indexC, 1, persistentData.vehicles[indexC].customizations.selectedGearRatios[0]);
        gearRatiosValue[0].text = persistentData.vehicles[indexC].customizations.selectedGearRatios[0] + "";
        UpdateGridTextureGears();
    }
    /// <summary>
    /// This follows the first gear handler for saved index 1, applied as gear 2. The handlers below
    /// repeat the pattern up to saved index 5 and gear 6.
    /// </summary>
    public void OnChange2GearRatioClick() {
        isSelectionChanged = true;
        persistentData.vehicles[indexC].customizations.selectedGearRatios[1] = persistentData.RoundTo(4.5f * UIProgressBar.current.value + 0.5f, 2);
        persistentData.ApplyGearRatiosTuning(drivetrain, indexC, 2, persistentData.vehicles[indexC].customizations.selectedGearRatios[1]);
        gearRatiosValue[1].text = persistentData.vehicles[indexC].customizations.selectedGearRatios[1] + "";
        UpdateGridTextureGears();
    }
    public void OnChange3GearRatioClick() {
        isSelectionChanged = true;
        persistentData.vehicles[indexC].customizations.selectedGearRatios[2] = persistentData.RoundTo(4.5f * UIProgressBar.current.value + 0.5f, 2);
        persistentData.ApplyGearRatiosTuning(drivetrain, indexC, 3, persistentData.vehicles[indexC].customizations.selectedGearRatios[2]);
        gearRatiosValue[2].text = persistentData.vehicles[indexC].customizations.selectedGearRatios[2] + "";
        UpdateGridTextureGears();
    }
    public void OnChange4GearRatioClick() {
        isSelectionChanged = true;
        persistentData.vehicles[indexC].customizations.selectedGearRatios[3] = persistentData.RoundTo(4.5f * UIProgressBar.current.value + 0.5f, 2);
        persistentData.ApplyGearRatiosTuning(drivetrain, indexC, 4, persistentData.vehicles[indexC].customizations.selectedGearRatios[3]);
        gearRatiosValue[3].text = persistentData.vehicles[indexC].customizations.selectedGearRatios[3] + "";
        UpdateGridTextureGears();
    }
    public void OnChange5GearRatioClick() {
        isSelectionChanged = true;
        persistentData.vehicles[indexC].customizations.selectedGearRatios[4] = persistentData.RoundTo(4.5f * UIProgressBar.current.value + 0.5f, 2);
        persistentData.ApplyGearRatiosTuning(drivetrain, indexC, 5, persistentData.vehicles[indexC].customizations.selectedGearRatios[4]);
        gearRatiosValue[4].text = persistentData.vehicles[indexC].customizations.selectedGearRatios[4] + "";
        UpdateGridTextureGears();
    }
    public void OnChange6GearRatioClick() {
        isSelectionChanged = true;
        persistentData.vehicles[indexC].customizations.selectedGearRatios[5] = persistentData.RoundTo(4.5f * UIProgressBar.current.value + 0.5f, 2);
        persistentData.ApplyGearRatiosTuning(drivetrain, indexC, 6, persistentData.vehicles[indexC].customizations.selectedGearRatios[5]);
        gearRatiosValue[5].text = persistentData.vehicles[indexC].customizations.selectedGearRatios[5] + "";
        UpdateGridTextureGears();
    }

    /// <summary>
    /// Maps the slider, 0 to 1, onto a final ratio of 1 to 5 (0.625 gives 3.5) and applies it with
    /// gear number 0.
    /// </summary>
    public void OnChangeFinalRatioClick() {
        isSelectionChanged = true;
        persistentData.vehicles[indexC].customizations.selectedFinalRatio = persistentData.RoundTo(4 * UIProgressBar.current.value + 1, 2);
        persistentData.ApplyGearRatiosTuning(drivetrain, indexC, 0, persistentData.vehicles[indexC].customizations.selectedFinalRatio);
        finalRatioValue.text = persistentData.vehicles[indexC].customizations.selectedFinalRatio + "";
        UpdateGridTextureGears();
    }
    /// <summary>
    /// Puts stock values back on the sliders, labels and saved data, then redraws the grid.
    /// </summary>
    public void OnResetGearRatiosClick() {
        ResetGearRatios();
        UpdateGridTextureGears();
    }
    /// <summary>
    /// Writes the stock ratios from originalGearRatios into the sliders, labels and saved
    /// customization, then does the same for the final ratio. It does not call
    /// ApplyGearRatiosTuning itself. It needs gearRatiosValue to have been built by
    /// OnSelectGearRatiosClick, and a saved array at least as long as the originals.
    /// </summary>
    public void ResetGearRatios(){
        for(int i = 0; i < persistentData.vehicles[indexC].originalGearRatios.Length; i++){
            gearRatiosSlider[i].value = (persistentData.vehicles[indexC].originalGearRatios[i]-0.5f)/4.5f;
            persistentData.vehicles[indexC].customizations.selectedGearRatios[i] = persistentData.vehicles[indexC].originalGearRatios[i];
            gearRatiosValue[i].text = persistentData.vehicles[indexC].customizations.selectedGearRatios[i] + "";
        }
        finalRatioSlider.value = (persistentData.vehicles[indexC].originalFinalRatio - 1) / 4;
        persistentData.vehicles[indexC].customizations.selectedFinalRatio = persistentData.vehicles[indexC].originalFinalRatio;
        finalRatioValue.text = persistentData.vehicles[indexC].customizations.selectedFinalRatio + "";
    }
    //END---GEAR RATIOS

    //BODY COLOR
    void OnSelectBodyColorClick() {
        // Unlike the rim and tire screens, there is no check for already being in this mode, so a
        // repeated click reloads the thumbnails.
        if (mode == MenuMode.carSelection && !isItemOwned) {
            if (onlyInPaidVersion && !persistentData.paidVersion)
                ShowBuyPanelFreeVersion();
            else {
                string str = "Locked\n\n";
                str += "Buy this car before applying any customization\n";
                ShowDialogPanel(str, true);
            }
        }
        else {
            mode = MenuMode.bodyColorSelection;
            pitchCamera.SetTarget(1, true, null, persistentData.vehicles[indexC].positionShiftZ);
            selectLabel.text = "Select Body Color";
            customizationsMenu.SetActive(false);
            draggablePanel.SetActive(true);

            LoadThumbsClones();
        }
    }

    /// <summary>
    /// Previews body colour indexBodyColor. UpdateBodyColorStatus sets isItemOwned and, for an
    /// owned colour, points selectedBodyColor at its position in ownedBodyColors. An unowned colour
    /// only shows its cost and leaves nextButton unchanged. An owned colour counts as a change when
    /// it differs from originalIndex or when a vinyl was the active choice, and it then becomes the
    /// active choice.
    /// </summary>
    void OnChangeBodyColorClick(bool setOldIndex = true) {
        UpdateBodyColorStatus(indexBodyColor, true);

        selectionName.SetActive(true);
        selectionNameLabel.text = persistentData.bodyColors[indexBodyColor].name;
        if (!isItemOwned) {
            isBodyColorSelected = false;
            cost = persistentData.bodyColors[indexBodyColor].cost;
            selectionNameCost.SetActive(true);
            selectionNameCostLabel.text = cost + "";
        }
        else {
            if (originalIndex != indexBodyColor || !isBodyColorSelected)
                isSelectionChanged = true;
            isBodyColorSelected = true;
            isVilynSelected = false;

            nextButton.spriteName = "GO_button";

            selectionNameCost.SetActive(false);
            cost = 0;
        }
        // With setOldIndex false, the tile at previousIndex is left alone. When it is true,
        // previousIndex must be a valid index into backgrounds.
        if (setOldIndex)
            backgrounds[previousIndex].spriteName = "backgroundSelected";

        backgrounds[indexBodyColor].spriteName = "backgroundUnselected";
        // The colour is applied to the displayed car even when it is unowned, so the car shows a
        // preview.
        persistentData.ChangeBodyColor(currentVehicle, indexBodyColor, indexC);
    }

    /// <summary>
    /// A linear scan of the owned body colours. When nothing matches, isItemOwned stays false and
    /// selectedBodyColor is untouched. With duplicate entries, the last match wins. The parameter
    /// hides the field of the same name.
    /// </summary>
    private void UpdateBodyColorStatus(int indexBodyColor, bool updateSelectedBodyColor = true) {
        isItemOwned = false;
        for (int i = 0; i < persistentData.vehicles[indexC].customizations.ownedBodyColors.Length; i++) {
            if (persistentData.vehicles[indexC].customizations.ownedBodyColors[i].indexBodyColor == indexBodyColor) {
                isItemOwned = true;
                if (updateSelectedBodyColor)
                    persistentData.vehicles[indexC].customizations.selectedBodyColor = i;
            }
        }
    }

    /// <summary>
    /// Opens the vinyl strip. As with body colour, the thumbnails reload even when already in this
    /// mode.
    /// </summary>
    void OnSelectVinylClick() {
        if (mode == MenuMode.carSelection && !isItemOwned) {
            if (onlyInPaidVersion && !persistentData.paidVersion)
                ShowBuyPanelFreeVersion();
            else {
                string str = "Locked\n\n";
                str += "Buy this car before applying any customization\n";
                ShowDialogPanel(str, true);
            }
        }
        else {
            mode = MenuMode.vinylSelection;
            pitchCamera.SetTarget(1, true, null, persistentData.vehicles[indexC].positionShiftZ);
            selectLabel.text = "Select Vinyl";
            customizationsMenu.SetActive(false);
            draggablePanel.SetActive(true);

            LoadThumbsClones();
        }
    }

    /// <summary>
    /// Works like OnChangeBodyColorClick but for vinyls. An owned vinyl counts as a change when it
    /// differs from originalIndex or when body colour was the active choice, and it then becomes
    /// the active choice. Vinyl names and costs come from the per-vehicle vinyls list rather than a
    /// shared list.
    /// </summary>
    void OnChangeVinylClick(bool setOldIndex = true) {
        UpdateVinylStatus(indexVinyl, true);

        selectionName.SetActive(true);
        selectionNameLabel.text = persistentData.vehicles[indexC].vinyls[indexVinyl].name;
        if (!isItemOwned) {
            isVilynSelected = false;
            cost = persistentData.vehicles[indexC].vinyls[indexVinyl].cost;
            selectionNameCost.SetActive(true);
            selectionNameCostLabel.text = cost + "";
        }
        else {
            if (originalIndex != indexVinyl || isBodyColorSelected)
                isSelectionChanged = true;
            isVilynSelected = true;
            isBodyColorSelected = false;

            nextButton.spriteName = "GO_button";

            selectionNameCost.SetActive(false);
            cost = 0;
        }
        if (setOldIndex)
            backgrounds[previousIndex].spriteName = "backgroundSelected";

        backgrounds[indexVinyl].spriteName = "backgroundUnselected";
        persistentData.ChangeVinyl(currentVehicle, indexVinyl, indexC);
    }

    /// <summary>
    /// Runs the same scan as UpdateBodyColorStatus over ownedVinyls and stores the matching
    /// position in selectedVinyl.
    /// </summary>
    private void UpdateVinylStatus(int indexVinyl, bool updateSelectedVinyl = true) {
        isItemOwned = false;
        for (int i = 0; i < persistentData.vehicles[indexC].customizations.ownedVinyls.Length; i++) {
            if (persistentData.vehicles[indexC].customizations.ownedVinyls[i].indexVinyl == indexVinyl) {
                isItemOwned = true;
                if (updateSelectedVinyl)
                    persistentData.vehicles[indexC].customizations.selectedVinyl = i;
            }
        }
    }
    //END--- BODY COLOR

    //RIMS
    void OnSelectRimsClick() {
        if (mode == MenuMode.carSelection && !isItemOwned) {
            if (onlyInPaidVersion && !persistentData.paidVersion)
                ShowBuyPanelFreeVersion();
            else {
                string str = "Locked\n\n";
                str += "Buy this car before applying any customization\n";
                ShowDialogPanel(str, true);
            }
        }
        else if (mode != MenuMode.rimSelection) {
            // Reached only when not already in rimSelection, so a repeated click does not reload
            // the thumbnails.
            mode = MenuMode.rimSelection;
            pitchCamera.SetTarget(2, true, null, persistentData.vehicles[indexC].positionShiftZ);
            selectLabel.text = "Select Rim";
            customizationsMenu.SetActive(false);
            draggablePanel.SetActive(true);

            LoadThumbsClones();
        }
    }

    /// <summary>
    /// Previews rim indexRim. For an unowned rim, the rim colour and tire buttons are hidden. The
    /// rim colour screen reads ownedRims at selectedRim, which an unowned rim does not update.
    /// </summary>
    void OnChangeRimsClick(bool setOldIndex = true) {
        UpdateRimStatus(indexRim, true);

        selectionName.SetActive(true);
        selectionNameLabel.text = persistentData.rims[indexRim].name;
        if (!isItemOwned) {
            cost = persistentData.rims[indexRim].cost;
            selectionNameCost.SetActive(true);
            selectionNameCostLabel.text = cost + "";

            changeRimColorButton.SetActive(false);
            changeTireButton.SetActive(false);
        }
        else {
            if (originalIndex != indexRim)
                isSelectionChanged = true;

            nextButton.spriteName = "GO_button";

            selectionNameCost.SetActive(false);
            changeRimColorButton.SetActive(true);
            changeTireButton.SetActive(true);
            cost = 0;
        }
        if (setOldIndex)
            backgrounds[previousIndex].spriteName = "backgroundSelected";

        backgrounds[indexRim].spriteName = "backgroundUnselected";
        // ChangeRims is applied to the displayed car for owned and unowned rims alike, before
        // ResetRimColor picks the colour to show on it.
        persistentData.ChangeRims(currentVehicle, indexRim, indexC, false);

        ResetRimColor();
    }

    /// <summary>
    /// Runs the scan used for body colours and stores the matching position in selectedRim. Later
    /// rim colour lookups all index ownedRims through this value.
    /// </summary>
    private void UpdateRimStatus(int indexRim, bool updateSelectedRim = true) {
        isItemOwned = false;
        for (int i = 0; i < persistentData.vehicles[indexC].customizations.ownedRims.Length; i++) {
            if (persistentData.vehicles[indexC].customizations.ownedRims[i].indexRim == indexRim) {
                isItemOwned = true;
                if (updateSelectedRim)
                    persistentData.vehicles[indexC].customizations.selectedRim = i;
            }
        }
    }
    //END ---RIMS

    //RIMS COLOR
    void OnSelectRimsColorClick() {
        if (mode == MenuMode.carSelection && !isItemOwned) {
            if (onlyInPaidVersion && !persistentData.paidVersion)
                ShowBuyPanelFreeVersion();
            else {
                string str = "Locked\n\n";
                str += "Buy this car before applying any customization\n";
                ShowDialogPanel(str, true);
            }
        }
        else if (mode != MenuMode.rimColorSelection) {
            // Reached only when not already in rimColorSelection.
            mode = MenuMode.rimColorSelection;
            pitchCamera.SetTarget(2, true, null, persistentData.vehicles[indexC].positionShiftZ);
            selectLabel.text = "Select Rim Color";
            customizationsMenu.SetActive(false);
            draggablePanel.SetActive(true);

            LoadThumbsClones();
        }
    }

    /// <summary>
    /// Previews rim colour indexRimColor on the currently selected owned rim. Ownership here is per
    /// rim: UpdateRimColorStatus checks the colour list of ownedRims[selectedRim].
    /// </summary>
    void OnChangeRimsColorClick(bool setOldIndex = true) {
        UpdateRimColorStatus(indexRimColor, true);

        selectionName.SetActive(true);
        selectionNameLabel.text = persistentData.rimColors[indexRimColor].name;
        if (!isItemOwned) {
            cost = persistentData.rimColors[indexRimColor].cost;
            selectionNameCost.SetActive(true);
            selectionNameCostLabel.text = cost + "";
        }
        else {
            if (originalIndex != indexRimColor)
                isSelectionChanged = true;

            nextButton.spriteName = "GO_button";

            selectionNameCost.SetActive(false);
            cost = 0;
        }
        if (setOldIndex)
            backgrounds[previousIndex].spriteName = "backgroundSelected";

        // Only this handler accepts a null tile at the new index.
        if (backgrounds[indexRimColor] != null)
            backgrounds[indexRimColor].spriteName = "backgroundUnselected";

        // ChangeRimsColor takes only the colour index, with no vehicle argument, unlike
        // ChangeRims.
        persistentData.ChangeRimsColor(indexRimColor);
    }

    /// <summary>
    /// indexColors is a comma-separated list of colour indices owned for the selected rim.
    /// selectedRimColor stores a position in that list, not a colour index. For "0,3,7" and
    /// indexRimColor 7, isItemOwned becomes true and selectedRimColor becomes 2. Every entry must
    /// parse as an integer, because Int32.Parse throws FormatException otherwise, including on an
    /// empty list string.
    /// </summary>
    private void UpdateRimColorStatus(int indexRimColor, bool updateSelectedRimColor = true) {
        isItemOwned = false;
        string[] indexColors = persistentData.vehicles[indexC].customizations.ownedRims[persistentData.vehicles[indexC].customizations.selectedRim].indexColors.Split(',');
        for (int i = 0; i < indexColors.Length; i++) {
            if (Int32.Parse(indexColors[i]) == indexRimColor) {
                isItemOwned = true;
                if (updateSelectedRimColor)
                    persistentData.vehicles[indexC].customizations.ownedRims[persistentData.vehicles[indexC].customizations.selectedRim].selectedRimColor = i;
            }
        }
    }

    /// <summary>
    /// While browsing rims, an unowned rim shows its own indexColor from the rims list. Otherwise
    /// the owned rim at selectedRim supplies its stored colour: with indexColors "0,3,7" and
    /// selectedRimColor 1, indexRimColor becomes 3. That branch also overwrites indexRimColor, so
    /// the field matches the colour applied.
    /// </summary>
    private void ResetRimColor() {
        if (!isItemOwned && mode == MenuMode.rimSelection) {
            persistentData.ChangeRimsColor(persistentData.rims[indexRim].indexColor);
        }
        else {
            string[] indexColors = persistentData.vehicles[indexC].customizations.ownedRims[persistentData.vehicles[indexC].customizations.selectedRim].indexColors.Split(',');
            indexRimColor = Int32.Parse(indexColors[persistentData.vehicles[indexC].customizations.ownedRims[persistentData.vehicles[indexC].customizations.selectedRim].selectedRimColor]);
            persistentData.ChangeRimsColor(indexRimColor);
        }
    }
   //END --- RIMS COLOR

   //TIRES
    void OnSelectTiresClick() {
        if (mode == MenuMode.carSelection && !isItemOwned) {
            if (onlyInPaidVersion && !persistentData.paidVersion)
                ShowBuyPanelFreeVersion();
            else {
                string str = "Locked\n\n";
                str += "Buy this car before applying any customization\n";
                ShowDialogPanel(str, true);
            }
        }
        else if (mode != MenuMode.tireSelection) {
            // Reached only when not already in tireSelection.
            mode = MenuMode.tireSelection;
            pitchCamera.SetTarget(3, true, null, persistentData.vehicles[indexC].positionShiftZ);
            selectLabel.text = "Select Tire";
            customizationsMenu.SetActive(false);
            draggablePanel.SetActive(true);
            
            LoadThumbsClones();
        }
    }

    /// <summary>
    /// Previews tire indexTire. ChangeTiresCustomization is passed only the tire and car indices,
    /// and LoadLocalVehicleProfile(false) runs after the tire has been applied.
    /// </summary>
    void OnChangeTiresClick(bool setOldIndex = true) {
        UpdateTiresStatus(indexTire, true);

        selectionName.SetActive(true);
        selectionNameLabel.text = persistentData.tires[indexTire].name;
        if (!isItemOwned) {
            cost = persistentData.tires[indexTire].cost;
            selectionNameCost.SetActive(true);
            selectionNameCostLabel.text = cost + "";
        }
        else {
            if (originalIndex != indexTire)
                isSelectionChanged = true;

            nextButton.spriteName = "GO_button";

            selectionNameCost.SetActive(false);
            cost = 0;
        }
        if (setOldIndex)
            backgrounds[previousIndex].spriteName = "backgroundSelected";

        backgrounds[indexTire].spriteName = "backgroundUnselected";
        persistentData.ChangeTiresCustomization(indexTire, indexC);

        LoadLocalVehicleProfile(false);
    }
    /// <summary>
    /// Runs the scan used for body colours over ownedTires and stores the matching position in
    /// selectedTire.
    /// </summary>
    private void UpdateTiresStatus(int indexTire, bool updateSelectedTire = true) {
        isItemOwned = false;
        for (int i = 0; i < persistentData.vehicles[indexC].customizations.ownedTires.Length; i++) {
            if (persistentData.vehicles[indexC].customizations.ownedTires[i].indexTire == indexTire) {
                isItemOwned = true;
                if (updateSelectedTire)
                    persistentData.vehicles[indexC].customizations.selectedTire = i;
            }
        }
    }
    //END ---TIRES
    void OnChangeVehicleClick() {
        // activeGarage is always true, so the ownership test below treats the car as owned
        // whenever persistentData.testing is true.
        Boolean activeGarage = true;
        rotateButton.SetActive(true);
        // Camera location 0 is given the vehicle's own cameraPosRot. Dragging on the active
        // location is enabled only in car selection mode.
        pitchCamera.SetTarget(0, true, persistentData.vehicles[indexC].cameraPosRot, 0f);
        if (mode == MenuMode.carSelection)
            pitchCamera.cameraLocations[pitchCamera.activeLocation].isDraggingEnabled = true;

        selectLabel.text = "Select Car";
        selectionName.SetActive(true);
        selectionNameLabel.text = persistentData.vehicles[indexC].name;

        isItemOwned = persistentData.vehicles[indexC].customizations.owned || persistentData.testing == activeGarage;

        if (!isItemOwned) {
            nextButton.spriteName = "buyIcon";
            cost = persistentData.vehicles[indexC].cost;
            selectionNameCost.SetActive(true);
            selectionNameCostLabel.text = cost + "";
        }
        else {
            // Only an owned car becomes the selected vehicle. Its index and indexCInternal are
            // stored through PlayerPrefsObscured.
            persistentData.selectedVehicle = indexC;
            CodeStage.AntiCheat.PlayerPrefsObscured.SetInt("selectedVehicle", persistentData.selectedVehicle);
            CodeStage.AntiCheat.PlayerPrefsObscured.SetInt("indexCInternal", indexCInternal);
            nextButton.spriteName = "GO_button";

            selectionNameCost.SetActive(false);
        }
        // Points paidOnlySprite back at this screen's sprite, since the gear screen replaces it
        // with its own.
        paidOnlySprite = paidOnlySpriteVehicle;
        paidOnlySprite.SetActive(persistentData.vehicles[indexC].onlyInPaidVersion && !persistentData.paidVersion);

        // With goBack set, the displayed car and profile are left as they are.
        if (!goBack) {
            LoadVehicle();
            LoadLocalVehicleProfile(false);
        }
    }
    /// <summary>
    /// Does nothing when indexC equals previousIndexC, so reselecting the same car keeps its
    /// spawned object and the customizations already applied to it.
    /// </summary>
    private void LoadVehicle() {
        if (previousIndexC != indexC) {
            previousIndexC = indexC;
            //Destroy current vehicle
            if (currentVehicle != null) {
                // The old car is destroyed and the field cleared before the new one is loaded.
                Destroy(currentVehicle);
                currentVehicle = null;
            }
            //Load new vehicle
            if (!persistentData.vehicles[indexC].onlyInPaidVersion || persistentData.paidVersion)
                currentVehicle = Instantiate(Resources.Load(persistentData.vehicles[indexC].prefabPath + "_Garage"), spawnPosition.transform.position, spawnPosition.transform.rotation) as GameObject;
            else
                currentVehicle = Instantiate(Resources.Load(persistentData.vehicles[indexC].prefabPath + "_cover"), spawnPosition.transform.position, spawnPosition.transform.rotation) as GameObject;
            // The instance comes from prefabPath plus "_Garage", or plus "_cover" for a paid-only
            // car in the free version.
            currentVehicle.SetActive(true);

            // onlyInPaidVersion is set again from the new vehicle here, replacing the value the
            // gear screen forces.
            onlyInPaidVersion = persistentData.vehicles[indexC].onlyInPaidVersion;

            // These components are cached for the tuning calls. The prefab needs a Drivetrain,
            // since drivetrain is used without a null check, while LoadOriginalValues accepts a
            // missing CarDynamics.
            carDynamics = currentVehicle.GetComponent<CarDynamics>();
            drivetrain = currentVehicle.GetComponent<Drivetrain>();
            // Stock values must be read before UpdateVehicle applies the saved tuning. In the
            // reverse order, the tuned values would be recorded as originals and ResetGearRatios
            // would restore them.
            LoadOriginalValues();
            // Cover models skip the saved customizations and only recompute their engine values.
            if (!persistentData.vehicles[indexC].onlyInPaidVersion || persistentData.paidVersion)
                UpdateVehicle();
            else
                UpdateEngineValues();

            UpdateCarSpecsUI();
            // Frees assets that the destroyed car left without references.
            Resources.UnloadUnusedAssets();
        }
    }
    /// <summary>
    /// Recomputes engine output from the drivetrain's current power multiplier, torque source flag
    /// and turbo pressure, then has persistentData update its stored power for this car.
    /// </summary>
    private void UpdateEngineValues() {
        drivetrain.CalcValues(drivetrain.powerMultiplier, drivetrain.userTorqueFile || drivetrain.useTorqueCurve, drivetrain.maxTurboPressure);
        persistentData.UpdateActualPower(drivetrain, indexC);
    }
    /// <summary>
    /// Reapplies every saved customization of car indexC to the freshly spawned object. Body colour
    /// and vinyl indices are taken from the owned lists only when the saved position is in range;
    /// otherwise the current field value is kept. isLastSelectionBodyColor decides which of the two
    /// is painted.
    /// </summary>
    private void UpdateVehicle() {
        if (persistentData.vehicles[indexC].customizations.selectedBodyColor < persistentData.vehicles[indexC].customizations.ownedBodyColors.Length)
            indexBodyColor = persistentData.vehicles[indexC].customizations.ownedBodyColors[persistentData.vehicles[indexC].customizations.selectedBodyColor].indexBodyColor;
        if (persistentData.vehicles[indexC].customizations.selectedVinyl < persistentData.vehicles[indexC].customizations.ownedVinyls.Length)
            indexVinyl = persistentData.vehicles[indexC].customizations.ownedVinyls[persistentData.vehicles[indexC].customizations.selectedVinyl].indexVinyl;
        

        if (persistentData.vehicles[indexC].customizations.isLastSelectionBodyColor) {
            persistentData.ChangeBodyColor(currentVehicle, indexBodyColor, indexC);
            isBodyColorSelected = true;

        }
        else {
            persistentData.ChangeVinyl(currentVehicle, indexVinyl, indexC);
            isVilynSelected = true;
        }

        // Rims, rim colour and tires are read without bounds checks, so the car's owned rim and
        // tire lists need entries at the saved positions.
        indexRim = persistentData.vehicles[indexC].customizations.ownedRims[persistentData.vehicles[indexC].customizations.selectedRim].indexRim;
        persistentData.ChangeRims(currentVehicle, indexRim, indexC, false);

        string[] indexColors = persistentData.vehicles[indexC].customizations.ownedRims[persistentData.vehicles[indexC].customizations.selectedRim].indexColors.Split(',');
        indexRimColor = Int32.Parse(indexColors[persistentData.vehicles[indexC].customizations.ownedRims[persistentData.vehicles[indexC].customizations.selectedRim].selectedRimColor]);
        persistentData.ChangeRimsColor(indexRimColor);

        indexTire = persistentData.vehicles[indexC].customizations.ownedTires[persistentData.vehicles[indexC].customizations.selectedTire].indexTire;
        persistentData.ChangeTiresCustomization(indexTire, indexC);

        // Each performance part is applied only when at least one is owned, using the saved
        // position in its owned list.
        if (persistentData.vehicles[indexC].customizations.ownedEnginePerformances.Length != 0) {
            indexPerfEngine = persistentData.vehicles[indexC].customizations.ownedEnginePerformances[persistentData.vehicles[indexC].customizations.selectedEnginePerf].indexPerf;
            persistentData.ChangeEnginePerformance(currentVehicle, indexPerfEngine, indexC);
        }
        // A turbo already in the prefab is never removed; the aftermarket flag can only add one.
        // The flag is set before the turbo upgrade is applied.
        if (!drivetrain.turboCharged)
            drivetrain.turboCharged = persistentData.vehicles[indexC].customizations.isTurboAfterMarket;
        if (persistentData.vehicles[indexC].customizations.ownedTurboPerformances.Length != 0) {
            indexPerfTurbo = persistentData.vehicles[indexC].customizations.ownedTurboPerformances[persistentData.vehicles[indexC].customizations.selectedTurboPerf].indexPerf;
            persistentData.ChangeTurboPerformance(currentVehicle, indexPerfTurbo, indexC);
        }
        
        if (persistentData.vehicles[indexC].customizations.ownedFirmwarePerformances.Length != 0) {
            indexPerfFirmware = persistentData.vehicles[indexC].customizations.ownedFirmwarePerformances[persistentData.vehicles[indexC].customizations.selectedFirmwarePerf].indexPerf;
            persistentData.ChangeFirmwarePerformance(currentVehicle, indexPerfFirmware, indexC);
        }
        
        if (persistentData.vehicles[indexC].customizations.ownedAirIntakePerformances.Length != 0) {
            indexPerfAirIntake = persistentData.vehicles[indexC].customizations.ownedAirIntakePerformances[persistentData.vehicles[indexC].customizations.selectedAirIntakePerf].indexPerf;
            persistentData.ChangeAirIntakePerformance(currentVehicle, indexPerfAirIntake, indexC);
        }
       
        if (persistentData.vehicles[indexC].customizations.ownedExhaustPerformances.Length != 0) {
            indexPerfExhaust = persistentData.vehicles[indexC].customizations.ownedExhaustPerformances[persistentData.vehicles[indexC].customizations.selectedExhaustPerf].indexPerf;
            persistentData.ChangeExhaustPerformance(currentVehicle, indexPerfExhaust, indexC);
        }

        // Engine values are recomputed after the engine, turbo, firmware, air intake and exhaust
        // parts and before the weight, suspension and chassis tuning.
        UpdateEngineValues();

        if (persistentData.vehicles[indexC].customizations.ownedWeightRedPerformances.Length != 0) {
            indexPerfWeightRed = persistentData.vehicles[indexC].customizations.ownedWeightRedPerformances[persistentData.vehicles[indexC].customizations.selectedWeightRedPerf].indexPerf;
            persistentData.ChangeWeightRedPerformance(currentVehicle, indexPerfWeightRed, indexC);
        }
        
        if (persistentData.vehicles[indexC].customizations.ownedSuspHeightPerformances.Length != 0) {
            indexPerfSuspHeight = persistentData.vehicles[indexC].customizations.ownedSuspHeightPerformances[persistentData.vehicles[indexC].customizations.selectedSuspHeightPerf].indexPerf;
            persistentData.ChangeSuspHeightPerformance(currentVehicle, indexPerfSuspHeight, indexC);
        }
        
        persistentData.ApplyWheelTuning(carDynamics, indexC, persistentData.vehicles[indexC].customizations.selectedFrontCamberFactor, persistentData.vehicles[indexC].customizations.selectedRearCamberFactor, persistentData.vehicles[indexC].customizations.selectedSteeringAngleFactor);
        persistentData.ApplyTireTuning(carDynamics, indexC, false);
        persistentData.ApplyWeightDistrTuning(carDynamics, indexC, persistentData.vehicles[indexC].customizations.selectedWeightDistrFactor);

        // Saved gear i is applied as gear number i + 1 and the final ratio as 0, matching the
        // slider handlers. An empty saved array applies no gears, but the final ratio is still
        // applied.
        for (int i = 0; i < persistentData.vehicles[indexC].customizations.selectedGearRatios.Length; i++) {
            persistentData.ApplyGearRatiosTuning(drivetrain, indexC, i + 1, persistentData.vehicles[indexC].customizations.selectedGearRatios[i]);
        }
        persistentData.ApplyGearRatiosTuning(drivetrain, indexC, 0, persistentData.vehicles[indexC].customizations.selectedFinalRatio);

        if (persistentData.vehicles[indexC].customizations.ownedShiftTimePerformances.Length != 0) {
            indexPerfShiftTime = persistentData.vehicles[indexC].customizations.ownedShiftTimePerformances[persistentData.vehicles[indexC].customizations.selectedShiftTimePerf].indexPerf;
            persistentData.ChangeShiftTimePerformance(currentVehicle, indexPerfShiftTime, indexC);
        }
    }

    /// <summary>
    /// Captures the spawned car's stock mass, axle settings, gear ratios, final ratio and shift
    /// time into its vehicle entry. Without a CarDynamics, only the mass and drivetrain values are
    /// recorded.
    /// </summary>
    private void LoadOriginalValues() {
        persistentData.vehicles[indexC].originalWeight = currentVehicle.rigidbody.mass;
        if (carDynamics) {
            persistentData.vehicles[indexC].originalFrontCamber = carDynamics.axles.frontAxle.camber;
            persistentData.vehicles[indexC].originalRearCamber = carDynamics.axles.rearAxle.camber;
            persistentData.vehicles[indexC].originalSuspHeight = carDynamics.axles.frontAxle.suspensionTravel;
            persistentData.vehicles[indexC].originalSteeringAngle = carDynamics.axles.frontAxle.maxSteeringAngle;

            persistentData.vehicles[indexC].originalFrontForwardGrip = carDynamics.axles.frontAxle.forwardGripFactor;
            persistentData.vehicles[indexC].originalFrontSidewaysGrip = carDynamics.axles.frontAxle.sidewaysGripFactor;
            persistentData.vehicles[indexC].originalRearForwardGrip = carDynamics.axles.rearAxle.forwardGripFactor;
            persistentData.vehicles[indexC].originalRearSidewaysGrip = carDynamics.axles.rearAxle.sidewaysGripFactor;

            persistentData.vehicles[indexC].originalWeightDistr = carDynamics.zlocalPosition;      
            persistentData.vehicles[indexC].originalFrontForwardGrip = carDynamics.axles.frontAxle.forwardGripFactor;
            persistentData.vehicles[indexC].originalFrontSidewaysGrip = carDynamics.axles.frontAxle.sidewaysGripFactor;
            persistentData.vehicles[indexC].originalRearForwardGrip = carDynamics.axles.rearAxle.forwardGripFactor;
            persistentData.vehicles[indexC].originalRearSidewaysGrip = carDynamics.axles.rearAxle.sidewaysGripFactor;

        }
        // Gear entries from index 2 onward are copied, so a gearRatios array of six entries yields
        // four originals at positions 0 to 3.
        persistentData.vehicles[indexC].originalGearRatios = new float[drivetrain.gearRatios.Length-2];
        for (int i=2; i < drivetrain.gearRatios.Length; i++)
            persistentData.vehicles[indexC].originalGearRatios[i - 2] = drivetrain.gearRatios[i];
        persistentData.vehicles[indexC].originalFinalRatio = drivetrain.finalDriveRatio;
        // oldFinalDriveRatio is cleared each time stock values are read.
        oldFinalDriveRatio = 0;

        persistentData.vehicles[indexC].originalShiftTime = drivetrain.shiftTime;

    }
}
