using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// A unit card in the hand. It sits on the child object of HandManager.cardPrefab; the wrapper
/// parent is cardParent, which HandManager moves into a slot and destroys. HandManager.Update
/// decides what is under the pointer and calls SelectCard, UnselectCard, CardPressed and
/// CardUnpressed; the card reacts by dragging, playing, going back to the hand or showing its big
/// preview. Rival and replay plays use a throw-away card that is Init'ed, DoStart'ed and played in
/// one frame.
/// </summary>
public class Card : MonoBehaviour
{
    public TextMeshProUGUI manaCost;
    public TextMeshProUGUI attack;
    public TextMeshProUGUI defense;
    public TextMeshProUGUI nameText;
    public Image face;
    public Image rarity;
    public Image rarityBorder;
    public GameObject outline;

    /// <summary>
    /// The big preview shown while the card is held. Its MulliganCard or MulliganMagicCard, the
    /// same big card the mulligan shows, is filled from data. May be unset, and then only
    /// PopUpBigCardEvent is raised.
    /// </summary>
    public GameObject popUpCardPrefab;
    /// <summary>
    /// The big preview on screen, or null. Runtime state, so not serialized with the prefab.
    /// </summary>
    [System.NonSerialized]
    public GameObject PopUpCard;

    public Player owner;
    public CardData data;
    public GameObject cardParent;

    /// <summary>
    /// True from SelectCard to UnselectCard; while set the card follows the pointer.
    /// </summary>
    public bool dragging;
    /// <summary>
    /// The last state given to OutlineSetActive. Dragging hides the outline without changing it,
    /// so a card sent back to the hand gets its outline back.
    /// </summary>
    public bool wasOutlined;

    protected GameManager gm;
    protected BoardManager bm;
    protected HandManager hand;
    protected bool isBlocked = false;

    /// <summary>
    /// Local position inside cardParent that MoveToHand returns to.
    /// </summary>
    private Vector3 handPosition;

    /// <summary>
    /// Seconds a card must be held before its big preview pops up.
    /// </summary>
    private const float popUpTime = 0.5f;
    /// <summary>
    /// A card moved further than this, in pixels, since it was pressed is being dragged to play,
    /// so no preview pops up.
    /// </summary>
    private const float popUpMaxMove = 20f;
    private Vector3 pressPosition;
    private IEnumerator popUpRoutine;

    protected virtual void Awake()
    {
        handPosition = transform.localPosition;
    }

    protected virtual void Start()
    {
        DoStart();
    }

    /// <summary>
    /// What Start does. Called directly on a card that is played in the frame it is created,
    /// before Unity would run Start.
    /// </summary>
    public void DoStart()
    {
        gm = FindObjectOfType<GameManager>();
        bm = FindObjectOfType<BoardManager>();
        hand = FindObjectOfType<HandManager>();
    }

    /// <summary>
    /// BotAI asks CanBePlayed right after Init, before DoStart or Start.
    /// </summary>
    protected void CheckManagers()
    {
        if (gm == null || bm == null)
            DoStart();
    }

    public void Init(Player owner, CardData cd)
    {
        this.owner = owner;
        this.data = cd;
        SetCardVisuals();
    }

    /// <summary>
    /// Fills the prefab's children the way MulliganCard does. Any child may be missing from a
    /// prefab, so each one is checked.
    /// </summary>
    protected virtual void SetCardVisuals()
    {
        if (data == null)
            return;

        if (manaCost != null)
            manaCost.text = data.mana.ToString();
        if (attack != null)
            attack.text = data.attack.ToString();
        if (defense != null)
            defense.text = data.defense.ToString();
        if (nameText != null)
            nameText.text = data.name;

        if (face != null)
            face.sprite = CardImageHelper.GetPlayerSprite(data.id);
        if (rarity != null)
            rarity.sprite = CardImageHelper.GetRarityBgColors((int)data.rarity);
        if (rarityBorder != null)
            rarityBorder.sprite = CardImageHelper.GetRarityBorderImages((int)data.rarity);
    }

    public CardData getCardData()
    {
        return data;
    }

    public int GetManaCost()
    {
        return data.mana;
    }

    public bool HasEnoughMana()
    {
        return owner.HasEnoughMana(GetManaCost());
    }

    /// <summary>
    /// p must own the card and be on turn, the card must not be blocked and the game must be
    /// running. Mana is checked for the user only: the rival's mana is not kept on its Player (the
    /// bot counts its own, BotAI.OnTurnEndRoutine, and checks the cost before asking).
    /// </summary>
    public virtual bool CanBePlayed(Player p)
    {
        CheckManagers();
        if (gm == null || p == null || p != owner || isBlocked)
            return false;
        if (!gm.IsGameInProgress() || !gm.IsPlayerTurn(p))
            return false;
        if (!(owner is RemotePlayer) && !HasEnoughMana())
            return false;
        return true;
    }

    /// <summary>
    /// Hands the card on to BoardManager.PlayCard, which spawns the token and, for the user,
    /// charges the mana through GameManager.PlayCard. A refused card is sent back to the hand
    /// there.
    /// </summary>
    public void PlayCard(Card c, Cell cell, int tablePosition)
    {
        CheckManagers();
        bm.PlayCard(c, cell, tablePosition);
    }

    public void SelectCard()
    {
        CheckManagers();
        dragging = true;
        if (outline != null)
            outline.SetActive(false);
        GameEventManager.CardSelectedEvent(this);
        FollowPointer();
    }

    /// <summary>
    /// isEndOfTurn is true when the turn ended during the drag; the card then only goes back to
    /// the hand. On a release over the board the card is played, otherwise it goes back too.
    /// </summary>
    public void UnselectCard(bool isEndOfTurn)
    {
        if (!dragging)
            return;

        dragging = false;
        GameEventManager.CardUnSelectedEvent(this);

        if (!isEndOfTurn && IsOverBoard())
        {
            PlayFromHand();
        }
        else
        {
            MoveToHand();
            OutlineSetActive(wasOutlined);
        }
    }

    /// <summary>
    /// A unit card needs no target: it goes to the user cell.
    /// </summary>
    protected virtual void PlayFromHand()
    {
        PlayCard(this, null, -1);
    }

    protected virtual void Update()
    {
        if (dragging)
            FollowPointer();
    }

    /// <summary>
    /// Puts the card under the pointer, on its canvas plane.
    /// </summary>
    private void FollowPointer()
    {
        if (Camera.main == null)
            return;

        Vector3 pointer = Input.mousePosition;
        Canvas canvas = GetComponentInParent<Canvas>();
        if (canvas != null)
            pointer.z = canvas.planeDistance;
        else
            pointer.z = transform.position.z - Camera.main.transform.position.z;
        transform.position = Camera.main.ScreenToWorldPoint(pointer);
    }

    /// <summary>
    /// Same ray as HandManager.CastRay.
    /// </summary>
    protected RaycastHit[] CastRay()
    {
        if (Camera.main == null)
            return new RaycastHit[0];

        Ray origRay = Camera.main.ScreenPointToRay(Input.mousePosition);
        return Physics.RaycastAll(origRay.origin, origRay.direction, Mathf.Infinity);
    }

    /// <summary>
    /// The board is any cell, token or keeper under the pointer.
    /// </summary>
    protected bool IsOverBoard()
    {
        RaycastHit[] hitInfo = CastRay();
        for (int i = 0; i < hitInfo.Length; i++)
        {
            GameObject hit = hitInfo[i].collider.gameObject;
            if (hit.GetComponent<Cell>() != null || hit.GetComponent<PlayerToken>() != null || hit.GetComponent<Keeper>() != null)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Starts the hold timer for the big preview.
    /// </summary>
    public void CardPressed()
    {
        pressPosition = Input.mousePosition;
        if (popUpRoutine != null)
            StopCoroutine(popUpRoutine);
        popUpRoutine = PopUpRoutine();
        StartCoroutine(popUpRoutine);
    }

    public void CardUnpressed()
    {
        DestroyPopUpCard();
    }

    private IEnumerator PopUpRoutine()
    {
        yield return new WaitForSeconds(popUpTime);
        popUpRoutine = null;
        if (Vector3.Distance(Input.mousePosition, pressPosition) <= popUpMaxMove)
            ShowPopUpCard();
    }

    private void ShowPopUpCard()
    {
        if (PopUpCard == null && popUpCardPrefab != null)
        {
            Canvas canvas = GetComponentInParent<Canvas>();
            if (canvas != null)
                PopUpCard = Instantiate(popUpCardPrefab, canvas.transform);
            else
                PopUpCard = Instantiate(popUpCardPrefab);

            MulliganCard bigCard = PopUpCard.GetComponentInChildren<MulliganCard>();
            if (bigCard != null)
                bigCard.Init(data);
            MulliganMagicCard bigMagic = PopUpCard.GetComponentInChildren<MulliganMagicCard>();
            if (bigMagic != null)
                bigMagic.Init(data);
        }
        GameEventManager.PopUpBigCardEvent(this);
    }

    /// <summary>
    /// Removes the big preview and stops a pending one.
    /// </summary>
    public void DestroyPopUpCard()
    {
        if (popUpRoutine != null)
        {
            StopCoroutine(popUpRoutine);
            popUpRoutine = null;
        }
        if (PopUpCard != null)
            Destroy(PopUpCard);
        PopUpCard = null;
    }

    public void MoveToHand()
    {
        dragging = false;
        transform.localPosition = handPosition;
    }

    public void SetHandPosition(Vector3 pos)
    {
        handPosition = pos;
    }

    public void OutlineSetActive(bool active)
    {
        wasOutlined = active;
        if (outline != null)
            outline.SetActive(active);
    }

    /// <summary>
    /// Tutorial lock, as on PlayerToken.SetBlocked: a blocked card cannot be played.
    /// </summary>
    public void SetBlocked(bool blocked = true)
    {
        isBlocked = blocked;
    }
}
