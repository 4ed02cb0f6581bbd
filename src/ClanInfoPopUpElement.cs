/*
 * Shows one club member row. Init stores the member data, fills the text fields with a localized
 * captain or member label, and then picks backgrounds from sprites held by ChatManager.instance.
 * The kick button is toggled per row; after a confirmation overlay, it asks ClubServices to remove
 * the member by user id.
 */
using System;
using UnityEngine;
using UnityEngine.UI;



public class ClanInfoPopUpElement : MonoBehaviour
{

    ClanMemberData data;

    public Text userName;
    public Text rank;
    public Text position;
    public Text level;
    public Text donatedAmount;
    public Text stars;

    public GameObject kickButtonParent;

    public Image cellBg;
    public Image rankBg;

    public void Init(ClanMemberData data){
        this.data = data;

        if (data.isCaptain)
        {
            rank.text = I18NDictionary.Get("club", "captain", "Capitán");
        }
        else
        {
            rank.text = I18NDictionary.Get("club", "member", "Miembro");
        }

        userName.text = data.userName;
        level.text = data.level.ToString();
        donatedAmount.text = data.donatedAmount.ToString();
        stars.text = data.stars.ToString();
        position.text = data.position.ToString();

        SetBackgroundImages();
    }

    /// <summary>
    /// Determines which BG images correspond to the status of the player in the club
    /// </summary>
    protected void SetBackgroundImages()
    {
        // Positions 1 to 3 get their own rank badges; from position 4 on, the badge only shows
        // whether the row belongs to the signed-in user.
        if (data.position == 1)
        {
            rankBg.sprite = ChatManager.instance.firstBg;
        }
        else if (data.position == 2)
        {
            rankBg.sprite = ChatManager.instance.secondBg;
        }
        else if (data.position == 3)
        {
            rankBg.sprite = ChatManager.instance.thirdBg;
        }
        else
        {
            if (data.userID == User.id)
            {
                rankBg.sprite = ChatManager.instance.numberXUser;
            }
            else
            {
                rankBg.sprite = ChatManager.instance.numberXOther;
            }
            
        }
        // The cell background is chosen separately from the badge, so the user's own row is
        // highlighted at any position.
        if (data.userID == User.id)
        {
            cellBg.sprite = ChatManager.instance.userCellBg;
        }
        else
        {
            cellBg.sprite = ChatManager.instance.otherCellBg;
        }
    }

    public void KickButton()
    {
        UIOverlayManager.CreateAcceptCancelOverlay(
                               I18NDictionary.Get("club", "kick_title", "EXPULSAR MIEMBRO"),
                              I18NDictionary.Get("club", "kick_message", "¿Estás seguro de que quieres expulsar a este miembro?")
                               ,
                              new Action(KickMember)
                              );
    }

    /// <summary>
    /// Passed to the confirmation overlay in KickButton as its accept callback.
    /// </summary>
    protected void KickMember()
    {
        ClubServices serv = FindObjectOfType<ClubServices>();
        serv.KickMember(data.userID);
    }

    public void ShowKickMember()
    {
        // Works as a toggle. A press shows the button only if it is hidden, the viewer is captain
        // and the row is not their own; any other press hides it.
        if (!kickButtonParent.GetActive() && ClanInfoPopUp.isCaptain && data.userID!=User.id)
        {
            kickButtonParent.SetActive(true);
        }
        else
        {
            kickButtonParent.SetActive(false);
        }
            
    }

    
}
