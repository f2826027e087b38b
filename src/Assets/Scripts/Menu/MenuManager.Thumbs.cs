using UnityEngine;

/// <summary>
/// Manages the menu options and the vehicle showcase.
/// </summary>
public partial class MenuManager : MonoBehaviour
{
	/// <summary>
	/// Initialize the clone thumbs and load the thumbnails atlas. Called after activating a section menu.
	/// </summary>
	private void LoadThumbsClones()
	{
        // i is a class member, not a local. Both loops below and every handler that reads it share
        // the same variable.
        i = 0;
        // Set when any thumb matches the vehicle's equipped item. It decides below whether a stage
        // mode falls back to stage 0.
        bool isEquiped = false;
		// The reference thumb is activated before cloning so the clones come out active. It is
		// hidden again once all clones exist.
		referenceEntryThumb.SetActive(true);
        GameObject referenceAtlasGO = null;
        // If mode matches none of the branches below, this stays 0, the arrays are empty and no
        // thumbs are built.
        int itemsNo = 0;

		// Destroy all thumbnails, if any.
		if (thumbClones != null) {
			// Old clones must be destroyed before thumbClones is reallocated below, since after
			// that their references are lost.
			for (i = 0; i < thumbClones.Length; i++) {
				if (thumbClones[i] != null) {
				    Destroy(thumbClones[i]);
				}
			}
		}

		if (mode == MenuMode.bodyColorSelection)
        {
            // Body colours, vinyls and rim colours all load the vinyls atlas, which is where the
            // "ColorBand_0x" sprites set below are looked up.
            referenceAtlasGO = Resources.Load("Atlases/VinylsAtlasGO") as GameObject;
            // Setting replacement redirects every sprite that uses referenceAtlas to the loaded
            // atlas, so the sprite names set below must exist in it. If the resource path is
            // missing, Resources.Load returns null and GetComponent throws.
            referenceAtlas.replacement = referenceAtlasGO.GetComponent<UIAtlas>();
            itemsNo = persistentData.bodyColors.Length;
		}
        else if (mode == MenuMode.vinylSelection)
        {
            referenceAtlasGO = Resources.Load("Atlases/VinylsAtlasGO") as GameObject;
            referenceAtlas.replacement = referenceAtlasGO.GetComponent<UIAtlas>();
            // Vinyls are listed per vehicle (indexC), while body colours, rims, rim colours and
            // tires come from global lists.
            itemsNo = persistentData.vehicles[indexC].vinyls.Length;
        }
        else if (mode == MenuMode.rimSelection)
        {
            referenceAtlasGO = Resources.Load("Atlases/RimsAtlasGO") as GameObject;
            referenceAtlas.replacement = referenceAtlasGO.GetComponent<UIAtlas>();
            itemsNo = persistentData.rims.Length;
        }
        else if (mode == MenuMode.rimColorSelection)
        {
            referenceAtlasGO = Resources.Load("Atlases/VinylsAtlasGO") as GameObject;
            referenceAtlas.replacement = referenceAtlasGO.GetComponent<UIAtlas>();
            itemsNo = persistentData.rimColors.Length;
        }
        else if (mode == MenuMode.tireSelection)
        {
            referenceAtlasGO = Resources.Load("Atlases/TiresAtlasGO") as GameObject;
            referenceAtlas.replacement = referenceAtlasGO.GetComponent<UIAtlas>();
            itemsNo = persistentData.tires.Length;
        }
        else if (mode == MenuMode.engineSelection)
        {
            referenceAtlasGO = Resources.Load("Atlases/StagesAtlasGO") as GameObject;
            referenceAtlas.replacement = referenceAtlasGO.GetComponent<UIAtlas>();
			itemsNo = persistentData.enginePerformances.Length;
			// stages is allocated only in the stage modes. Other modes leave it as it was and
			// never index it.
			stages = new GameObject[itemsNo];
		}
        else if (mode == MenuMode.turboSelection)
        {
            referenceAtlasGO = Resources.Load("Atlases/StagesAtlasGO") as GameObject;
            referenceAtlas.replacement = referenceAtlasGO.GetComponent<UIAtlas>();
			itemsNo = persistentData.turboPerformances.Length;
			stages = new GameObject[itemsNo];
		}
        else if (mode == MenuMode.firmwareSelection)
        {
            referenceAtlasGO = Resources.Load("Atlases/StagesAtlasGO") as GameObject;
            referenceAtlas.replacement = referenceAtlasGO.GetComponent<UIAtlas>();
			itemsNo = persistentData.firmwarePerformances.Length;
			stages = new GameObject[itemsNo];
		}
        else if (mode == MenuMode.airIntakeSelection)
        {
            referenceAtlasGO = Resources.Load("Atlases/StagesAtlasGO") as GameObject;
            referenceAtlas.replacement = referenceAtlasGO.GetComponent<UIAtlas>();
			itemsNo = persistentData.airIntakePerformances.Length;
			stages = new GameObject[itemsNo];
		}
        else if (mode == MenuMode.exhaustSelection)
        {
            referenceAtlasGO = Resources.Load("Atlases/StagesAtlasGO") as GameObject;
            referenceAtlas.replacement = referenceAtlasGO.GetComponent<UIAtlas>();
			itemsNo = persistentData.exhaustPerformances.Length;
			stages = new GameObject[itemsNo];
		}
        else if (mode == MenuMode.weightRedSelection)
        {
            referenceAtlasGO = Resources.Load("Atlases/StagesAtlasGO") as GameObject;
            referenceAtlas.replacement = referenceAtlasGO.GetComponent<UIAtlas>();
			itemsNo = persistentData.weightRedPerformances.Length;
			stages = new GameObject[itemsNo];
		}
        else if (mode == MenuMode.suspHeightSelection)
        {
            referenceAtlasGO = Resources.Load("Atlases/StagesAtlasGO") as GameObject;
            referenceAtlas.replacement = referenceAtlasGO.GetComponent<UIAtlas>();
			itemsNo = persistentData.suspHeightPerformances.Length;
			stages = new GameObject[itemsNo];
		}
        else if (mode == MenuMode.shiftTimeSelection)
        {
            referenceAtlasGO = Resources.Load("Atlases/StagesAtlasGO") as GameObject;
            referenceAtlas.replacement = referenceAtlasGO.GetComponent<UIAtlas>();
			itemsNo = persistentData.shiftTimePerformances.Length;
			stages = new GameObject[itemsNo];
		}
        // These arrays are all indexed by the thumb index i, which is also stored in each clone's
        // ThumbIndex.
        thumbClones = new GameObject[itemsNo];
        thumbsGOs = new GameObject[itemsNo];
        ownedGOs = new GameObject[itemsNo];
		backgrounds = new UISprite[itemsNo];

		for (i = 0; i < thumbClones.Length; i++)
        {
			if (thumbClones[i] != null) {
				Destroy(thumbClones[i]);
			}

			// Clone the thumbnail prefab. Name it referenceEntryX, where X is a correlative number. Parent it to the thumbnail grid.
			// Initialize its scale.
			thumbClones[i] = Instantiate(referenceEntryThumb, Vector3.zero, Quaternion.identity) as GameObject;
           	thumbClones[i].transform.name = "referenceEntry" + (i+1);
			// The clone shares the reference thumb's parent, so the grid repositioned at the end
			// lays it out.
			thumbClones[i].transform.parent = referenceEntryThumb.transform.parent;
            // Assigning transform.parent keeps the world transform and so changes the local scale.
            // The local scale is reset afterwards so clones match the layout.
            thumbClones[i].transform.localScale = Vector3.one;	

			// Initialize the thumbnail images game object, and the thumbnail owned recepient game objects
            thumbsGOs[i] = FindChildGOByName(thumbClones[i], "thumbs");
			// thumbSprites is overwritten on every pass. At least four UISprites are expected
			// under "thumbs", used by index 0 to 3 in hierarchy order.
			thumbSprites = thumbsGOs[i].GetComponentsInChildren<UISprite>();
            ownedGOs[i] = FindChildGOByName(thumbClones[i], "owned");

			// Initialize the thumbnail backgrounds
            backgrounds[i] = FindChildGOByName(thumbClones[i], "background").GetComponent<UISprite>();

			// Let the reference thumb know about its' index.
			ThumbIndex thumbIndex = thumbClones[i].GetComponent<ThumbIndex>();
			// Click handlers read this to know which list entry a clicked thumb stands for.
			thumbIndex.index = i;
			
			// Initialize all the sprites as inactive. Afterwards, activate whatever sprites you need
			thumbSprites[3].gameObject.SetActive(false);
			
			// Initialize the thumbnail and its' owned status depending on what mode we are in
			if (mode == MenuMode.bodyColorSelection)
            {
                // We are changing the body color of the current vehicle.
                // All the index tuning on the vehicle already equipped custom colors only.
                originalIndex = indexBodyColor;

                // Colour thumbs are 100×100, rims and tires 140×140, and stage buttons 120×120.
                thumbSprites[0].width = 100;
                thumbSprites[0].height = 100;
				thumbSprites[0].spriteName = "ColorBand_01";
                // The tint is the stored colour times its multiplier. Multiplying a Color by a
                // float scales alpha too: (0.4, 0.2, 0.6, 1) × 1.5 gives (0.6, 0.3, 0.9, 1.5). All
                // three bands share one tint.
                thumbSprites[0].color = persistentData.bodyColors[i].sbodyColor.GetColor() * persistentData.bodyColors[i].bodyColorMutliplier;
                thumbSprites[1].spriteName = "ColorBand_02";
                thumbSprites[1].color = persistentData.bodyColors[i].sbodyColor.GetColor() * persistentData.bodyColors[i].bodyColorMutliplier;
                thumbSprites[2].spriteName = "ColorBand_03";
                thumbSprites[2].color = persistentData.bodyColors[i].sbodyColor.GetColor() * persistentData.bodyColors[i].bodyColorMutliplier;
				thumbSprites[3].gameObject.SetActive(true);

				// This sets isItemOwned, which the next line reads, so the two lines must stay in
				// this order. Passing false leaves the stored selection untouched.
				UpdateBodyColorStatus(i, false);
                ownedGOs[i].SetActive(isItemOwned);

				// The bounds check stops indexing past ownedBodyColors when the stored selection
				// is out of range, for example when the list is empty.
				if (persistentData.vehicles[indexC].customizations.selectedBodyColor < persistentData.vehicles[indexC].customizations.ownedBodyColors.Length &&
                    persistentData.vehicles[indexC].customizations.ownedBodyColors[persistentData.vehicles[indexC].customizations.selectedBodyColor].indexBodyColor == i)
                {
                    // This vehicle already has this body color equipped.
                    isEquiped = true;
					// Body colour and vinyl share one flag, and only whichever of the two was
					// selected last triggers its handler. The vinyl branch tests the opposite
					// value.
					if (persistentData.vehicles[indexC].customizations.isLastSelectionBodyColor)
					{
						// Update the menu by triggering the item select handler
						OnChangeBodyColorClick(false);
					}
                }
			}
            else if (mode == MenuMode.vinylSelection)
            {
                // We are changing the body vinyl of the current vehicle.
                // All the index tuning on the vehicle already equipped custom vinyl only.
                originalIndex = indexVinyl;

                thumbSprites[0].width = 100;
                thumbSprites[0].height = 100;
                thumbSprites[0].spriteName = "ColorBand_01";
                thumbSprites[0].color = persistentData.vehicles[indexC].vinyls[i].sbodyColor1.GetColor();
                thumbSprites[1].spriteName = "ColorBand_02";
                thumbSprites[1].color = persistentData.vehicles[indexC].vinyls[i].sbodyColor2.GetColor();
                thumbSprites[2].spriteName = "ColorBand_03";
                thumbSprites[2].color = persistentData.vehicles[indexC].vinyls[i].sbodyColor3.GetColor();
                thumbSprites[3].gameObject.SetActive(true);

                UpdateVinylStatus(i, false);
                ownedGOs[i].SetActive(isItemOwned);

                if (persistentData.vehicles[indexC].customizations.selectedVinyl < persistentData.vehicles[indexC].customizations.ownedVinyls.Length &&
                    persistentData.vehicles[indexC].customizations.ownedVinyls[persistentData.vehicles[indexC].customizations.selectedVinyl].indexVinyl == i)
                {
                    // This vehicle already has this vinyl equipped.
                    isEquiped = true;
                    // Complement of the body colour branch: the vinyl handler runs only when vinyl
                    // was the last selection.
                    if (!persistentData.vehicles[indexC].customizations.isLastSelectionBodyColor)
                    {
                        // Update the menu by triggering the item select handler
                        OnChangeVinylClick(false);
                    }
                }
            }
			else if (mode == MenuMode.rimSelection)
            {
                // We are changing the rims of the current vehicle.
                // All the index tuning belongs to the rims belonging to the current vehicle.
                originalIndex = indexRim;
                
				thumbSprites[0].width = 140;
				thumbSprites[0].height = 140;
				// The sprite number is 1-based and padded to two digits: i = 0 gives
				// "Rims_Thumb_01", i = 8 gives "_09" and i = 9 gives "_10".
				thumbSprites[0].spriteName = "Rims_Thumb_" + ((i + 1) < 10 ? "0" : string.Empty) + (i + 1);
                // Rim, tire and stage thumbs use only sprite 0. Bands 1 and 2 are cleared so they
                // do not show sprites from the clone template.
                thumbSprites[1].spriteName = string.Empty;
                thumbSprites[2].spriteName = string.Empty;

               	UpdateRimStatus(i, false);
                ownedGOs[i].SetActive(isItemOwned);

                if (persistentData.vehicles[indexC].customizations.ownedRims[persistentData.vehicles[indexC].customizations.selectedRim].indexRim == i)
                {
                    // This vehicle already has this rim equipped.
                    isEquiped = true;

                    // Update the menu by triggering the item select handler
                    OnChangeRimsClick(false);
                }
			}
			else if (mode == MenuMode.rimColorSelection)
            {
                // We are changing the rims color of the equipped vehicle rims.
                // All the index tuning belongs to the rim colors.
                originalIndex = indexRimColor;

				thumbSprites[0].width = 100;
				thumbSprites[0].height = 100;
				thumbSprites[0].spriteName = "ColorBand_01";
                thumbSprites[0].color = persistentData.rimColors[i].sdiffuseColor.GetColor() * persistentData.rimColors[i].diffuseColorMutliplier;
                thumbSprites[1].spriteName = "ColorBand_02";
                thumbSprites[1].color = persistentData.rimColors[i].sdiffuseColor.GetColor() * persistentData.rimColors[i].diffuseColorMutliplier;
                thumbSprites[2].spriteName = "ColorBand_03";
                thumbSprites[2].color = persistentData.rimColors[i].sdiffuseColor.GetColor() * persistentData.rimColors[i].diffuseColorMutliplier;
				thumbSprites[3].gameObject.SetActive(true);
                
				UpdateRimColorStatus(i, false);
                ownedGOs[i].SetActive(isItemOwned);

				if (persistentData.vehicles[indexC].customizations.ownedRims[persistentData.vehicles[indexC].customizations.selectedRim].selectedRimColor == i)
				{
                    // This vehicle already has these rims with this color equipped.
					isEquiped = true;
					
					// Update the menu by triggering the item select handler
					OnChangeRimsColorClick(false);
				}
			}
			else if (mode == MenuMode.tireSelection)
            {
                // We are changing the tires of the equipped vehicle rims.
                // All the index tuning belongs to the tires list.
                originalIndex = indexTire;
                
				thumbSprites[0].width = 140;
				thumbSprites[0].height = 140;
				// Same 1-based, two-digit naming as the rims: i = 0 gives "TireIcon_01".
				thumbSprites[0].spriteName = "TireIcon_" + ((i + 1) < 10 ? "0" : string.Empty) + (i + 1);
                thumbSprites[1].spriteName = string.Empty;
                thumbSprites[2].spriteName = string.Empty;

                UpdateTiresStatus(i, false);
                ownedGOs[i].SetActive(isItemOwned);

                if (persistentData.vehicles[indexC].customizations.ownedTires[persistentData.vehicles[indexC].customizations.selectedTire].indexTire == i)
                {
                    // This vehicle already has these tires equipped.
                    isEquiped = true;

                    // Update the menu by triggering the item select handler
                    OnChangeTiresClick(false);
                }
			}
			else if (mode == MenuMode.engineSelection)
            {
                // We are changing the engine performance of the current vehicle.
                // All the index tuning belongs to engine performances.
                originalIndex = indexPerfEngine;

				thumbSprites[0].width = 120;
				thumbSprites[0].height = 120;
				thumbSprites[0].spriteName = "Button_Stage_Black";
                thumbSprites[1].spriteName = string.Empty;
                thumbSprites[2].spriteName = string.Empty;

				// Show the appropriate stage tag on this thumb and init the stage sprite
				stages[i] = FindChildGOByName(thumbClones[i], "stage");
				// The stage tag is switched on only in the stage modes. Colour, rim and tire
				// thumbs leave it as cloned.
				stages[i].SetActive(true);

				// Stage tiers per thumb: i below the owned count shows a gold button, i equal to
				// the count is the next purchasable stage, and anything higher gets the
				// "Stages_B_" tag. With 2 owned, stages 0 and 1 are gold, 2 is black, and 3
				// onwards use "Stages_B_". With none owned, Length - 1 is -1, so no thumb is gold.
				if (i <= persistentData.vehicles[indexC].customizations.ownedEnginePerformances.Length - 1)
				{
					// The tag number is the 0-based index padded to two digits: i = 0 gives
					// "Stages_00" and i = 12 gives "Stages_12".
					stages[i].GetComponent<UISprite>().spriteName = "Stages_" + (i < 10 ? "0" : string.Empty) + i;
					thumbSprites[0].spriteName = "Button_Stage_Gold";
                }
                else if (i == persistentData.vehicles[indexC].customizations.ownedEnginePerformances.Length)
                {
					stages[i].GetComponent<UISprite>().spriteName = "Stages_" + (i < 10 ? "0" : string.Empty) + i;
					thumbSprites[0].spriteName = "Button_Stage_Black";
                }
				else
				{
					stages[i].GetComponent<UISprite>().spriteName = "Stages_B_" + (i < 10 ? "0" : string.Empty) + i;
                }
				
				UpdateEnginePerfStatus(i, false);
				// In stage modes ownership is shown by the gold button, so the owned badge is
				// always hidden.
				ownedGOs[i].SetActive(false);

				// The Length check keeps an empty owned list from being indexed through
				// selectedEnginePerf.
				if (persistentData.vehicles[indexC].customizations.ownedEnginePerformances.Length != 0 && persistentData.vehicles[indexC].customizations.ownedEnginePerformances[persistentData.vehicles[indexC].customizations.selectedEnginePerf].indexPerf == i)
				{
                    // This vehicle already has this engine performance equipped.
					isEquiped = true;

                    // Update the menu by triggering the item select handler
					OnChangeEnginePerformanceClick(false);
				}
			}
			else if (mode == MenuMode.turboSelection)
            {
                // We are changing the turbo performance of the current vehicle.
                // All the index tuning belongs to turbo performances.
                originalIndex = indexPerfTurbo;
                
				thumbSprites[0].width = 120;
				thumbSprites[0].height = 120;
				thumbSprites[0].spriteName = "Button_Stage_Black";
                thumbSprites[1].spriteName = string.Empty;
                thumbSprites[2].spriteName = string.Empty;

				// Show the appropriate stage tag on this thumb and init the stage sprite
				stages[i] = FindChildGOByName(thumbClones[i], "stage");
                stages[i].SetActive(true);

				if (i <= persistentData.vehicles[indexC].customizations.ownedTurboPerformances.Length - 1)
				{
					stages[i].GetComponent<UISprite>().spriteName = "Stages_" + (i < 10 ? "0" : string.Empty) + i;
					thumbSprites[0].spriteName = "Button_Stage_Gold";
				}
				else if (i == persistentData.vehicles[indexC].customizations.ownedTurboPerformances.Length)
				{
					stages[i].GetComponent<UISprite>().spriteName = "Stages_" + (i < 10 ? "0" : string.Empty) + i;
					thumbSprites[0].spriteName = "Button_Stage_Black";
				}
				else
				{
					stages[i].GetComponent<UISprite>().spriteName = "Stages_B_" + (i < 10 ? "0" : string.Empty) + i;
				}

				UpdateTurboPerfStatus(i, false);
				ownedGOs[i].SetActive(false);
				
				if (persistentData.vehicles[indexC].customizations.ownedTurboPerformances.Length != 0 && persistentData.vehicles[indexC].customizations.ownedTurboPerformances[persistentData.vehicles[indexC].customizations.selectedTurboPerf].indexPerf == i)
				{
                    // This vehicle already has this turbo performance equipped.
					isEquiped = true;

                    // Update the menu by triggering the item select handler
					OnChangeTurboPerformanceClick(false);
				}
			}
			else if (mode == MenuMode.firmwareSelection)
            {
                // We are changing the firmware performance of the current vehicle.
                // All the index tuning belongs to firmware performances.
                originalIndex = indexPerfFirmware;
                
				thumbSprites[0].width = 120;
				thumbSprites[0].height = 120;
				thumbSprites[0].spriteName = "Button_Stage_Black";
                thumbSprites[1].spriteName = string.Empty;
                thumbSprites[2].spriteName = string.Empty;

				// Show the appropriate stage tag on this thumb and init the stage sprite
				stages[i] = FindChildGOByName(thumbClones[i], "stage");
                stages[i].SetActive(true);

				if (i <= persistentData.vehicles[indexC].customizations.ownedFirmwarePerformances.Length - 1)
				{
					stages[i].GetComponent<UISprite>().spriteName = "Stages_" + (i < 10 ? "0" : string.Empty) + i;
					thumbSprites[0].spriteName = "Button_Stage_Gold";
				}
				else if (i == persistentData.vehicles[indexC].customizations.ownedFirmwarePerformances.Length)
				{
					stages[i].GetComponent<UISprite>().spriteName = "Stages_" + (i < 10 ? "0" : string.Empty) + i;
					thumbSprites[0].spriteName = "Button_Stage_Black";
				}
				else
				{
					stages[i].GetComponent<UISprite>().spriteName = "Stages_B_" + (i < 10 ? "0" : string.Empty) + i;
				}

				UpdateFirmwarePerfStatus(i, false);
				ownedGOs[i].SetActive(false);
				
				if (persistentData.vehicles[indexC].customizations.ownedFirmwarePerformances.Length != 0 && persistentData.vehicles[indexC].customizations.ownedFirmwarePerformances[persistentData.vehicles[indexC].customizations.selectedFirmwarePerf].indexPerf == i)
				{
                    // This vehicle already has this firmware performance equipped.
					isEquiped = true;

                    // Update the menu by triggering the item select handler
					OnChangeFirmwarePerformanceClick(false);
				}
			}
			else if (mode == MenuMode.airIntakeSelection)
            {
                // We are changing the air intake performance of the current vehicle.
                // All the index tuning belongs to air intake performances.
                originalIndex = indexPerfAirIntake;
                
				thumbSprites[0].width = 120;
				thumbSprites[0].height = 120;
				thumbSprites[0].spriteName = "Button_Stage_Black";
                thumbSprites[1].spriteName = string.Empty;
                thumbSprites[2].spriteName = string.Empty;

				// Show the appropriate stage tag on this thumb and init the stage sprite
				stages[i] = FindChildGOByName(thumbClones[i], "stage");
                stages[i].SetActive(true);

				if (i <= persistentData.vehicles[indexC].customizations.ownedAirIntakePerformances.Length - 1)
				{
					stages[i].GetComponent<UISprite>().spriteName = "Stages_" + (i < 10 ? "0" : string.Empty) + i;
					thumbSprites[0].spriteName = "Button_Stage_Gold";
				}
				else if (i == persistentData.vehicles[indexC].customizations.ownedAirIntakePerformances.Length)
				{
					stages[i].GetComponent<UISprite>().spriteName = "Stages_" + (i < 10 ? "0" : string.Empty) + i;
					thumbSprites[0].spriteName = "Button_Stage_Black";
				}
				else
				{
					stages[i].GetComponent<UISprite>().spriteName = "Stages_B_" + (i < 10 ? "0" : string.Empty) + i;
				}

				UpdateAirIntakePerfStatus(i, false);
				ownedGOs[i].SetActive(false);
				
				if (persistentData.vehicles[indexC].customizations.ownedAirIntakePerformances.Length != 0 && persistentData.vehicles[indexC].customizations.ownedAirIntakePerformances[persistentData.vehicles[indexC].customizations.selectedAirIntakePerf].indexPerf == i)
				{
                    // This vehicle already has this air intake performance equipped.
					isEquiped = true;

                    // Update the menu by triggering the item select handler
					OnChangeAirIntakePerformanceClick(false);
				}
			}
			else if (mode == MenuMode.exhaustSelection)
            {
                // We are changing the exhaust performance of the current vehicle.
                // All the index tuning belongs to exhaust performances.
                originalIndex = indexPerfExhaust;
                
				thumbSprites[0].width = 120;
				thumbSprites[0].height = 120;
				thumbSprites[0].spriteName = "Button_Stage_Black";
                thumbSprites[1].spriteName = string.Empty;
                thumbSprites[2].spriteName = string.Empty;

				// Show the appropriate stage tag on this thumb and init the stage sprite
				stages[i] = FindChildGOByName(thumbClones[i], "stage");
                stages[i].SetActive(true);

				if (i <= persistentData.vehicles[indexC].customizations.ownedExhaustPerformances.Length - 1)
				{
					stages[i].GetComponent<UISprite>().spriteName = "Stages_" + (i < 10 ? "0" : string.Empty) + i;
					thumbSprites[0].spriteName = "Button_Stage_Gold";
				}
				else if (i == persistentData.vehicles[indexC].customizations.ownedExhaustPerformances.Length)
				{
					stages[i].GetComponent<UISprite>().spriteName = "Stages_" + (i < 10 ? "0" : string.Empty) + i;
					thumbSprites[0].spriteName = "Button_Stage_Black";
				}
				else
				{
					stages[i].GetComponent<UISprite>().spriteName = "Stages_B_" + (i < 10 ? "0" : string.Empty) + i;
				}

				UpdateExhaustPerfStatus(i, false);
				ownedGOs[i].SetActive(false);
				
				if (persistentData.vehicles[indexC].customizations.ownedExhaustPerformances.Length != 0 && persistentData.vehicles[indexC].customizations.ownedExhaustPerformances[persistentData.vehicles[indexC].customizations.selectedExhaustPerf].indexPerf == i)
				{
                    // This vehicle already has this exhaust performance equipped.
					isEquiped = true;

                    // Update the menu by triggering the item select handler
					OnChangeExhaustPerformanceClick(false);
				}
			}
			else if (mode == MenuMode.weightRedSelection)
            {
                // We are changing the weight reduction of the current vehicle.
                // All the index tuning belongs to weight reductions.
                originalIndex = indexPerfWeightRed;
                
				thumbSprites[0].width = 120;
				thumbSprites[0].height = 120;
				thumbSprites[0].spriteName = "Button_Stage_Black";
                thumbSprites[1].spriteName = string.Empty;
                thumbSprites[2].spriteName = string.Empty;

				// Show the appropriate stage tag on this thumb and init the stage sprite
				stages[i] = FindChildGOByName(thumbClones[i], "stage");
                stages[i].SetActive(true);

				if (i <= persistentData.vehicles[indexC].customizations.ownedWeightRedPerformances.Length - 1)
				{
					stages[i].GetComponent<UISprite>().spriteName = "Stages_" + (i < 10 ? "0" : string.Empty) + i;
					thumbSprites[0].spriteName = "Button_Stage_Gold";
				}
				else if (i == persistentData.vehicles[indexC].customizations.ownedWeightRedPerformances.Length)
				{
					stages[i].GetComponent<UISprite>().spriteName = "Stages_" + (i < 10 ? "0" : string.Empty) + i;
					thumbSprites[0].spriteName = "Button_Stage_Black";
				}
				else
				{
					stages[i].GetComponent<UISprite>().spriteName = "Stages_B_" + (i < 10 ? "0" : string.Empty) + i;
				}

				UpdateWeightRedPerfStatus(i, false);
				ownedGOs[i].SetActive(false);
				
				if (persistentData.vehicles[indexC].customizations.ownedWeightRedPerformances.Length != 0 && persistentData.vehicles[indexC].customizations.ownedWeightRedPerformances[persistentData.vehicles[indexC].customizations.selectedWeightRedPerf].indexPerf == i)
				{
                    // This vehicle already has this weight reduction equipped.
					isEquiped = true;

                    // Update the menu by triggering the item select handler
					OnChangeWeightRedClick(false);
				}
			}
			else if (mode == MenuMode.suspHeightSelection)
            {
                // We are changing the suspension height of the current vehicle.
                // All the index tuning belongs to suspension heights.
                originalIndex = indexPerfSuspHeight;
                
				thumbSprites[0].width = 120;
				thumbSprites[0].height = 120;
				thumbSprites[0].spriteName = "Button_Stage_Black";
                thumbSprites[1].spriteName = string.Empty;
                thumbSprites[2].spriteName = string.Empty;

				// Show the appropriate stage tag on this thumb and init the stage sprite
				stages[i] = FindChildGOByName(thumbClones[i], "stage");
                stages[i].SetActive(true);

				if (i <= persistentData.vehicles[indexC].customizations.ownedSuspHeightPerformances.Length - 1)
				{
					stages[i].GetComponent<UISprite>().spriteName = "Stages_" + (i < 10 ? "0" : string.Empty) + i;
					thumbSprites[0].spriteName = "Button_Stage_Gold";
				}
				else if (i == persistentData.vehicles[indexC].customizations.ownedSuspHeightPerformances.Length)
				{
					stages[i].GetComponent<UISprite>().spriteName = "Stages_" + (i < 10 ? "0" : string.Empty) + i;
					thumbSprites[0].spriteName = "Button_Stage_Black";
				}
				else
				{
					stages[i].GetComponent<UISprite>().spriteName = "Stages_B_" + (i < 10 ? "0" : string.Empty) + i;
				}

				UpdateSuspHeightPerfStatus(i, false);
				ownedGOs[i].SetActive(false);
				
				if (persistentData.vehicles[indexC].customizations.ownedSuspHeightPerformances.Length != 0 && persistentData.vehicles[indexC].customizations.ownedSuspHeightPerformances[persistentData.vehicles[indexC].customizations.selectedSuspHeightPerf].indexPerf == i)
				{
                    // This vehicle already has this suspension height equipped.
					isEquiped = true;

                    // Update the menu by triggering the item select handler
					OnChangeSuspHeightClick(false);
				}
			}
			else if (mode == MenuMode.shiftTimeSelection)
            {
                // We are changing the shift time of the current vehicle.
                // All the index tuning belongs to shift times.
                originalIndex = indexPerfShiftTime;
                
				thumbSprites[0].width = 120;
				thumbSprites[0].height = 120;
				thumbSprites[0].spriteName = "Button_Stage_Black";
                thumbSprites[1].spriteName = string.Empty;
                thumbSprites[2].spriteName = string.Empty;

				// Show the appropriate stage tag on this thumb and init the stage sprite
				stages[i] = FindChildGOByName(thumbClones[i], "stage");
                stages[i].SetActive(true);

				if (i <= persistentData.vehicles[indexC].customizations.ownedShiftTimePerformances.Length - 1)
				{
					stages[i].GetComponent<UISprite>().spriteName = "Stages_" + (i < 10 ? "0" : string.Empty) + i;
					thumbSprites[0].spriteName = "Button_Stage_Gold";
				}
				else if (i == persistentData.vehicles[indexC].customizations.ownedShiftTimePerformances.Length)
				{
					stages[i].GetComponent<UISprite>().spriteName = "Stages_" + (i < 10 ? "0" : string.Empty) + i;
					thumbSprites[0].spriteName = "Button_Stage_Black";
				}
				else
				{
					stages[i].GetComponent<UISprite>().spriteName = "Stages_B_" + (i < 10 ? "0" : string.Empty) + i;
				}

				UpdateShiftTimePerfStatus(i, false);
				ownedGOs[i].SetActive(false);
				
				if (persistentData.vehicles[indexC].customizations.ownedShiftTimePerformances.Length != 0 && persistentData.vehicles[indexC].customizations.ownedShiftTimePerformances[persistentData.vehicles[indexC].customizations.selectedShiftTimePerf].indexPerf == i)
				{
                    // This vehicle already has this shift time equipped.
					isEquiped = true;

                    // Update the menu by triggering the item select handler
					OnChangeShiftTimeClick(false);
				}
			}
        }
        
		// If we found any item equipped on this vehicle, then we do not have to go down to the standard performance.
		// If we did not, then get a standard performance into the vehicle.
		if (isEquiped)
		{
			isItemOwned = true;
		}
		else if (mode == MenuMode.engineSelection)
		{
			// With no equipped stage, the index is reset to stage 0 and applied through the
			// handler so the vehicle always has one. Non-stage modes have no fallback.
			indexPerfEngine = 0;
			OnChangeEnginePerformanceClick(false);
		}
		else if (mode == MenuMode.turboSelection)
		{
			indexPerfTurbo = 0;
			OnChangeTurboPerformanceClick(false);
		}
		else if (mode == MenuMode.firmwareSelection)
		{
			indexPerfFirmware = 0;
			OnChangeFirmwarePerformanceClick(false);
		}
		else if (mode == MenuMode.airIntakeSelection)
		{
			indexPerfAirIntake = 0;
			OnChangeAirIntakePerformanceClick(false);
		}
		else if (mode == MenuMode.exhaustSelection)
		{
			indexPerfExhaust = 0;
			OnChangeExhaustPerformanceClick(false);
		}
		else if (mode == MenuMode.weightRedSelection)
		{
			indexPerfWeightRed = 0;
			OnChangeWeightRedClick(false);
		}
		else if (mode == MenuMode.suspHeightSelection)
		{
			indexPerfSuspHeight = 0;
			OnChangeSuspHeightClick(false);
		}
		else if (mode == MenuMode.shiftTimeSelection)
		{
			indexPerfShiftTime = 0;
			OnChangeShiftTimeClick(false);
		}
    	
		// Rim color thumb does not have green / black tinting. Initialize it after the loop.
		if (mode == MenuMode.rimColorSelection)
        {
            // In these menus "backgroundUnselected" is the sprite for the highlighted thumb and
            // "backgroundSelected" the normal one (see the change handlers). indexRimColor must be
            // a valid index into rimColors here.
            backgrounds[indexRimColor].spriteName = "backgroundUnselected";
        }

		// Hide the reference thumb
		referenceEntryThumb.SetActive(false);

        // Repositioning the thumbnails does not happen automatically. Use repositionNow.
        if (thumbsGrid != null)
		{
			thumbsGrid.repositionNow = true;
		}

		// Free disused assets.
        Resources.UnloadUnusedAssets();
	}

	#region Engine Performance
	/// <summary>
    /// Handler for clicking on Option.
    /// Invoked by: OnClickEvent event on each performance button man buttons script.
    /// </summary>
	private void OnSelectEnginePerformanceClick()
    {
        // In car selection isItemOwned refers to the car itself, so an unbought car blocks
        // customisation.
        if (mode == MenuMode.carSelection && !isItemOwned)
        {
            // Locked, must buy the car with cash to get this available.
			if (onlyInPaidVersion && !persistentData.paidVersion)
			{
				ShowBuyPanelFreeVersion();
			}
            else
            {
				string alertMessage = "Locked\n\n";
				alertMessage += "Buy this car before applying any customization\n";
				
				ShowDialogPanel(alertMessage, true);
            }
        }
		else if (mode != MenuMode.engineSelection)
		{
			// mode must be set before LoadThumbsClones, which picks its list and atlas from it.
			mode = MenuMode.engineSelection;
			
			// Zoom out and target the tires
            pitchCamera.SetTarget((int)SectionType.tireTuningSection, true, null, persistentData.vehicles[indexC].positionShiftZ);

			// Save a little bit of processing. Do not change colors ever.
			tuningMenu.SetActive(false);
			
			// Turn off the performance panel and activate the selection list
			performanceMenu.SetActive(false);
			draggablePanel.SetActive(true);

            LoadThumbsClones();
        }
    }

    /// <summary>
	/// Handler for clicking on an engine performance button.
	/// Invoked by: OnClickEvent event on each performance button man buttons script.
	/// OnClickEvent is on thumbnails for engine performances.
	/// </summary>
	private void OnChangeEnginePerformanceClick(bool setOldIndex = true)
    {
		// The default true also updates selectedEnginePerf when the stage is owned, and sets the
		// isItemOwned value read below.
		UpdateEnginePerfStatus(indexPerfEngine);
		
		// Select the appropriate thumb name label. If it is purchased, activate the "selectionName" label, else "selectionNameCost".
		selectionName.SetActive(true);
		// indexPerfEngine must be a valid index into enginePerformances.
		selectionNameLabel.text = persistentData.enginePerformances[indexPerfEngine].name;
		
		// If we don't own the purchased item, give the values to the cost label.
		if (!isItemOwned)
		{
            cost = persistentData.enginePerformances[indexPerfEngine].cost;
			selectionNameCost.SetActive(true);
			// Appending an empty string turns the numeric cost into label text.
			selectionNameCostLabel.text = cost + "";
		}
		else
		{
			// We own this item. Propagate the last selection reference if necessary.
			if (originalIndex != indexPerfEngine)
			{
				// Set only for an owned stage that differs from the one found when the list was
				// loaded. It is not cleared here.
				isSelectionChanged = true;
            }

			// If this item is already owned then we override the next button
			// sprite to be the "GO" button. Else we show the shoppingcart icon and avoid to drive to the next step.
			nextButton.spriteName = "GO_button";
			selectionNameCost.SetActive(false);
		    // Owned stages cost nothing, so the purchase flow sees 0.
		    cost = 0;
		}

        // Disable current background and highlight the new one
		if (setOldIndex)
		{
        	backgrounds[previousIndex].spriteName = "backgroundSelected";
		}
        // Thumbs are created one by one in LoadThumbsClones, and this handler can run from inside
        // that loop. The background for the current index may then not exist yet, so it is
        // null-checked before use.
        if (backgrounds[indexPerfEngine] != null)
		{
        	backgrounds[indexPerfEngine].spriteName = "backgroundUnselected";
		}

		// Enable the ability to buy the option only when we own the previous one
		if (indexPerfEngine <= persistentData.vehicles[indexC].customizations.ownedEnginePerformances.Length)
		{
			canBuy = true;
		}
		else
		{
			canBuy = false;
		}
		
		// If we can't buy this option, explain why.
		if (!canBuy)
		{
			reasonText = "Locked\n\n";
			reasonText += "Buy all the previous upgrades to unlock this one\n";
		}
		else
		{
			reasonText = string.Empty;
        }

		// Apply the engine performance to the current vehicle
        persistentData.ChangeEnginePerformance(currentVehicle, indexPerfEngine, indexC);
		
		// Load the local vehicle profile. This will update the shop vehicle
		LoadLocalVehicleProfile(false);
		
		UpdateCarSpecsUI();
	}

	/// <summary>
	/// Updates whether the current vehicle owns the specified engine performance.
	/// </summary>
	/// <param name="indexPerfEngine">Index engine performance.</param>
	/// <param name="updateSelectedPerf">If set to <c>true</c> update selected engine performance.</param>
	private void UpdateEnginePerfStatus(int indexPerfEngine, bool updateSelectedPerf = true)
    {
		// Reset first so an empty owned list reads as not owned. If an index appears twice, the
		// last match sets the selection.
		isItemOwned = false;
		for (int i = 0; i < persistentData.vehicles[indexC].customizations.ownedEnginePerformances.Length; i++) {
			if (persistentData.vehicles[indexC].customizations.ownedEnginePerformances[i].indexPerf == indexPerfEngine) {
				isItemOwned = true;
				if (updateSelectedPerf)
					persistentData.vehicles[indexC].customizations.selectedEnginePerf = i;
			}
		}
	}
	#endregion

	#region Turbo Performance
	/// <summary>
	/// Handler for clicking on Option.
	/// Invoked by: OnClickEvent event on each performance button man buttons script.
	/// </summary>
	private void OnSelectTurboPerformanceClick()
	{
		if (mode == MenuMode.carSelection && !isItemOwned)
        {
            // Locked, must buy the car with cash to get this available.
			if (onlyInPaidVersion && !persistentData.paidVersion)
			{
				ShowBuyPanelFreeVersion();
			}
            else
            {
				string alertMessage = "Locked\n\n";
				alertMessage += "Buy this car before applying any customization\n";
				
				ShowDialogPanel(alertMessage, true);
            }
        }
		else if (mode != MenuMode.turboSelection)
		{
			// Check whether this vehicle is turbocharged in the first place
			if (drivetrain.turboCharged)
			{
				// Turn on the tinting for this menu
				mode = MenuMode.turboSelection;
				
                // No changes, zoom out and target the tires
                pitchCamera.SetTarget((int)SectionType.tireTuningSection, true, null, persistentData.vehicles[indexC].positionShiftZ);
				
				// Save a little bit of processing. Do not change colors ever.
				tuningMenu.SetActive(false);
				
				// Turn off the performance panel and activate the selection list
				performanceMenu.SetActive(false);
				draggablePanel.SetActive(true);

				// mode is set before this call for the same reason as in the engine handler.
				LoadThumbsClones();
			}
			else
			{
				// The turbocharger itself is offered as a buyable, unowned item at the vehicle's
				// own price.
				isItemOwned = false;
				canBuy = true;
				mode = MenuMode.turboPurchase;
				
				cost = persistentData.vehicles[indexC].turboChargerCost;
				
				string alertMessage = "This car is not equipped with a turbocharger\n\n";
				alertMessage += "Would you like to buy a turbocharger for this car?\n";
				
				ShowDialogPanel(alertMessage, true);
			}
		}
	}
	
	/// <summary>
	/// Handler for clicking on a turbo performance button.
	/// Invoked by: OnClickEvent event on each performance button man buttons script.
	/// OnClickEvent is on thumbnails for turbo performances.
	/// </summary>
	private void OnChangeTurboPerformanceClick(bool setOldIndex = true)
	{
		// This mirrors the engine handler. The default true updates selectedTurboPerf when owned
		// and sets isItemOwned.
		UpdateTurboPerfStatus(indexPerfTurbo);
		
		// Select the appropriate thumb name label. If it is purchased, activate the "selectionName" label, else "selectionNameCost".
		selectionName.SetActive(true);
		selectionNameLabel.text = persistentData.turboPerformances[indexPerfTurbo].name;
		
		// If we don't own the purchased item, give the values to the cost label.
		if (!isItemOwned)
		{
            cost = persistentData.turboPerformances[indexPerfTurbo].cost;
			selectionNameCost.SetActive(true);
			selectionNameCostLabel.text = cost + "";
        }
        else
        {
			// We own this item. Propagate the last selection reference if necessary.
			if (originalIndex != indexPerfTurbo)
			{
				isSelectionChanged = true;
            }

			// If this item is already owned then we override the next button
			// sprite to be the "GO" button. Else we show the shoppingcart icon and avoid to drive to the next step.
			nextButton.spriteName = "GO_button";
			selectionNameCost.SetActive(false);
		    cost = 0;
		}

        // Disable current background and highlight the new one
        if (setOldIndex)
		{
        	backgrounds[previousIndex].spriteName = "backgroundSelected";
		}
        // May be null while LoadThumbsClones is still creating thumbs, as in the engine handler.
        if (backgrounds[indexPerfTurbo] != null)
		{
        	backgrounds[indexPerfTurbo].spriteName = "backgroundUnselected";
		}

		// Enable the ability to buy the option only when we own the previous one
		if (indexPerfTurbo <= persistentData.vehicles[indexC].customizations.ownedTurboPerformances.Length)
		{
			canBuy = true;
		}
		else
		{
			canBuy = false;
		}
		
		// If we can't buy this option, explain why.
		if (!canBuy)
		{
			reasonText = "Locked\n\n";
			reasonText += "Buy all the previous upgrades to unlock this one\n";
		}
		else
		{
			reasonText = string.Empty;
        }

		// Apply the turbo charger upgrade to the current vehicle
        persistentData.ChangeTurboPerformance(currentVehicle, indexPerfTurbo, indexC);
		
		// Load the local vehicle profile. This will update the shop vehicle
		LoadLocalVehicleProfile(false);
		
		UpdateCarSpecsUI();
	}
	#endregion
}
