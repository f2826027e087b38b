/*
 * Fills the leaderboard's pooled row objects from stored JSON score documents and handles the
 * menu's arrow, thumbnail and paging clicks. Paging and track switching change the shared
 * startingPoint and indexLead fields, then reload the leaderboard from the source picked by the
 * world and country checkboxes, or the local one if neither is ticked. RenderJSONLeaderboard then
 * turns that offset into rank numbers. Customization clicks branch on the current mode, move the
 * matching index with wrap-around and call that part's change handler.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using com.shephertz.app42.gaming.multiplayer.client.events;
using com.shephertz.app42.paas.sdk.csharp;
using com.shephertz.app42.paas.sdk.csharp.storage;
using com.shephertz.app42.paas.sdk.csharp.user;
using com.shephertz.app42.paas.sdk.csharp.shoppingCart;
using com.shephertz.app42.paas.sdk.csharp.timer_scheduler;
using SimpleJSON;
using UnityEngine;
using WellFired;
using Debug = UnityEngine.Debug;

public partial class MenuManager : MonoBehaviour
{
    /// <summary>
    /// Hides every row, then fills row i from score i, so scores.Count must not exceed the number
    /// of leaderboardClones. The counter i is not declared here, so it is a class member rather
    /// than a local.
    /// </summary>
    public void RenderJSONLeaderboard(IList<Storage.JSONDocument> scores)
    {
        HideLeaderboardClones();
        
        for (i = 0; i < scores.Count; i++)
        {
            // Each value is read by key from the parsed node, and adding string.Empty turns the
            // node into its text.
            JSONNode json = JSON.Parse(scores[i].GetJsonDoc());
            leaderboardClones[i].SetActive(true);

            // The rank is offset by the current page start; with startingPoint 10, the first row
            // shows 11.
            FindChildGOByName(leaderboardClones[i], "labelRank").GetComponent<UILabel>().text = (startingPoint + (i + 1)) + string.Empty;
            FindChildGOByName(leaderboardClones[i], "labelUsername").GetComponent<UILabel>().text = json["playerName"] + string.Empty;
            UISprite spriteCar = FindChildGOByName(leaderboardClones[i], "spriteCar").GetComponent<UISprite>();
            // The stored vehicle value is an index into persistentData.vehicles, and that
            // vehicle's name picks the car icon sprite.
            spriteCar.spriteName = "CarIcon_" + persistentData.vehicles[int.Parse(json["vehicle"] + string.Empty)].name;
            spriteCar.MakePixelPerfect();
            FindChildGOByName(leaderboardClones[i], "labelTime").GetComponent<UILabel>().text = json["trackTime"] + string.Empty;
            FindChildGOByName(leaderboardClones[i], "labelPoints").GetComponent<UILabel>().text = json["score"] + string.Empty;
            // An empty country code shows the "XX" flag sprite instead of a parsed one.
            if (json["countryCode"] != string.Empty)
            {
                FindChildGOByName(leaderboardClones[i], "SpriteFlag").GetComponent<UISprite>().spriteName = persistentData.countryDetection.countryData.ParseCountryCode(json["countryCode"] + string.Empty);
            }
            else
            {
                FindChildGOByName(leaderboardClones[i], "SpriteFlag").GetComponent<UISprite>().spriteName = "XX";
            }
            // A date that fails to parse is only logged, so the row's date label keeps whatever
            // text it had before.
            try
            {
                
                string noParsedDate = json["createdAt"];
                // Falls back to the document's own creation time when the JSON carries no
                // createdAt value.
                if ((noParsedDate == null) || (noParsedDate == string.Empty))
                {
                    noParsedDate = scores[i].GetCreatedAt();
                }
                // The text is read with en-US rules and written back month first, as MM-dd-yyyy.
                DateTime parsedDate = DateTime.Parse(noParsedDate + string.Empty, CultureInfo.CreateSpecificCulture("en-US"));
                FindChildGOByName(leaderboardClones[i], "labelDate").GetComponent<UILabel>().text = parsedDate.ToString("MM-dd-yyyy");
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }
        // Rows were just shown or hidden, so the grid is asked to lay them out again.
        if(leaderboardGrid != null)
        {
            leaderboardGrid.repositionNow = true;
        }
    }


    /// <summary>
    /// Steps the page back by one page size. If the new start falls below zero it is clamped to 0
    /// and no reload happens: from 5 with a page size of 10, it becomes 0 with no reload, while
    /// from 20 it reloads at 10.
    /// </summary>
    private void OnPreviousPageLeadTrackClick()
    {
        // Clicks are ignored while a load or save is in progress.
        if(!loading && !saving)
        {
            // Tells the loaders the move was backwards.
            isNextPage = false;
            startingPoint -= leaderboardClonesNumber;
            if(startingPoint<0)
            {
                startingPoint = 0;
            }
            else if(leaderboardOnlineWorldChk.value)
            {
                // An empty country filter loads the world board.
                LoadOnlineLeaderboard(string.Empty);
            }
            else if(leaderboardOnlineCountryChk.value)
            {
                LoadOnlineLeaderboard(persistentData.countryDetection.countryCode);
            }
            else
            {
                LoadLocalLeaderboard();
            }
        }
    }
    /// <summary>
    /// Moves the page start forward by one page size and reloads from the selected source. No upper
    /// bound is checked here.
    /// </summary>
    private void OnNextPageLeadTrackClick()
    {
        if (!loading && !saving)
        {
            isNextPage = true;
            startingPoint += leaderboardClonesNumber;
            if (leaderboardOnlineWorldChk.value)
            {
                LoadOnlineLeaderboard(string.Empty);
            }
            else if (leaderboardOnlineCountryChk.value)
            {
                LoadOnlineLeaderboard(persistentData.countryDetection.countryCode);
            }
            else
            {
                LoadLocalLeaderboard();
            }
        }
    }

    /// <summary>
    /// The clicked thumbnail's ThumbIndex gives the new index and whether it can be bought. In the
    /// matching mode, the old index is kept in previousIndex before the new one is applied, and the
    /// change handler is called with true. In any other mode only indexThumb and canBuy change.
    /// </summary>
    public void OnThumbClick(GameObject sender)
    {
        var holder = sender.GetComponent<ThumbIndex>();
        indexThumb = holder.index;
        canBuy = holder.canBuy;
        if (mode == MenuMode.bodyColorSelection)
        {
            previousIndex = indexBodyColor;
            indexBodyColor = indexThumb;
            OnChangeBodyColorClick(true);
        }
        else if (mode == MenuMode.vinylSelection)
        {
            previousIndex = indexVinyl;
            indexVinyl = indexThumb;
            OnChangeVinylClick(true);
        }
        else if (mode == MenuMode.rimSelection)
        {
            previousIndex = indexRim;
            indexRim = indexThumb;
            OnChangeRimsClick(true);
        }
        else if (mode == MenuMode.rimColorSelection)
        {
            previousIndex = indexRimColor;
            indexRimColor = indexThumb;
            OnChangeRimsColorClick(true);
        }
        else if (mode == MenuMode.tireSelection)
        {
            previousIndex = indexTire;
            indexTire = indexThumb;
            OnChangeTiresClick(true);
        }
        else if (mode == MenuMode.engineSelection)
        {
            previousIndex = indexPerfEngine;
            indexPerfEngine = indexThumb;
            OnChangeEnginePerformanceClick(true);
        }
        else if (mode == MenuMode.turboSelection)
        {
            previousIndex = indexPerfTurbo;
            indexPerfTurbo = indexThumb;
            OnChangeTurboPerformanceClick(true);
        }
        else if (mode == MenuMode.firmwareSelection)
        {
            previousIndex = indexPerfFirmware;
            indexPerfFirmware = indexThumb;
            OnChangeFirmwarePerformanceClick(true);
        }
        else if (mode == MenuMode.airIntakeSelection)
        {
            previousIndex = indexPerfAirIntake;
            indexPerfAirIntake = indexThumb;
            OnChangeAirIntakePerformanceClick(true);
        }
        else if (mode == MenuMode.exhaustSelection)
        {
            previousIndex = indexPerfExhaust;
            indexPerfExhaust = indexThumb;
            OnChangeExhaustPerformanceClick(true);
        }
        else if (mode == MenuMode.weightRedSelection)
        {
            previousIndex = indexPerfWeightRed;
            indexPerfWeightRed = indexThumb;
            OnChangeWeightRedClick(true);
        }
        else if (mode == MenuMode.suspHeightSelection)
        {
            previousIndex = indexPerfSuspHeight;
            indexPerfSuspHeight = indexThumb;
            OnChangeSuspHeightClick(true);
        }
        else if (mode == MenuMode.shiftTimeSelection)
        {
            previousIndex = indexPerfShiftTime;
            indexPerfShiftTime = indexThumb;
            OnChangeShiftTimeClick(true);
        }
    }

    /// <summary>
    /// Moves the current mode's selection back one step, wrapping from 0 to the last entry; with 4
    /// rims, index 0 becomes 3. Modes not listed do nothing.
    /// </summary>
    private void OnLeftClick()
    {
        if (mode == MenuMode.carSelection)
        {
            // The cycle runs over vehicles.Length, but the vehicle actually shown comes from
            // vehiclesFree at that position, so vehiclesFree needs at least as many entries.
            indexCInternal--;
            if (indexCInternal < 0)
            {
                indexCInternal = persistentData.vehicles.Length - 1;
            }
            // Keeps the persistent copy of the position in step with the local one.
            persistentData.indexCInternal = indexCInternal;
            indexC = persistentData.vehiclesFree[indexCInternal];
            OnChangeVehicleClick();
            DropCar();
        }
        else if (mode == MenuMode.bodyColorSelection)
        {
            indexBodyColor--;
            if (indexBodyColor < 0)
            {
                indexBodyColor = persistentData.bodyColors.Length - 1;
            }
            OnChangeBodyColorClick(true);
        }
        else if (mode == MenuMode.vinylSelection)
        {
            indexVinyl--;
            if (indexVinyl < 0)
            {
                // Vinyls wrap within the current vehicle's vinyl list, so the range depends on
                // indexC.
                indexVinyl = persistentData.vehicles[indexC].vinyls.Length - 1;
            }
            OnChangeVinylClick(true);
        }
        else if (mode == MenuMode.rimSelection)
        {
            indexRim--;
            if (indexRim < 0)
            {
                indexRim = persistentData.rims.Length - 1;
            }
            OnChangeRimsClick(true);
        }
        else if (mode == MenuMode.rimColorSelection)
        {
            indexRimColor--;
            if (indexRimColor < 0)
            {
                indexRimColor = persistentData.rimColors.Length - 1;
            }
            OnChangeRimsColorClick(true);
        }
        else if (mode == MenuMode.tireSelection)
        {
            indexTire--;
            if (indexTire < 0)
            {
                indexTire = persistentData.tires.Length - 1;
            }
            OnChangeTiresClick(true);
        }
        else if (mode == MenuMode.trackSelection)
        {
            // The index being left is saved and passed with the new one to the change handler.
            previousIndexT = indexT;
            indexT--;
            if (indexT < 0)
            {
                indexT = persistentData.tracks.Length - 1;
            }
            OnChangeTrackClick(indexT, previousIndexT);
        }
        else if (mode == MenuMode.careerSelection)
        {
            previousIndexCR = indexCR;
            indexCR--;
            if (indexCR < 0)
            {
                indexCR = persistentData.championships.Length - 1;
            }
            // Switching championship resets indexInC to 0.
            indexInC = 0;
            OnChangeChampionshipClick(indexCR, previousIndexCR);
        }
    }

    /// <summary>
    /// Selects the previous track for the leaderboard and reloads from its first page. The wrap
    /// sends anything below 1 to the last track, so track 0 is never reached: with 5 tracks, 1
    /// becomes 4.
    /// </summary>
    private void OnLeftTrackClick()
    {
        if (!loading && !saving)
        {
            isNextPage = false;
            indexLead--;
            if (indexLead < 1)
            {
                indexLead = persistentData.tracks.Length - 1;
            }
            TrackNameLeaderboardLabel.text = persistentData.tracks[indexLead].name;
            // A new track always starts from the top of its board.
            startingPoint = 0;
            if (leaderboardOnlineWorldChk.value)
            {
                // Rows are hidden before the load, so the previous track's entries are not left on
                // screen.
                HideLeaderboardClones();
                LoadOnlineLeaderboard(string.Empty);
            }
            else if (leaderboardOnlineCountryChk.value)
            {
                HideLeaderboardClones();
                LoadOnlineLeaderboard(persistentData.countryDetection.countryCode);
            }
            else
            {
                HideLeaderboardClones();
                LoadLocalLeaderboard();
            }

        }
    }

    /// <summary>
    /// Moves the current mode's selection forward one step, wrapping past the last entry back to 0.
    /// </summary>
    private void OnRightClick()
    {
        if (mode == MenuMode.carSelection)
        {
            indexCInternal++;
            if (indexCInternal > persistentData.vehicles.Length - 1)
            {
                indexCInternal = 0;
            }
            // The shown vehicle again comes from vehiclesFree at the new position.
            indexC = persistentData.vehiclesFree[indexCInternal];
            persistentData.indexCInternal = indexCInternal;
            OnChangeVehicleClick();
            DropCar();
        }
        else if (mode == MenuMode.bodyColorSelection)
        {
            indexBodyColor++;
            if (indexBodyColor > persistentData.bodyColors.Length - 1)
            {
                indexBodyColor = 0;
            }
            OnChangeBodyColorClick(true);
        }
        else if (mode == MenuMode.vinylSelection)
        {
            indexVinyl++;
            // The upper bound is the current vehicle's vinyl count.
            if (indexVinyl > persistentData.vehicles[indexC].vinyls.Length - 1)
            {
                indexVinyl = 0;
            }
            OnChangeVinylClick(true);
        }
        else if (mode == MenuMode.rimSelection)
        {
            indexRim++;
            if (indexRim > persistentData.rims.Length - 1)
            {
                indexRim = 0;
            }
            OnChangeRimsClick(true);
        }
        else if (mode == MenuMode.rimColorSelection)
        {
            indexRimColor++;
            if (indexRimColor > persistentData.rimColors.Length - 1)
            {
                indexRimColor = 0;
            }
            OnChangeRimsColorClick(true);
        }
        else if (mode == MenuMode.tireSelection)
        {
            indexTire++;
            if (indexTire > persistentData.tires.Length - 1)
            {
                indexTire = 0;
            }
            OnChangeTiresClick(true);
        }
        else if (mode == MenuMode.trackSelection)
        {
            // Saves the index being left, as on the left arrow.
            previousIndexT = indexT;
            indexT++;
            if (indexT > persistentData.tracks.Length - 1)
            {
                indexT = 0;
            }
            OnChangeTrackClick(indexT, previousIndexT);
        }
        else if (mode == MenuMode.careerSelection)
        {
            previousIndexCR = indexCR;
            indexCR++;
            if (indexCR > persistentData.championships.Length - 1)
            {
                indexCR = 0;
            }
            // Resets indexInC to 0 for the newly selected championship.
            indexInC = 0;
            OnChangeChampionshipClick(indexCR, previousIndexCR);
        }
    }
    /// <summary>
    /// Selects the next track for the leaderboard, wrapping past the last track back to 1 so that
    /// track 0 stays skipped. It then reloads from the first page, and isNextPage is cleared as it
    /// is when moving left.
    /// </summary>
    private void OnRightTrackClick()
    {
        if (!loading && !saving)
        {
            isNextPage = false;
            indexLead++;
            if (indexLead > persistentData.tracks.Length - 1)
            {
                indexLead = 1;
            }
            TrackNameLeaderboardLabel.text = persistentData.tracks[indexLead].name;
            startingPoint = 0;
            if (leaderboardOnlineWorldChk.value)
            {
                HideLeaderboardClones();
                LoadOnlineLeaderboard(string.Empty);
            }
            else if (leaderboardOnlineCountryChk.value)
            {
                HideLeaderboardClones ();
                LoadOnlineLeaderboard(persistentData.countryDetection.countryCode);
            }
            else
            {
                HideLeaderboardClones();
                LoadLocalLeaderboard();
            }
        }
    }

}
