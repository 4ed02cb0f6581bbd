/*
 * Sends card upgrades, card-level queries and the saved lineup to the "Coleccion" service. Each
 * callback receives only the reply, so ImproveCard and GetCardLevels store the card id or type in
 * fields that their callbacks read; a second call before the first reply overwrites them.
 * StoreLineup builds its form from CollectionManager's lineup dictionaries and marks those cards
 * as lined up.
 */
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine.SceneManagement;
using UnityEngine;
using UnityEngine.UI;


public class LineupServices : Services {

    private int cardIMprovedId;
    private CardType cadIMprovedType;
    private CardType cardinfoType;

    private void Awake() {
        observer = new Dictionary<Services.Events, List<Services.ActionConditional>>();
        instance = this;
    }

    /*
     * Improvements
     */

    #region ImproveCardService
    public void ImproveCard(int cardID, CardType type, int exp) {

        // Saved for ImproveCardCB, which uses them to find the card as it was before the upgrade.
        cardIMprovedId = cardID;
        cadIMprovedType = type;

        WWWForm form = new WWWForm();

        form.AddField("cardID", cardID);
        form.AddField("cardType", (int) type);

        string className = "Coleccion";
        string methodName = "upgradeCard";

        GetService(className, methodName, form, ImproveCardCB);
    }

    public void ImproveCardCB(SimpleJSON.JSONNode response) {
        if (response["status"].AsInt == 0) {

            CardData oldCard = null;

            User.UpdateHeaderData(response["Coleccion"]["userHeader"]);

            CollectionManager collectionManager = FindObjectOfType<CollectionManager>();

            // The old card is fetched before UpdateCard runs; if the lookup yields null, reading
            // oldCard.linedUp throws.
            if (cadIMprovedType == CardType.Player)
                oldCard = collectionManager.GetPlayerById(cardIMprovedId);
            else
                oldCard = collectionManager.GetMagicById(cardIMprovedId);

            // The lined-up flag is copied from the old entry to the updated one, so an upgraded
            // card keeps its lineup membership.
            bool linedUp = oldCard.linedUp;

            CardData newCard = collectionManager.UpdateCard(response["Coleccion"]["card"]);

            newCard.linedUp = linedUp;

            //we mantain this to check popups.
            if (oldCard.isPlayer) {
                // Level-up events receive the old card and its repeatedNeededNextLevel; the finish
                // event receives the new card together with the old improveExp.
                EventManager.LevelUpPlayerEvent(oldCard, oldCard.repeatedNeededNextLevel);
            }
            else {
                EventManager.LevelUpMagicEvent(oldCard, oldCard.repeatedNeededNextLevel);
            }

            //event
            LineUpEventManager.ImproveCardDidFinishEvent(newCard, oldCard.improveExp);
        }
    }
    #endregion

    #region GetCardLevelsService
    public void GetCardLevels(int cardID, CardType type) {

        // Kept for GetCardLevelsCB, which passes it to the carousel along with cardInfo.
        cardinfoType = type;

        WWWForm form = new WWWForm();

        form.AddField("cardID", cardID);
        form.AddField("cardType", (int) type);

        string className = "Coleccion";
        string methodName = "getCardInfo";


        GetService(className, methodName, form, GetCardLevelsCB);
    }

    public void GetCardLevelsCB(SimpleJSON.JSONNode response) {
        ProgressionCarousel carousel = FindObjectOfType<ProgressionCarousel>();
        if (carousel != null) {
            carousel.Init(response["Coleccion"]["cardInfo"], cardinfoType);
        }
    }
    #endregion


    /*
     * Lineups
     */

    #region StoreLineupService
    public void StoreLineup() {
        CollectionManager collectionManager = FindObjectOfType<CollectionManager>();

        string lineupCards = string.Empty;
        string lineupMagic = string.Empty;

        int lineupCardCount = 0;
        int lineupMagicCount = 0;

        foreach (KeyValuePair<int, CardData> play in collectionManager.lineupCards) {
            lineupCardCount++;
            // Each key is followed by a comma, so keys 3 and 7 give "3,7," with a trailing comma.
            lineupCards += play.Key + ",";
            // Both the lineup entry and the collection's own entry are flagged.
            play.Value.linedUp = true;
            collectionManager.GetPlayerById(play.Value.id).linedUp = true;
        }
        foreach (KeyValuePair<int, CardData> magic in collectionManager.lineupMagicCards) {
            lineupMagicCount++;
            lineupMagic += magic.Key + ",";
            magic.Value.linedUp = true;
            collectionManager.GetMagicById(magic.Value.id).linedUp = true;
        }

        //this should NEVER happen.
        if (lineupCardCount != 8 || lineupMagicCount != 4) {
            Debug.Log("ERROR: " + lineupCardCount + " # " + lineupMagicCount);
            return;
        }

        WWWForm form = new WWWForm();

        form.AddField("lineupCards", lineupCards);
        form.AddField("lineupMagic", lineupMagic);

        string className = "Coleccion";
        string methodName = "storeLineups";

        GetService(className, methodName, form, StoreLineupCB);
    }

    public void StoreLineupCB(SimpleJSON.JSONNode response) {
        LineUpEventManager.ChangeLineupDidFinishEvent();
    }

    #endregion

}
