/*
 * Menu-side logic for the leaderboard panel, the rotating car showcase, the Next/Buy flow and
 * per-frame UI state. Leaderboard rows are pooled clones of one template entry. Each request sets
 * a sort field and order, picks world, country or local scope, and fills those clones either from
 * PlayerPrefs or from an App42 storage query that pages by startingPoint. The loading and saving
 * flags link the async calls to UpdateUI, which locks the leaderboard toggles and shows a loading
 * or saving indicator while either flag is set. LateUpdate turns the displayed car from drag input
 * or from the active camera location's settings, and StartRace tears the menu down before loading
 * the chosen track's level.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using com.shephertz.app42.paas.sdk.csharp;
using com.shephertz.app42.paas.sdk.csharp.storage;
using WellFired;
using Trollpants.CloudOnce;

public partial class MenuManager : MonoBehaviour
{
  /// <summary>
  /// Builds the pool of row clones on first use and hides every row on each call. Clones copy the
  /// "referenceEntry" template under the same parent, named referenceEntry1..N. The template is
  /// then destroyed, so on later calls it is not found and only existing clones are reused.
  /// leaderboardGrid must already be set.
  /// </summary>
  private void LoadLeaderboardClones()
  {
    if (leaderboardClones == null)
    {
      leaderboardClones = new GameObject[leaderboardClonesNumber];
    }
    GameObject referenceEntry = FindChildGOByName(leaderboardGrid.gameObject, "referenceEntry");
    for (i = 0; i < leaderboardClones.Length; i++)
    {
      if (leaderboardClones[i] == null)
      {
        leaderboardClones[i] = Instantiate(referenceEntry, Vector3.zero, Quaternion.identity) as GameObject;
        leaderboardClones[i].transform.name = "referenceEntry" + (i + 1);
        // Reparenting to the template's parent keeps clones inside the grid, and resetting the
        // scale undoes any scale change from the reparent.
        leaderboardClones[i].transform.parent = referenceEntry.transform.parent;
        leaderboardClones[i].transform.localScale = Vector3.one;
      }
      leaderboardClones[i].SetActive(false);
    }
    if (referenceEntry != null)
    {
      Destroy(referenceEntry);
    }
    if (leaderboardGrid != null)
    {
      leaderboardGrid.repositionNow = true;
    }
  }

  /// <summary>
  /// Every slot must already hold an entry, or SetActive fails, so LoadChampionshipClones is
  /// expected to run first.
  /// </summary>
  private void HideChampionshipClones()
  {
    for (i = 0; i < championshipClones.Length; i++)
    {
      championshipClones[i].SetActive(false);
    }
  }

  /// <summary>
  /// Unlike the leaderboard, championship rows are not instantiated; they are looked up as existing
  /// children named referenceEntry1, referenceEntry2 and so on, and slots already filled are kept.
  /// </summary>
  private void LoadChampionshipClones()
  {
    for (i = 0; i < championshipClones.Length; i++)
    {
      if (championshipClones[i] == null)
      {
        championshipClones[i] = FindChildGOByName(championshipGrid.gameObject, "referenceEntry" + (i + 1));
      }
    }
  }

  /// <summary>
  /// The intro sequence is stopped and audio paused before quitting, so no further sound plays
  /// while the application shuts down.
  /// </summary>
  private void ExitApplication()
  {
    if (introSequence != null)
    {
      if (introSequence.IsPlaying)
      {
        introSequence.Stop();
      }
    }
    AudioListener.pause = true;
    Application.Quit();
  }

  /// <summary>
  /// Toggle callbacks fire on both check and uncheck, so each race mode handler acts only when its
  /// toggle becomes checked. The mode is saved under "raceMode" as its enum name.
  /// </summary>
  public void OnActivateFreeride()
  {
    if (UIToggle.current.value)
    {
      persistentData.raceMode = RaceMode.freeRide;
      PlayerPrefs.SetString("raceMode", persistentData.raceMode + "");
    }
  }

  public void OnActivateDriftRace()
  {
    if (UIToggle.current.value)
    {
      persistentData.raceMode = RaceMode.driftRace;
      PlayerPrefs.SetString("raceMode", persistentData.raceMode + "");
    }
  }

  public void OnActivateTimeAttackRace()
  {
    if (UIToggle.current.value)
    {
      persistentData.raceMode = RaceMode.timeAttackRace;
      PlayerPrefs.SetString("raceMode", persistentData.raceMode + "");
    }
  }

  /// <summary>
  /// Any change to the world toggle resets paging to the first page. Checking it selects world
  /// scope and queries with no country filter. Unchecking only dims its flag to half brightness.
  /// </summary>
  public void OnActivateOnlineWorld()
  {
    Debug.Log("OnActivateOnlineWorld");
    startingPoint = 0;
    Debug.Log(UIToggle.current.value);
    if (UIToggle.current.value)
    {
      flagWorld.color = Color.white;
      leaderboardType = LeaderboardType.onlineWorld;
      HideLeaderboardClones();
      LoadOnlineLeaderboard();
    }
    else
    {
      flagWorld.color = Color.white * .5f;
    }
  }

  /// <summary>
  /// Same as the world handler, but the query is filtered by the detected country code.
  /// </summary>
  public void OnActivateOnlineCountry()
  {
    Debug.Log("OnActivateOnlineCountry");
    startingPoint = 0;
    Debug.Log(UIToggle.current.value);
    if (UIToggle.current.value)
    {
      flagCountry.color = Color.white;
      leaderboardType = LeaderboardType.onlineCountry;
      HideLeaderboardClones();
      LoadOnlineLeaderboard(persistentData.countryDetection.countryCode);
    }
    else
    {
      flagCountry.color = Color.white * .5f;
    }
  }

  public void OnActivateLocal()
  {
    startingPoint = 0;
    if (UIToggle.current.value)
    {
      HideLeaderboardClones();
      leaderboardType = LeaderboardType.local;
      LoadLocalLeaderboard();
    }
  }

  /// <summary>
  /// Drift results rank by points, highest first. The reload goes through SetLeaderboardRaceType so
  /// the current scope is kept.
  /// </summary>
  public void OnActivateLeadDriftRace()
  {
    Debug.Log("OnActivateLeadDriftRace");
    if (UIToggle.current.value)
    {
      Debug.Log(UIToggle.current.value);
      sortField = "score";
      sortOrder = OrderByType.DESCENDING;
      SetLeaderboardRaceType();
    }
  }

  /// <summary>
  /// Time attack results rank by track time, lowest first.
  /// </summary>
  public void OnActivateLeadTimeAttackRace()
  {
    Debug.Log("OnActivateLeadTimeAttackRace");
    if (UIToggle.current.value)
    {
      Debug.Log(UIToggle.current.value);
      sortField = "trackTime";
      sortOrder = OrderByType.ASCENDING;
      SetLeaderboardRaceType();
    }
  }

  /// <summary>
  /// Reloads the current scope with the sort set by the caller. If that scope's toggle is
  /// unchecked, checking it fires its change handler, which does the loading. If it is already
  /// checked, no change event would fire, so the load is called directly. Either way the list loads
  /// once.
  /// </summary>
  private void SetLeaderboardRaceType()
  {
    if (leaderboardType == LeaderboardType.onlineWorld)
    {
      if (!leaderboardOnlineWorldChk.value)
      {
        leaderboardOnlineWorldChk.value = true;
      }
      else
      {
        Debug.Log("leaderboardOnlineWorldChk.value=true");
        LoadOnlineLeaderboard("");
      }
    }
    else if (leaderboardType == LeaderboardType.onlineCountry)
    {
      if (!leaderboardOnlineCountryChk.value)
      {
        leaderboardOnlineCountryChk.value = true;
      }
      else
      {
        Debug.Log("leaderboardOnlineCountryChk.value=true");
        LoadOnlineLeaderboard(persistentData.countryDetection.countryCode);
      }
    }
    else if (leaderboardType == LeaderboardType.local)
    {
      if (!leaderboardLocalChk.value)
      {
        leaderboardLocalChk.value = true;
      }
      else
      {
        Debug.Log("leaderboardLocalChk.value=true");
        LoadLocalLeaderboard();
      }
    }
  }

  /// <summary>
  /// Unchecking every toggle here means that the next time the panel opens, checking a toggle is a
  /// real change, so its handler fires and loads again.
  /// </summary>
  private void CloseLeaderboardPanel()
  {
    HideLeaderboardClones();
    renderScores = false;
    loading = false;
    leaderboardOnlineWorldChk.value = false;
    leaderboardOnlineCountryChk.value = false;
    leaderboardLocalChk.value = false;
    leaderboardTimeAttackRaceChk.value = false;
    leaderboardDriftRaceChk.value = false;
    LeaderboardPanel.SetActive(false);
    startingPoint = 0;
  }

  /// <summary>
  /// The country flag is set only once detection has finished with a code. The grid and scroll view
  /// are looked up on first open and kept, because LoadLeaderboardClones needs the grid.
  /// </summary>
  private void ShowLeaderboardPanel()
  {
    HideBanner();
    if (flagCountry != null)
    {
      if (persistentData.countryDetection.done && persistentData.countryDetection.countryCode != string.Empty)
      {
        flagCountry.spriteName = persistentData.countryDetection.countryCode;
      }
    }
    TrackNameLeaderboardLabel.text = persistentData.tracks[indexLead].name;
    LeaderboardPanel.SetActive(true);

    if (leaderboardGrid == null)
    {
      leaderboardGrid = LeaderboardPanel.GetComponentInChildren<UIGrid>();
      leaderboardScrollView = LeaderboardPanel.GetComponentInChildren<UIScrollView>();
    }
    LoadLeaderboardClones();
  }

  /// <summary>
  /// The timer counts up once. On the step where it first passes one second, the menu loop restarts
  /// from its first sample and is unmuted. After that the outer check stays false.
  /// </summary>
  private void FixedUpdate()
  {
    if (timer < 1f)
    {
      timer += Time.deltaTime;
      if (timer > 1f)
      {
        menuMusicLoop.timeSamples = 0;
        menuMusicLoop.mute = false;
      }
    }

    // The label shows the front share and rear share as percentages. For example, a repartition of
    // 0.55 reads "55:45".
    if (mode == MenuMode.weightDistrSelection)
    {
      // update label
      WeightDistrValue.text = (carDynamics.frontRearWeightRepartition * 100.0f) + ":" + (100.0f - carDynamics.frontRearWeightRepartition * 100.0f);
    }
  }

  /// <summary>
  /// Polled every frame from Update, so flags set elsewhere, such as purchase results, take effect
  /// on the next frame.
  /// </summary>
  private void UpdateUI()
  {
    // Scope and race type toggles are disabled during a request, so a second load or save cannot
    // start until the flag clears.
    if (loading || saving)
    {
      leaderboardOnlineWorldChk.enabled = false;
      leaderboardOnlineCountryChk.enabled = false;
      leaderboardLocalChk.enabled = false;
      leaderboardTimeAttackRaceChk.enabled = false;
      leaderboardDriftRaceChk.enabled = false;
    }
    else
    {
      leaderboardOnlineWorldChk.enabled = true;
      leaderboardOnlineCountryChk.enabled = true;
      leaderboardLocalChk.enabled = true;
      leaderboardTimeAttackRaceChk.enabled = true;
      leaderboardDriftRaceChk.enabled = true;
    }

    if (Input.GetKeyDown(KeyCode.Escape))
    {
      OnGoBack();
    }

    if (persistentData.countryDetection.countryCode == "IL")
    {
      persistentData.countryDetection.countryCode = string.Empty;
    }
    if (persistentData.countryDetection.done && persistentData.countryDetection.countryCode != string.Empty)
    {
      if (flagWelcome != null)
      {
        flagWelcome.spriteName = persistentData.countryDetection.countryCode;
      }
      if (flagProfile != null)
      {
        flagProfile.spriteName = persistentData.countryDetection.countryCode;
      }
      if (flagCountry != null)
      {
        flagCountry.spriteName = persistentData.countryDetection.countryCode;
      }
    }

    // Loading takes priority over saving when both are set, so only one indicator is visible at a
    // time.
    if (loading || nextLevelLoading)
    {
      persistentData.guiLoadingTexture.gameObject.SetActive(true);
      persistentData.guiSavingTexture.gameObject.SetActive(false);
    }
    else if (saving)
    {
      persistentData.guiLoadingTexture.gameObject.SetActive(false);
      persistentData.guiSavingTexture.gameObject.SetActive(true);
    }
    else
    {
      persistentData.guiSavingTexture.gameObject.SetActive(false);
      persistentData.guiLoadingTexture.gameObject.SetActive(false);
    }

    // Purchase and restore flags are consumed: each is cleared after handling, so its dialog or
    // sound appears once per event.
    if (persistentData.isPurchaseCompleted)
    {
      cashLabel.text = persistentData.cash + "";
      if (cashSound != null)
      {
        cashSound.Play();
      }

      if (InAppPurchasePanel)
      {
        InAppPurchasePanel.SetActive(false);
      }
      HideDialogPanel();
      persistentData.isPurchaseCompleted = false;
    }
    else if (persistentData.isPurchaseEnded)
    {
      HideDialogPanel();
      persistentData.isPurchaseEnded = false;
    }

    if (persistentData.isTransactionsRestored)
    {
      if (persistentData.isRestoreSuccess)
      {
        ShowDialogPanel("\n\nPurchases Restored.", true);
      }
      else
      {
        ShowDialogPanel("\n\nRestoring purchases Failed. Please Try Again Later.", true);
      }
      persistentData.isTransactionsRestored = false;
    }
    // The cash display is hidden whenever either indicator is showing.
    cashRoot.SetActive(persistentData.guiSavingTexture.gameObject.activeSelf == true || persistentData.guiLoadingTexture.gameObject.activeSelf == true ? false : true);
  }

  // Update is called once per frame
  private void Update()
  {
    UpdateUI();
  }

  /// <summary>
  /// Rotates the showcased car. While the rotate button is held, drag input changes the target yaw.
  /// Otherwise the car is eased toward the active camera location's angle. Once that angle is
  /// reached, the smoothed yaw and an idle spin drive the car, and the platform follows it.
  /// </summary>
  private void LateUpdate()
  {
    if (pitchCamera == null || currentVehicle == null)
    {
      return;
    }

    if (rotateButtonPressed)
    {
      // Mouse input counts only when there are no touches, so a touch that also emulates the mouse
      // is not read twice.
      if (Input.GetMouseButton(0) && Input.touchCount == 0)
      {
        // Multiplying the axis by its own magnitude keeps its sign but squares its size. An axis
        // of 0.5 gives 0.25 × yawSpeed, and 2 gives 4 × yawSpeed, so small drags turn finely and
        // fast ones turn quickly.
        deltaYaw = Input.GetAxis("Mouse X") * Mathf.Abs(Input.GetAxis("Mouse X")) * yawSpeed;
      }
      else if (Input.touchCount == 1)
      {
        deltaYaw = Input.GetTouch(0).deltaPosition.x * yawSpeed;
      }
      else
      {
        deltaYaw = 0f;
      }
      // Limits the turn to 25 degrees per frame, whatever the input speed.
      deltaYaw = Mathf.Clamp(deltaYaw, -25.0f, 25.0f);
      yaw -= deltaYaw;
    }
    else
    {

      // Until the car faces the location's angle, user yaw is reset and the car slerps toward that
      // angle at a rate of deltaTime × 10. Within 0.5 degrees it counts as reached, and its
      // current yaw becomes the base for later rotation.
      if ((pitchCamera.cameraLocations[pitchCamera.activeLocation].attractorAroundY || !pitchCamera.cameraLocations[pitchCamera.activeLocation].carHasReachedPosition))
      {
        yawSmoothed = yaw = 0.0f;

        currentVehicle.transform.rotation = Quaternion.Slerp(currentVehicle.transform.rotation, Quaternion.Euler(0, pitchCamera.cameraLocations[pitchCamera.activeLocation].carEulerAngleY, 0), Time.deltaTime * 10f);
        float angle = Quaternion.Angle(currentVehicle.transform.rotation, Quaternion.Euler(0, pitchCamera.cameraLocations[pitchCamera.activeLocation].carEulerAngleY, 0));
        if (angle < 0.5f)
        {
          pitchCamera.cameraLocations[pitchCamera.activeLocation].carHasReachedPosition = true;
          originalEulerAngleY = currentVehicle.transform.eulerAngles.y;
        }
      }

      // In these modes, once the camera arrives the camera move is switched off and the intro
      // sequence starts if it is not already playing.
      if (mode == MenuMode.trackSelection || mode == MenuMode.careerSelection || mode == MenuMode.mainMenu)
      {
        if (pitchCamera.active == true && pitchCamera.cameraOnPosition == true)
        {
          pitchCamera.active = false;
          if (introSequence != null)
          {
            if (!introSequence.IsPlaying)
            {
              introSequence.Play();
            }
          }
        }
      }
    }

    if (pitchCamera.cameraLocations[pitchCamera.activeLocation].carHasReachedPosition == true)
    {
      // The final yaw is base + smoothed user yaw + rotateSpeed. rotateSpeed falls by rotateFactor
      // per second, giving a steady spin, unless the location stops rotation, which zeroes it.
      yawSmoothed = Mathf.SmoothDamp(yawSmoothed, yaw, ref pitchCamera.yawVelocity, pitchCamera.smoothTime);
      if (pitchCamera.cameraLocations[pitchCamera.activeLocation].stopCarRotation)
      {
        rotateSpeed = 0f;
      }
      else
      {
        rotateSpeed -= Time.deltaTime * rotateFactor;
      }
      currentVehicle.transform.rotation = Quaternion.Euler(currentVehicle.transform.eulerAngles.x,
                                                             originalEulerAngleY + yawSmoothed + rotateSpeed, currentVehicle.transform.eulerAngles.z);
      // The platform and spawn point copy only the car's yaw, so any pitch or roll on the car is
      // not passed to them.
      rotatingPlatform.rotation = spawnPosition.transform.rotation = Quaternion.Euler(0.0f, currentVehicle.transform.rotation.eulerAngles.y, 0.0f + 0f);
    }
  }

  /// <summary>
  /// Dragging only begins where the active camera location allows it.
  /// </summary>
  private void OnRotatePress()
  {
    if (pitchCamera.cameraLocations[pitchCamera.activeLocation].isDraggingEnabled)
    {
      rotateButtonPressed = true;
    }
  }

  private void OnRotateRelease()
  {
    rotateButtonPressed = false;
  }

  /// <summary>
  /// isBuying makes OnNextClick open the buy flow instead of treating the click as a race start.
  /// OnNextClick clears it when it finishes.
  /// </summary>
  private void OnBuyClick()
  {
    isBuying = true;
    OnNextClick();
  }

  /// <summary>
  /// Track and career selection move on to car selection, or show a lock or buy panel. The later
  /// selection modes start the race, ask for confirmation, or offer a purchase. The main menu does
  /// nothing here.
  /// </summary>
  private void OnNextClick()
  {
    // A click counts as a race start only outside the three selection modes and when it did not
    // come from the buy button.
    if (mode != MenuMode.trackSelection && mode != MenuMode.careerSelection && mode != MenuMode.carSelection && isBuying == false)
    {
      isStartRace = true;
    }

    if (mode == MenuMode.trackSelection || mode == MenuMode.careerSelection)
    {
      if (onlyInPaidVersion && persistentData.paidVersion == false)
      {
        ShowBuyPanelFreeVersion();
      }
      else if (isItemOwned == false && persistentData.testing == false)
      {
        if (persistentData.careerMode)
        {
          string message = "Locked\n\n";
          // Reads the championship before the selected one, so a locked championship is expected
          // to have index 1 or higher.
          message += "You need the " + persistentData.championships[persistentData.selectedChampionship].minCupForPrevChampToUnlock + " Cup in " + persistentData.championships[persistentData.selectedChampionship - 1].name + " Championship\n";
          message += "to unlock " + persistentData.championships[persistentData.selectedChampionship].name + " Championship";
          ShowDialogPanel(message, true);
        }
        else
        {
          ShowBuyPanel();
        }
      }
      else
      {
        // If the camera sits at its default spot, that pose is stored in the last camera location
        // so the camera can later return to it.
        if (pitchCamera.cameraOnPosition == true)
        {
          // the camera was in the default position
          targetPosition = Camera.main.transform.position;
          targetRotation = Camera.main.transform.rotation;
          pitchCamera.cameraLocations[pitchCamera.cameraLocations.Length - 1].position = targetPosition;
          pitchCamera.cameraLocations[pitchCamera.cameraLocations.Length - 1].rotation = targetRotation;
        }
        pitchCamera.active = true;
        if (introSequence != null)
        {
          if (introSequence.IsPlaying)
          {
            introSequence.Pause();
          }
        }
        nextButton.spriteName = "GO_button";

        if (mode == MenuMode.trackSelection)
        {
          // A cloud save is made only when the chosen track or championship differs from the value
          // already stored in the cloud.
          if (CloudVariables.selectedTrack != indexT)
          {
            persistentData.SaveLocalDataToCloud(-1, -1, -1, false);
          }
        }
        else if (mode == MenuMode.careerSelection)
        {
          if (CloudVariables.selectedChampionship != indexCR)
          {
            persistentData.SaveLocalDataToCloud(-1, -1, -1, false);
          }
        }

        EnableCarSelection();
      }
    }
    else if (mode != MenuMode.mainMenu)
    {
      if (onlyInPaidVersion && persistentData.paidVersion == false)
      {
        ShowBuyPanelFreeVersion();
      }
      else if (isItemOwned == false)
      {
        if (isStartRace)
        {
          ShowDialogAreYouSure();
        }
        else
        {
          ShowBuyPanel();
        }
      }
      else
      {
        // A changed selection saves with the vehicle index. Otherwise a save happens only when the
        // cloud's stored vehicle differs from the current one.
        if (isSelectionChanged)
        {
          persistentData.SaveLocalDataToCloud(indexC, -1, -1, false);
        }
        else if (CloudVariables.selectedVehicle != indexC)
        {
          persistentData.SaveLocalDataToCloud(-1, -1, -1, false);
        }
        StartRace();
      }
    }
    isBuying = false;
  }

  /// <summary>
  /// Records whether the last owned customization was a body colour or a vinyl. It then saves the
  /// profile, destroys the menu car, music and UI, unloads assets no longer referenced, and loads
  /// the level of the selected track.
  /// </summary>
  private void StartRace()
  {
    if (mode == MenuMode.bodyColorSelection && isBodyColorSelected && isItemOwned)
    {
      // body color
      persistentData.vehicles[indexC].customizations.isLastSelectionBodyColor = true;
    }
    else if (mode == MenuMode.vinylSelection && isVilynSelected && isItemOwned)
    {
      // vinyl design
      persistentData.vehicles[indexC].customizations.isLastSelectionBodyColor = false;
    }
    SaveLocalVehicleProfile();
    persistentData.inGame = true;
    nextLevelLoading = true;
    persistentData.ShowLoadingImage();

    Destroy(currentVehicle);
    currentVehicle = null;

    Destroy(menuMusicIntro);
    Destroy(menuMusicLoop);
    uiRoot.gameObject.SetActive(false);
    Destroy(uiRoot);
    uiRoot = null;

    // Runs after the Destroy calls, so the menu's assets can be counted as unused.
    Resources.UnloadUnusedAssets();

    Restore();
    Application.LoadLevel(persistentData.tracks[indexT].levelIndex);
  }

  /// <summary>
  /// Picks the sort from the current race mode and checks the matching race type toggle. Its
  /// handler then calls SetLeaderboardRaceType. When the toggle is already checked, that call is
  /// made directly instead. Other race modes load nothing.
  /// </summary>
  private void LoadLeaderboard()
  {
    if (persistentData.raceMode == RaceMode.driftRace)
    {
      Debug.Log("RaceMode.driftRace");
      sortField = "score";
      sortOrder = OrderByType.DESCENDING;
      if (!leaderboardDriftRaceChk.value)
      {
        leaderboardDriftRaceChk.value = true;
      }
      else
      {
        SetLeaderboardRaceType();
      }
    }
    else if (persistentData.raceMode == RaceMode.timeAttackRace)
    {
      Debug.Log("RaceMode.timeAttackRace");
      sortField = "trackTime";
      sortOrder = OrderByType.ASCENDING;
      if (!leaderboardTimeAttackRaceChk.value)
      {
        leaderboardTimeAttackRaceChk.value = true;
      }
      else
      {
        SetLeaderboardRaceType();
      }
    }
  }

  /// <summary>
  /// When the list is empty it is read from PlayerPrefs. Otherwise each existing entry is refreshed
  /// from the keys for its index. The list is then sorted and rendered synchronously, so loading is
  /// set and cleared within this one call.
  /// </summary>
  public void LoadLocalLeaderboard()
  {
    loading = true;
    if (playerLocalScores.Count == 0)
    {
      ReadLocalLeaderboard();
    }
    else
    {
      Debug.Log("playerLocalScores.Count=" + playerLocalScores.Count);
      for (i = 0; i < playerLocalScores.Count; i++)
      {
        PlayerLocalScore playerLocalScore = playerLocalScores[i];
        playerLocalScore.playerName = PlayerPrefs.GetString("playerName" + i);
        playerLocalScore.trackName = PlayerPrefs.GetString("trackName" + i);
        playerLocalScore.trackTime = PlayerPrefs.GetString("trackTime" + i);
        playerLocalScore.trackPoints = PlayerPrefs.GetInt("trackPoints" + i);
        playerLocalScore.selectedVehicle = PlayerPrefs.GetInt("selectedVehicle" + i);
        playerLocalScore.countryCode = PlayerPrefs.GetString("countryCode" + i);
        playerLocalScore.createTime = PlayerPrefs.GetString("createTime" + i);

        playerLocalScores[i] = playerLocalScore;
      }
    }

    // Points are sorted highest first. Times are compared as text, ascending, so their order
    // follows the stored time strings.
    if (sortField == "score")
    {
      playerLocalScores.Sort((MenuManager.PlayerLocalScore x, MenuManager.PlayerLocalScore y) =>
      {
        return y.trackPoints.CompareTo(x.trackPoints);
      });
    }
    else if (sortField == "trackTime")
    {
      playerLocalScores.Sort((MenuManager.PlayerLocalScore x, MenuManager.PlayerLocalScore y) =>
      {
        return x.trackTime.CompareTo(y.trackTime);
      });
    }
    RenderListLeaderboard(playerLocalScores);
    loading = false;
  }

  /// <summary>
  /// Reads entries at consecutive indexes starting from 0 and stops at the first missing or empty
  /// playerName. If playerName0 and playerName1 exist but playerName2 does not, two entries are
  /// added. Entries are appended, not replaced.
  /// </summary>
  private void ReadLocalLeaderboard()
  {
    Debug.Log("playerLocalScores.Count=0");
    for (i = 0; ; i++)
    {
      string playerName = PlayerPrefs.GetString("playerName" + i, string.Empty);
      if (playerName == string.Empty)
      {
        break;
      }
      PlayerLocalScore playerLocalScore = new PlayerLocalScore();
      playerLocalScore.playerName = PlayerPrefs.GetString("playerName" + i);
      playerLocalScore.trackName = PlayerPrefs.GetString("trackName" + i);
      playerLocalScore.trackTime = PlayerPrefs.GetString("trackTime" + i);
      playerLocalScore.trackPoints = PlayerPrefs.GetInt("trackPoints" + i);
      playerLocalScore.selectedVehicle = PlayerPrefs.GetInt("selectedVehicle" + i);
      playerLocalScore.countryCode = PlayerPrefs.GetString("countryCode" + i);
      playerLocalScore.createTime = PlayerPrefs.GetString("createTime" + i);

      playerLocalScores.Add(playerLocalScore);
    }
  }

  /// <summary>
  /// Appends the current track's result to the list, then rewrites every entry to PlayerPrefs at
  /// indexes 0 to Count-1, in the list's current order. The panel is re-rendered only when
  /// renderScores is set.
  /// </summary>
  public void SaveLocalLeaderboard()
  {
    if (playerLocalScores.Count == 0) ReadLocalLeaderboard();
    saving = true;
    PlayerLocalScore playerLocalScore = new PlayerLocalScore();
    playerLocalScore.playerName = persistentData.playerName;
    playerLocalScore.trackName = persistentData.tracks[indexLead].id;
    playerLocalScore.trackTime = persistentData.tracks[indexLead].time;
    playerLocalScore.trackPoints = (int)persistentData.tracks[indexLead].points;
    playerLocalScore.selectedVehicle = persistentData.selectedVehicle;
    playerLocalScore.countryCode = persistentData.countryDetection.countryCode;
    // The date is stored as month-day-year text and shown as-is in the date column.
    playerLocalScore.createTime = DateTime.Now.ToString("MM-dd-yyyy");

    playerLocalScores.Add(playerLocalScore);

    for (i = 0; i < playerLocalScores.Count; i++)
    {
      PlayerPrefs.SetString("playerName" + i, playerLocalScores[i].playerName);
      PlayerPrefs.SetString("trackName" + i, playerLocalScores[i].trackName);
      PlayerPrefs.SetString("trackTime" + i, playerLocalScores[i].trackTime);
      PlayerPrefs.SetInt("trackPoints" + i, playerLocalScores[i].trackPoints);
      PlayerPrefs.SetInt("selectedVehicle" + i, playerLocalScores[i].selectedVehicle);
      PlayerPrefs.SetString("countryCode" + i, playerLocalScores[i].countryCode);
      PlayerPrefs.SetString("createTime" + i, playerLocalScores[i].createTime);
    }
    PlayerPrefs.Save();
    Debug.Log("SaveLocalLeaderboard");
    saving = false;

    if (renderScores)
    {
      ShowAndRenderLeaderboard();
    }
  }

  /// <summary>
  /// Returns at once if a load is already running. The query matches the current track's id and,
  /// when a country code is given, also that country. Results come in pages of
  /// leaderboardClonesNumber starting at startingPoint and go to UnityLoadingCallBack.
  /// </summary>
  public void LoadOnlineLeaderboard(string countryCode = "")
  {
    Debug.Log("loading=" + loading);
    if (loading)
    {
      return;
    }
    loading = true;
    Query q1 = QueryBuilder.Build(@"trackId", persistentData.tracks[indexLead].id, Operator.EQUALS);
    if (countryCode != string.Empty)
    {
      Query q2 = QueryBuilder.Build(@"countryCode", countryCode, Operator.EQUALS);
      query = QueryBuilder.CompoundOperator(q1, Operator.AND, q2);
    }
    else
    {
      query = q1;
    }

    if (Application.isEditor)
    {
      App42Log.SetDebug(true);

      Debug.Log(sortField);
      Debug.Log(sortOrder);
    }
    storageService.FindDocsWithQueryPagingOrderBy(dbName, collectionName, query, leaderboardClonesNumber, startingPoint, sortField, sortOrder, new UnityLoadingCallBack(this));
  }

  /// <summary>
  /// Returns at once if a save is already running. Sends one document holding the player's result
  /// for the current track to the storage collection. Here, saving is cleared only when the insert
  /// call throws an App42Exception.
  /// </summary>
  public void SaveOnlineLeaderboard()
  {
    Debug.Log("saving=" + saving);
    if (saving)
    {
      return;
    }
    saving = true;
    try
    {
      if (Application.isEditor)
      {
        App42Log.SetDebug(true);

        Debug.Log(indexLead);
        Debug.Log(persistentData.playerName);
        Debug.Log(persistentData.tracks[indexLead].id);
        Debug.Log(persistentData.tracks[indexLead].time);
        Debug.Log(persistentData.tracks[indexLead].points);
        Debug.Log(persistentData.selectedVehicle);
        Debug.Log(persistentData.countryDetection.countryCode);
        Debug.Log(persistentData.appId);
      }
      Dictionary<string, object> jsonDoc = new Dictionary<string, object>();
      // Points are truncated to an int, the same value the local save stores.
      int score = (int)persistentData.tracks[indexLead].points;

      jsonDoc.Add("playerName", persistentData.playerName);
      jsonDoc.Add("trackId", persistentData.tracks[indexLead].id);
      jsonDoc.Add("trackTime", persistentData.tracks[indexLead].time);
      jsonDoc.Add("score", score);
      jsonDoc.Add("vehicle", persistentData.selectedVehicle);
      jsonDoc.Add("countryCode", persistentData.countryDetection.countryCode);
      jsonDoc.Add("appId", persistentData.appId);
      storageService.InsertJSONDocument(dbName, collectionName, jsonDoc, new UnitySavingCallBack(this));
    }
    catch (App42Exception ex)
    {
      Debug.LogError("SaveOnlineLeaderboard exception: " + ex.Message);
      saving = false;
    }
  }
  /// <summary>
  /// Keeps only the rows for the current track and shows one page of them, starting at
  /// startingPoint. Ranks are numbered from startingPoint + 1.
  /// </summary>
  private void RenderListLeaderboard(List<PlayerLocalScore> localScores)
  {
    HideLeaderboardClones();

    var playerFilteredScores = localScores.FindAll(x => x.trackName == persistentData.tracks[indexLead].id);
    // A start past the end steps back one page and is then floored at 0. With 25 rows and pages of
    // 10, a start of 30 becomes 20 and shows ranks 21 to 25. With no rows, the start becomes 0 and
    // an empty range is taken.
    if (startingPoint >= playerFilteredScores.Count)
    {
      startingPoint -= leaderboardClonesNumber;
    }
    if (startingPoint < 0)
    {
      startingPoint = 0;
    }
    playerFilteredScores = playerFilteredScores.GetRange(startingPoint, Math.Min(leaderboardClones.Length, playerFilteredScores.Count - startingPoint));
    for (i = 0; i < playerFilteredScores.Count; i++)
    {
      leaderboardClones[i].SetActive(true);

      FindChildGOByName(leaderboardClones[i], "labelRank").GetComponent<UILabel>().text = (startingPoint + i + 1) + string.Empty;
      FindChildGOByName(leaderboardClones[i], "labelUsername").GetComponent<UILabel>().text = playerFilteredScores[i].playerName;

      UISprite spriteCar = FindChildGOByName(leaderboardClones[i], "spriteCar").GetComponent<UISprite>();
      // The car icon comes from the vehicles list by the stored index, so selectedVehicle must be
      // a valid index into it.
      spriteCar.spriteName = "CarIcon_" + persistentData.vehicles[playerFilteredScores[i].selectedVehicle].name;
      spriteCar.MakePixelPerfect();

      FindChildGOByName(leaderboardClones[i], "labelTime").GetComponent<UILabel>().text = playerFilteredScores[i].trackTime;
      FindChildGOByName(leaderboardClones[i], "labelPoints").GetComponent<UILabel>().text = playerFilteredScores[i].trackPoints + string.Empty;
      // An empty country code shows the "XX" flag sprite. Other codes are mapped through
      // ParseCountryCode.
      if (playerFilteredScores[i].countryCode != string.Empty)
      {
        FindChildGOByName(leaderboardClones[i], "SpriteFlag").GetComponent<UISprite>().spriteName = persistentData.countryDetection.countryData.ParseCountryCode(playerFilteredScores[i].countryCode);
      }
      else
      {
        FindChildGOByName(leaderboardClones[i], "SpriteFlag").GetComponent<UISprite>().spriteName = "XX";
      }
      FindChildGOByName(leaderboardClones[i], "labelDate").GetComponent<UILabel>().text = playerFilteredScores[i].createTime;
      leaderboardClones[i].SetActive(true);
    }
    if (leaderboardGrid != null)
    {
      leaderboardGrid.repositionNow = true;
    }
  }

  /// <summary>
  /// Searches each direct child by name and, failing that, that child's own children through
  /// Transform.Find. So only two levels are searched, the first match wins, and null is returned
  /// when nothing matches.
  /// </summary>
  private GameObject FindChildGOByName(GameObject parent, string name)
  {
    foreach (Transform child in parent.transform)
    {
      if (child.name == name)
      {
        return child.gameObject;
      }
      else
      {
        Transform t = child.Find(name);
        if (t != null)
        {
          return t.gameObject;
        }
      }
    }
    return null;
  }
}
