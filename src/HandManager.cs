/*
 * Keeps the local player's hand of regular and magic cards, and turns pointer input into card
 * selection and target picking. Each frame, Update lets a press set touching. Later frames cast UI
 * and physics rays to find a hand card, or a token that the selected magic or pending skill can
 * hit. A release ends the selection or plays the skill through BoardManager. The cards and
 * magicCards arrays hold the hand, each Slot records which card object it shows, and game events
 * re-run the outline pass so playable cards stay highlighted as mana and the board change.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using AssemblyCSharp;

public class HandManager : MonoBehaviour
{
	public bool _debug;
	
    /// <summary>
    /// Length given to cards in Start; loops over the regular hand run from 0 to maxCards - 1.
    /// </summary>
    public int maxCards;
    /// <summary>
    /// Length given to magicCards in Start; loops over the magic hand run from 0 to maxMagicCards -
    /// 1.
    /// </summary>
    public int maxMagicCards;
    public Card[] cards;
    public CardMagic[] magicCards;
    public GameObject cardPrefab;
    public GameObject magicPrefab;

    /// <summary>
    /// GetEmptySlot checks these three slots in this order, so the first free one receives the next
    /// regular card.
    /// </summary>
    public GameObject cardSlot1;
    public GameObject cardSlot2;
    public GameObject cardSlot3;
    /// <summary>
    /// GetEmptyMagicSlot checks these two slots in this order for the next magic card.
    /// </summary>
    public GameObject magicSlot1;
    public GameObject magicSlot2;

    public GameManager gm;
    public float initialX;
    public float initialY;
    public float initialZ;
    public Transform playersInitialPosition;
    public Transform magicInitialPosition;
    /// <summary>
    /// Card currently selected for play; it is set only when CanBePlayed passes, and cleared on
    /// release or at the end of a turn.
    /// </summary>
    private Card lastCardSelected;
    /// <summary>
    /// Card the pointer last went down on, tracked apart from selection so CardPressed fires once
    /// per new card even when that card can't be played.
    /// </summary>
    private Card lastCardPressed;
    /// <summary>
    /// Static, so every HandManager shares it and other code can read it without a reference; true
    /// while a selected card follows the pointer.
    /// </summary>
    public static bool isDraggingCard = false;
    /// <summary>
    /// Token under the pointer that the selected magic or the pending skill can target;
    /// CheckIfSkillUnselected plays the skill on it at release.
    /// </summary>
    public PlayerToken secondTokenSelected;
    /// <summary>
    /// True from a press until the left button goes up; Update runs selection logic only while it
    /// holds.
    /// </summary>
    private bool touching = false;
    private int lastPosition;


    public bool isFirstDrawDone;

    /// <summary>
    /// One entry per lined-up magic card, all the same prefab; CreateRandomMagic reads only its
    /// Count, as the range for random picks.
    /// </summary>
    private List<GameObject> magicsArray;
    /// <summary>
    /// Ids of magic cards that random picks must skip; cleared at the first draw and after each
    /// draw round.
    /// </summary>
    public List<int> magicsUsed;
    /// <summary>
    /// Built from the same lineup call as magicsArray, so an index picked from magicsArray's range
    /// is valid here.
    /// </summary>
    private List<CardData> magicsTypes;
    private List<int> cardsUsed;
    protected CollectionManager cm;
    protected BoardManager bm;

    /// <summary>
    /// UI raycast results refreshed by CastRay; CheckSelectedCard reads them in the same frame, so
    /// CastRay has to run before it.
    /// </summary>
    private List<RaycastResult> hits;
   
    /// <summary>
    /// Subscribes the six handlers; OnDisable removes the same six so a disabled manager stops
    /// reacting to game events.
    /// </summary>
    private void OnEnable()
    {
        GameEventManager.PlayedCard += OnPlayedCard;
        GameEventManager.MulliganEnded += OnMulliganEnd;
        GameEventManager.AttackPlayer += OnAttackPlayer;
        GameEventManager.AttackKeeper += OnAttackKeeper;
		GameEventManager.EndTurn += OnEndTurn;
		GameEventManager.CardSkillTriggered += OnSkillPlayed;
    }
	
    private void OnDisable()
    {
        GameEventManager.PlayedCard -= OnPlayedCard;
        GameEventManager.MulliganEnded -= OnMulliganEnd;
		GameEventManager.AttackPlayer -= OnAttackPlayer;
		GameEventManager.AttackKeeper -= OnAttackKeeper;
		GameEventManager.EndTurn -= OnEndTurn;
		GameEventManager.CardSkillTriggered -= OnSkillPlayed;
    }
	
    /// <summary>
    /// The lineup lists read from cm, so the FindObjectOfType lookups must come first. The hand
    /// arrays start with every entry null, which the draw loops read as an empty position.
    /// </summary>
    protected virtual void Start()
    {
        cm = FindObjectOfType<CollectionManager>();
        bm = FindObjectOfType<BoardManager>();
        SetLinedUpMagicCards();
        SetLinedUpMagicTypes();
        magicsUsed = new List<int>();
        cards = new Card[maxCards];
        cardsUsed = new List<int>();
        magicCards = new CardMagic[maxMagicCards];
    }

    /// <summary>
    /// Drops any selection when a turn ends, passing true to UnselectCard, unlike the false used on
    /// pointer release.
    /// </summary>
    private void OnEndTurn(Player p, int t){
	    if(lastCardSelected != null){
				lastCardSelected.UnselectCard(true);
				lastCardSelected = null;
				isDraggingCard = false;
		}
	}
	
    private void OnMulliganEnd()
    {
        CheckFirstDraw();
    }
	
    private void OnPlayedCard(Card c, Cell cell, PlayerToken target = null, bool isRemote = false)
    {
        OutlinePlayableCards();
    }
	
	
	/// <summary>
	/// Outlines now, and again 1.5 seconds later through OnAttackPlayerOutlineRoutine.
	/// </summary>
	private void OnSkillPlayed(StateEffectBase skill, Vector3 v){
		OutlinePlayableCards();
		StartCoroutine(OnAttackPlayerOutlineRoutine());
    }
	
	/// <summary>
	/// Same double outline pass as after a skill: once now and once after the coroutine's delay.
	/// </summary>
	private void OnAttackPlayer(PlayerToken attacker, PlayerToken target){
		OutlinePlayableCards();
		StartCoroutine(OnAttackPlayerOutlineRoutine());
    }
	
	private void OnAttackKeeper(PlayerToken attacker, Keeper target){
		OutlinePlayableCards();
    }
	
	IEnumerator OnAttackPlayerOutlineRoutine()
    {
        yield return new WaitForSeconds(1.5f);
        OutlinePlayableCards();
    }
	
   
    /// <summary>
    /// Runs the first-draw sequence only once; isFirstDrawDone blocks repeats if MulliganEnded
    /// fires again.
    /// </summary>
    protected void CheckFirstDraw()
    {
        if (!isFirstDrawDone)
        {
            ResetMagicsUsed();
            DrawFromMulligan();
            OutlinePlayableCards();
            isFirstDrawDone = true;
        }
    }
	
    protected virtual void DrawFromMulligan()
    {
        MulliganManager mm = FindObjectOfType<MulliganManager>();
        List<CardData> cards_ = mm.GetHandCards();
        List<CardMagic> magics = mm.GetHandMagicCards();
        // Clears the hand first, so every entry below is null and each index is filled from the
        // mulligan lists; cards_ and magics need at least maxCards and maxMagicCards entries.
        DestroyAllCards();
        // Runs from the last index down, while GetEmptySlot fills slots front to back. With
        // maxCards 3, index 2 lands in cardSlot1, index 1 in cardSlot2 and index 0 in cardSlot3.
        for (int i = maxCards - 1; i >= 0; i--)
        {
            if (this.cards[i] == null)
            {
                this.cards[i] = CreateCardFromData(cards_[i]);
                GameRecorder.SendDrawCardEv(this.cards[i].data);
            }
        }

        for (int i = maxMagicCards - 1; i >= 0; i--)
        {
            if (magicCards[i] == null)
            {
                magicCards[i] = CreateMagicFromData(magics[i].getCardData(), gm.userPlayer);
                GameRecorder.SendDrawCardEv(magicCards[i].data);
                GameObject emptySlot = GetEmptyMagicSlot();
                Slot magicSlot = emptySlot.GetComponent<Slot>();
                // Moves the card's parent object, not the card itself, under the slot, matching
                // the cardParent recorded on the next line.
                magicCards[i].gameObject.transform.parent.SetParent(magicSlot.transform);
                magicCards[i].cardParent = magicCards[i].transform.parent.gameObject;
                magicSlot.SetCard(magicCards[i].gameObject);

                // Zero the localPosition and set the localScale to 1, otherwise the magic will be offseted
                magicCards[i].transform.parent.transform.localPosition = Vector3.zero;
                magicCards[i].transform.parent.transform.localScale = Vector3.one;
            }
        }
    }

    /// <summary>
    /// A touch counts only in the frame it began. With no beginning touch, it falls back to whether
    /// the left mouse button went down this frame.
    /// </summary>
    private bool IsMouseDown()
    {
        // Mouse Input
        bool inputClick = false;
        if (Input.touchCount <= 0 || Input.GetTouch(0).phase != TouchPhase.Began) // If mobile OS, only handle button touch when began
            inputClick = Input.GetMouseButtonDown(0);
        else
        {
            inputClick = true;
        }

        // Mouse Input
        return inputClick;
    }
	/// <summary>
	/// Casts twice from the pointer position: a UI cast through the EventSystem into hits, for hand
	/// cards, and a physics ray along the main camera's view with no length limit, returned for
	/// board tokens.
	/// </summary>
	private RaycastHit[] CastRay()
    {
		 // Raycast for pointer
        EventSystem cur = EventSystem.current;
        hits = new List<RaycastResult>();
        PointerEventData pointer = new PointerEventData(EventSystem.current);
        pointer.position = Input.mousePosition;
        cur.RaycastAll(pointer, hits);

        // Raycast Ray
        Ray origRay = Camera.main.ScreenPointToRay(Input.mousePosition);
        return Physics.RaycastAll(origRay.origin, origRay.direction, Mathf.Infinity);
	}
	
    /// <summary>
    /// Scans every physics hit. When several targetable tokens are hit, each becomes
    /// secondTokenSelected in turn and the last in hit order stays. A token that is newly targeted
    /// gets an outline, and the previous target hides its card.
    /// </summary>
    private bool CheckSelectedMagic(RaycastHit[] hitInfo)
    {
		// If some card in hand is selected
        bool targetFound = false;
        if (lastCardSelected is CardMagic)
        {
			// If magic is selected, check for token to apply magic
            CardMagic m = (CardMagic)lastCardSelected;

            for (int i = 0; i < hitInfo.Length; i++)
            {
				// Check all tokens that can be targeted by magic
                PlayerToken t = hitInfo[i].collider.gameObject.GetComponent<PlayerToken>();
                if (t != null)
                {
                    if (m.CanTarget(t))
                    {
						// Check if token is selected
                        if (t != secondTokenSelected)
                        {
							// Outline token being highlighted
                            t.SetOutline(true);
                            if (secondTokenSelected != null)
                                secondTokenSelected.HideCard();
                        }
						
						// Store selected token
                        secondTokenSelected = t;
						// Set token as last selected
                        secondTokenSelected.SetSelected();
                        targetFound = true;
                    }
                }
            }
        }
        return targetFound;
    }
	
    /// <summary>
    /// Same scan as CheckSelectedMagic, but for the skill pending on BoardManager.
    /// bm.selectedToken, the token using the skill, is never picked as its own target.
    /// </summary>
    private bool CheckSelectedSkill(RaycastHit[] hitInfo)
    {
		// If skill is selected
        bool targetFound = false;
        if (BoardManager.tokenSkillToSelect)
        {
			// Gets the skill to be applied
            var m = bm.skillToTarget;

            for (int i = 0; i < hitInfo.Length; i++)
            {
				
				// Verify if token was selected
                PlayerToken t = hitInfo[i].collider.gameObject.GetComponent<PlayerToken>();
                if (t != null && t!=bm.selectedToken)
                {
                    if (m != null && m.CanTarget(t))
                    {
						// Check if token is selected
                        if (t != secondTokenSelected)
                        {
							// Outline token being highlighted
                            t.SetOutline(true);
                            if (secondTokenSelected != null)
                                secondTokenSelected.HideCard();

                        }
                        secondTokenSelected = t;
						// Set token as last selected
                        secondTokenSelected.SetSelected();
                        targetFound = true;
                    }
                }
            }

        }
        return targetFound;
    }

    /// <summary>
    /// Picks the first UI hit carrying a Card that differs from the current selection, then stops.
    /// </summary>
    private void CheckSelectedCard(){

		// If a skill target is being selected, do nothing
		
		if(BoardManager.tokenSkillToSelect) return;
		
		// Check all cards that can be selected from hand
        if (hits.Count > 0)
        {
            for (int i = 0; i < hits.Count; i++)
            {
                Card c = hits[i].gameObject.GetComponent<Card>();
                // The already selected card is skipped, so holding the pointer on it doesn't
                // reselect it every frame.
                if (c != null && !c.Equals(lastCardSelected))
                {
					// If some card was selected, deselect it
                    if (lastCardSelected != null)
                    {
						lastCardSelected.UnselectCard(false);
						isDraggingCard = false;
					}
					
					// If current selected card can be played (mana and play restrictions)
                    if (c.CanBePlayed(gm.userPlayer))
                    {
						// Set card as selected
                        c.SelectCard();
						// Actual card being dragged
                        isDraggingCard = true;
						// Set last selected card as current
                        lastCardSelected = c;
                    }
					
					// Set card as last card being pressed/dragged
					if (!c.Equals(lastCardPressed))
                    {
						// Notify card is pressed
                        c.CardPressed();
						// Set last card pressed as current
                        lastCardPressed = c;
                    }
                    break;
                }
            }

        }
    }

    /// <summary>
    /// True while the selected card is being dragged or a board token is held; Update then skips
    /// hand selection for the frame.
    /// </summary>
    private bool IsDragging()
    {
        return (lastCardSelected != null && lastCardSelected.dragging) || BoardManager.tokenIsSelected;

    }
	
    /// <summary>
    /// On release, ends the touch, clears the selected and pressed cards, and redraws the magic
    /// target outlines for token and keeper.
    /// </summary>
    private void CheckIfCardUnselected()
    {
        if (Input.GetMouseButtonUp(0))
        {
            touching = false;
			
			// Unselect last card from hand selected
			if (lastCardSelected != null)
            {
                lastCardSelected.UnselectCard(false);
                lastCardSelected = null;

            }
			
			// Unselect last card pressed from hand
			if (lastCardPressed != null)
            {
                lastCardPressed.CardUnpressed();
                lastCardPressed = null;
            }
			
			// Verify if is magic, outline token/keeper as playable
			if (lastCardSelected is CardMagic)
            {
                bm.OutlineTokensTargetableByMagic((CardMagic)lastCardSelected);
                bm.OutlineKeeperCanBeTargetedByMagic((CardMagic)lastCardSelected);
            }
            else
            {
                bm.OutlineTokensTargetableByMagic(null);
                bm.OutlineKeeperCanBeTargetedByMagic(null);
            }

        }
    }
	
	
    /// <summary>
    /// Update calls this before CheckIfCardUnselected, so lastCardSelected and lastCardPressed
    /// still hold the state of the drag that just ended. The skill plays only when neither is set
    /// and a target was found.
    /// </summary>
    private void CheckIfSkillUnselected()
    {
        if (Input.GetMouseButtonUp(0))
        {
            touching = false;
			
			// Only play skill when a valid token is selected and no card/magic is selected/pressed
			if (secondTokenSelected != null)
            {
                if (lastCardSelected == null && lastCardPressed == null && BoardManager.tokenSkillToSelect)
                {
                    bm.PlaySkill(secondTokenSelected);
                    secondTokenSelected.HideCard();
                }
			}
		}	
    }

    /// <summary>
    /// The || short-circuits, so the skill check runs only when no magic target was found. When
    /// nothing valid is under the pointer, the previous target loses its outline and card. The
    /// target outlines are then redrawn for the current magic, or for the pending skill.
    /// </summary>
    private void CheckSecondTokenSelected()
    {	
			// Is valid token selected?
			bool targetFound = false;
			RaycastHit[] hitInfo = CastRay();
			
			// Try select a valid magic or skill target
			targetFound = CheckSelectedMagic(hitInfo) || CheckSelectedSkill(hitInfo);
			
			// If none found, set outline as invalid
			if (!targetFound)
			{
				if (secondTokenSelected != null)
				{
					secondTokenSelected.SetOutline(false);
					secondTokenSelected.HideCard();
					secondTokenSelected = null;

					// Verify if is magic, outline token/keeper as playable
					if (lastCardSelected is CardMagic)
					{
						bm.OutlineTokensTargetableByMagic((CardMagic)lastCardSelected);
						bm.OutlineKeeperCanBeTargetedByMagic((CardMagic)lastCardSelected);
					}
					else
					{
						bm.OutlineTokensTargetableByMagic(null);
						bm.OutlineKeeperCanBeTargetedByMagic(null);
						bm.OutlineTokensTargetableBySkill(bm.skillToTarget);
					}
				}
			}
    }
	
    /// <summary>
    /// Keeps the target outlines in step with the hand selection: they show the selected magic's
    /// targets, or are cleared with null when no magic is selected.
    /// </summary>
    private void CheckOutlineSecondCards()
    {
        if (lastCardSelected is CardMagic)
        {
            bm.OutlineTokensTargetableByMagic((CardMagic)lastCardSelected);
            bm.OutlineKeeperCanBeTargetedByMagic((CardMagic)lastCardSelected);
        }
        else
        {
            bm.OutlineTokensTargetableByMagic(null);
            bm.OutlineKeeperCanBeTargetedByMagic(null);
        }
    }

    // Update is called once per frame
    void Update()
    {
		// Only handle input when game is in progress and play is not in progress
		
        if (!gm.isPlayInProgress)
        {
			// Input is read only while the game runs and no play is resolving.
			if(gm.IsGameInProgress()){
				
				// Store mouse state
				if (IsMouseDown())
					touching = true;
				else
				{
					// Check if drag card/token was released
					CheckIfSkillUnselected();
					// Release handling runs on every frame without a new press; both checks act
					// only in the frame the left button goes up.
					CheckIfCardUnselected();
				}

				// If mouse or finger were touching
				if (touching)
				{
					// Check if secondary token was selected to apply skill/magic
					CheckSecondTokenSelected();

					// If dragging, don't select a card from hand
					if (IsDragging())
						return;

					
					// hits was refreshed by CastRay inside CheckSecondTokenSelected earlier in
					// this frame.
					CheckSelectedCard();
					CheckOutlineSecondCards();
				}
				else
				{
					// For existing drag cards, release 
					isDraggingCard = false;
				}
			}
        }
    }

    /// <summary>
    /// Reads from cm, so it can only run after Start has looked up the CollectionManager.
    /// </summary>
    public void SetLinedUpMagicCards()
    {
        magicsArray = new List<GameObject>();
        List<CardData> tmp = cm.GetLinedUpMagicCards();
        for (int i = 0; i < tmp.Count; i++)
            magicsArray.Add(GetMagicPrefab());
    }
	public GameObject GetMagicPrefab(){
		return magicPrefab;
	}
	
	
    public void SetLinedUpMagicTypes()
    {
        magicsTypes = new List<CardData>();
        List<CardData> tmp = cm.GetLinedUpMagicCards();
        foreach (CardData c in tmp)
        {
            magicsTypes.Add(c);
        }
    }
    /// <summary>
    /// Adds without a duplicate check, so the same id can appear more than once; IsMagicUsed only
    /// asks whether it is present.
    /// </summary>
    public void RegisterUsedMagic(int id)
    {
        magicsUsed.Add(id);
    }

    /// <summary>
    /// Takes the id out of cardsUsed; List.Remove drops only the first match and does nothing when
    /// the id is absent.
    /// </summary>
    public void RegisterUsedCard(int id)
    {
        cardsUsed.Remove(id);
    }

    /// <summary>
    /// Returns Vector3.zero for every input; hand placement comes from parenting to slots and
    /// zeroing localPosition.
    /// </summary>
    public Vector3 CalculateInitialCardPosition(int i, bool isPlayer = true)
    {
        return Vector3.zero;
    }

    /// <summary>
    /// Fills every empty regular and magic position, outlines playable cards, or turns outlines off
    /// when gm.turn is negative, then clears magicsUsed. Exclusions therefore apply only to the
    /// picks within this round.
    /// </summary>
    void DrawCard()
    {
        for (int i = 0; i < maxCards; i++)
        {
            if (cards[i] == null)
            {
                this.cards[i] = CreateCard(i);
            }
        }
        for (int i = 0; i < maxMagicCards; i++)
        {
            if (magicCards[i] == null)
            {
                magicCards[i] = CreateMagicCard(i);
            }
        }
        if ((gm.turn < 0))
            FindObjectOfType<HandManager>().DisableOutline();
        else
            FindObjectOfType<HandManager>().OutlinePlayableCards();
        ResetMagicsUsed();
    }
    /// <summary>
    /// Picks a random magic not used and not in hand, sends its draw event, and parents it under
    /// the first free magic slot.
    /// </summary>
    CardMagic CreateMagicCard(int i = 0)
    {

        CardMagic rMagic = CreateRandomMagic(gm.userPlayer);
        rMagic.SetHandPosition(CalculateInitialCardPosition(i, false));
        GameRecorder.SendDrawCardEv(rMagic.data);
        GameObject emptySlot = GetEmptyMagicSlot();
        Slot magicSlot = emptySlot.GetComponent<Slot>();
        rMagic.gameObject.transform.parent.SetParent(magicSlot.transform);
        rMagic.cardParent = rMagic.gameObject.transform.parent.gameObject;
        magicSlot.SetCard(rMagic.gameObject);

        // Zero the localPosition and set the localScale to 1, otherwise the magic will be offseted
        rMagic.transform.parent.transform.localPosition = Vector3.zero;
        rMagic.transform.parent.transform.localScale = Vector3.one;

        return rMagic;
    }
    /// <summary>
    /// Builds the magic from the replay lineup at index id instead of at random, and sends no draw
    /// event.
    /// </summary>
    CardMagic CreateMagicCardForReplay(int i, int id)
    {

        CardMagic rMagic = CreateMagicFromData(cm.replayUserLineupMagicCards[id], gm.userPlayer);
        rMagic.SetHandPosition(CalculateInitialCardPosition(i, false));

        GameObject emptySlot = GetEmptyMagicSlot();
        Slot magicSlot = emptySlot.GetComponent<Slot>();
        rMagic.gameObject.transform.parent.SetParent(magicSlot.transform);
        rMagic.cardParent = rMagic.gameObject.transform.parent.gameObject;
        magicSlot.SetCard(rMagic.gameObject);

        // Zero the localPosition and set the localScale to 1, otherwise the magic will be offseted
        rMagic.transform.parent.transform.localPosition = Vector3.zero;
        rMagic.transform.parent.transform.localScale = Vector3.one;

        return rMagic;
    }
    /// <summary>
    /// Returns the first slot whose Slot.card is unset, checking slots 1, 2 and 3 in order, or null
    /// when all three hold a card.
    /// </summary>
    public GameObject GetEmptySlot()
    {
        Slot s = null;
        s = cardSlot1.GetComponentInChildren<Slot>();
        if (s.card == null)
            return cardSlot1;

        s = cardSlot2.GetComponentInChildren<Slot>();
        if (s.card == null)
            return cardSlot2;

        s = cardSlot3.GetComponentInChildren<Slot>();
        if (s.card == null)
            return cardSlot3;

        return null;
    }

    /// <summary>
    /// Same search over the two magic slots, returning null when both hold a card.
    /// </summary>
    public GameObject GetEmptyMagicSlot()
    {
        Slot s = null;
        s = magicSlot1.GetComponentInChildren<Slot>();
        if (s.card == null)
            return magicSlot1;

        s = magicSlot2.GetComponentInChildren<Slot>();
        if (s.card == null)
            return magicSlot2;

        return null;
    }

    /// <summary>
    /// Fills positions like DrawCard but waits 0.5 seconds after each card is created, so three
    /// empty positions take 1.5 seconds before the outline pass.
    /// </summary>
    public IEnumerator DrawOneCard()
    {
        for (int i = 0; i < maxCards; i++)
        {
            if (cards[i] == null)
            {
                this.cards[i] = CreateCard(i);
                yield return new WaitForSeconds(0.5f);
            }
        }
        for (int i = 0; i < maxMagicCards; i++)
        {
            if (magicCards[i] == null)
            {
                magicCards[i] = CreateMagicCard(i);
                yield return new WaitForSeconds(0.5f);
            }
        }
        if ((gm.turn < 0))
            FindObjectOfType<HandManager>().DisableOutline();
        else
            FindObjectOfType<HandManager>().OutlinePlayableCards();
        ResetMagicsUsed();
    }
    /// <summary>
    /// Places the replay lineup card at index id into the first empty hand position only, then
    /// stops.
    /// </summary>
    public void DrawCardReplay(int id)
    {
        for (int i = 0; i < maxCards; i++)
        {
            if (cards[i] == null)
            {
                this.cards[i] = CreateCardFromData(cm.replayUserLineupCards[id]);
                break;
            }
        }
    }
    public void DrawMagicCardReplay(int id)
    {
        for (int i = 0; i < maxMagicCards; i++)
        {
            if (magicCards[i] == null)
            {
                magicCards[i] = CreateMagicCardForReplay(i, id);
                break;
            }
        }
    }
    /// <summary>
    /// Removes the first regular card, then the first magic card, whose data id matches; at most
    /// one card goes per call.
    /// </summary>
    public void DestroyCardReplay(int id)
    {
        for (int i = 0; i < maxCards; i++)
        {
            if (cards[i] != null)
            {
                if (cards[i].data.id == id)
                {
                    Destroy(cards[i].cardParent);
                    cards[i] = null;
                    return;
                }
            }
        }
        for (int i = 0; i < maxMagicCards; i++)
        {
            if (magicCards[i] != null)
            {
                if (magicCards[i].data.id == id)
                {
                    Destroy(magicCards[i].cardParent);
                    magicCards[i] = null;
                    return;
                }
            }
        }
    }
    /// <summary>
    /// Destroys each card's parent object and any pop-up, then unsets every slot. Destroy takes
    /// effect only at the end of the frame, so the slots are cleared by hand to let GetEmptySlot
    /// see them as free right away.
    /// </summary>
    public void DestroyAllCards()
    {
        for (int i = 0; i < maxCards; i++)
        {
            if (cards[i] != null)
            {
                if (cards[i].dragging || cards[i].PopUpCard)
                {
                    cards[i].DestroyPopUpCard();
                }
                Destroy(cards[i].cardParent);
                cards[i] = null;
            }
        }
        cardSlot1.GetComponentInChildren<Slot>().card = null;
        cardSlot2.GetComponentInChildren<Slot>().card = null;
        cardSlot3.GetComponentInChildren<Slot>().card = null;
        for (int i = 0; i < maxMagicCards; i++)
        {
            if (magicCards[i] != null)
            {
                Destroy(magicCards[i].cardParent);
                if (magicCards[i].dragging || magicCards[i].PopUpCard)
                {
                    magicCards[i].DestroyPopUpCard();
                }
                magicCards[i] = null;
            }
        }
        magicSlot1.GetComponentInChildren<Slot>().card = null;
        magicSlot2.GetComponentInChildren<Slot>().card = null;
    }
    /// <summary>
    /// Instantiates the prefab under the first free slot and scales it to 1.1, then draws data from
    /// the player.
    /// </summary>
    public Card CreateCard(int i)
    {
        Card c = null;
        GameObject g = null;
        g = Instantiate(cardPrefab, Vector3.zero, Quaternion.identity) as GameObject;

        GameObject emptySlot = GetEmptySlot();
        Slot slot = emptySlot.GetComponent<Slot>();
        g.transform.SetParent(slot.transform);

        c = g.GetComponentInChildren<Card>();
        c.cardParent = g;
        slot.SetCard(c.gameObject);
        g.transform.localPosition = Vector3.zero;
        g.transform.localScale = new Vector3(1.1f, 1.1f, 1.1f);
        // Draws again while the drawn id is already in hand or the player already has it on the
        // field, so the hand holds distinct cards.
        CardData tmp = gm.userPlayer.DrawCard(0);
        //Try getting a different card
        while (IsCardInHand(tmp) || bm.UserHasPlayerOnField(gm.userPlayer, tmp.id))
        {
            tmp = gm.userPlayer.DrawCard(0);
        }
        GameRecorder.SendDrawCardEv(tmp);
        cardsUsed.Add(tmp.id);
        c.Init(gm.userPlayer, tmp);
        return c;
    }
    /// <summary>
    /// Same placement and scale as CreateCard, but uses the given data with no redraw check and
    /// sends no draw event itself.
    /// </summary>
    public Card CreateCardFromData(CardData cd)
    {
        Card c = null;
        GameObject g = null;
        g = Instantiate(cardPrefab, Vector3.zero, Quaternion.identity) as GameObject;

        GameObject emptySlot = GetEmptySlot();
        Slot slot = emptySlot.GetComponent<Slot>();
        g.transform.SetParent(slot.transform);

        c = g.GetComponentInChildren<Card>();
        c.cardParent = g;
        slot.SetCard(c.gameObject);
        g.transform.localPosition = Vector3.zero;
        g.transform.localScale = new Vector3(1.1f, 1.1f, 1.1f);
        cardsUsed.Add(cd.id);
        c.Init(gm.userPlayer, cd);
        return c;
    }
    /// <summary>
    /// Instantiates and initialises a magic card without placing it in a slot; callers do the
    /// parenting.
    /// </summary>
    public CardMagic CreateMagicFromData(CardData cd, Player owner)
    {
        CardMagic m = null;
        GameObject g = null;
        g = Instantiate(magicPrefab, Vector3.zero, Quaternion.identity) as GameObject;
        m = g.GetComponentInChildren<CardMagic>();
        m.cardParent = g;
        m.Init(owner, cd);
        return m;
    }
    /// <summary>
    /// Random.Range with int bounds excludes the upper bound, so indexes run from 0 to Count - 1.
    /// With four lineup magics, two ids in magicsUsed and one in hand, retries continue until the
    /// remaining one is picked.
    /// </summary>
    public CardMagic CreateRandomMagic(Player owner)
    {
        CardMagic c = null;
        int random = Random.Range(0, magicsArray.Count);
        while (IsMagicUsed(magicsTypes[random].id) || IsMagicInHand(magicsTypes[random].id))
        {
            random = Random.Range(0, magicsArray.Count);
        }
        c = CreateMagicFromData(magicsTypes[random], owner);
        return c;
    }

    public void ResetMagicsUsed()
    {
        magicsUsed = new List<int>();
    }

    /// <summary>
    /// Clears magicsUsed, then keeps only the ids in exceptionList as excluded.
    /// </summary>
    public void ResetMagicsWithException(List<int> exceptionList)
    {
        ResetMagicsUsed();
        foreach (int e in exceptionList)
        {
            magicsUsed.Add(e);
        }
    }

    public void AddMagicToUsed(int id)
    {
        magicsUsed.Add(id);
    }
    /// <summary>
    /// Linear search; the list holds ids from one draw round, so it stays short.
    /// </summary>
    public bool IsMagicUsed(int id)
    {
        foreach (int m in magicsUsed)
        {
            if (m == id)
            {
                return true;
            }
        }
        return false;

    }

    /// <summary>
    /// Builds a rival magic at this object's position from its id, with no slot placement and no
    /// cardParent set.
    /// </summary>
    public CardMagic CreateMagicFromIdForRemotePlayer(int id, Player owner)
    {
        GameObject g = null;
        CardMagic m = null;
        g = GameObject.Instantiate(GetMagicPrefab(), this.transform.position, Quaternion.identity) as GameObject;
        CardData cd = GameObject.FindObjectOfType<CollectionManager>().GetRivalMagicById(id);
        m = g.GetComponentInChildren<CardMagic>();
        m.Init(owner, cd);
        return m;
    }
    /// <summary>
    /// Searches both arrays, because a CardMagic can be passed as a Card. It sends a destroy event,
    /// destroys the card's parent, and frees that position, then compacts the regular hand.
    /// </summary>
    public void DestroyCard(Card c)
    {
        for (int i = 0; i < maxCards; i++)
        {
            if (cards[i] != null && cards[i].Equals(c))
            {
                GameRecorder.SendDestroyCardEv(c.data);
                Destroy(c.gameObject.transform.parent.gameObject);
                cards[i] = null;
                break;
            }
        }
        for (int i = 0; i < maxMagicCards; i++)
        {
            if (magicCards[i] != null && magicCards[i].Equals(c))
            {
                GameRecorder.SendDestroyCardEv(c.data);
                Destroy(c.gameObject.transform.parent.gameObject);
                magicCards[i] = null;
                break;
            }
        }
        ReorderHand();
    }

    /// <summary>
    /// Shifts a card left when the position before it is empty. For example, [null, A, B] becomes
    /// [A, null, B] at i = 1 and [A, B, null] at i = 2.
    /// </summary>
    public void ReorderHand()
    {
        for (int i = 1; i < maxCards; i++)
        {
            if (cards[i - 1] == null && cards[i] != null)
            {
                cards[i - 1] = cards[i];
                cards[i - 1].SetHandPosition(CalculateInitialCardPosition(i - 1));
                cards[i - 1].MoveToHand();
                cards[i] = null;
            }
        }
    }
    /// <summary>
    /// On the user's turn, each card is outlined only when current mana covers its cost and
    /// CanBePlayed passes. On any other turn, every outline is turned off.
    /// </summary>
    public void OutlinePlayableCards()
    {
        if (gm.IsPlayerTurn(gm.userPlayer))
        {
            for (int i = 0; i < cards.Length; i++)
            {
                if (cards[i] != null)
                    if (gm.userPlayer.currentMana >= cards[i].GetManaCost() && cards[i].CanBePlayed(gm.userPlayer))
                        cards[i].OutlineSetActive(true);
                    else
                        cards[i].OutlineSetActive(false);
            }
            for (int i = 0; i < magicCards.Length; i++)
            {
                if (magicCards[i] != null)
                    if (gm.userPlayer.currentMana >= magicCards[i].GetManaCost() && magicCards[i].CanBePlayed(gm.userPlayer))
                        magicCards[i].OutlineSetActive(true);
                    else
                        magicCards[i].OutlineSetActive(false);
            }
        }
        else
            DisableOutline();

    }

    /// <summary>
    /// Checks the cards held by both magic slots and the magicCards array, so a magic counts as in
    /// hand if either source has its id.
    /// </summary>
    public bool IsMagicInHand(int id)
    {
        if (magicSlot1.GetComponentInChildren<Slot>() != null)
            if (magicSlot1.GetComponentInChildren<Slot>().card != null)
                if (magicSlot1.GetComponentInChildren<Slot>().card.GetComponent<CardMagic>().data.id == id)
                    return true;
        if (magicSlot2.GetComponentInChildren<Slot>() != null)
            if (magicSlot2.GetComponentInChildren<Slot>().card != null)
                if (magicSlot2.GetComponentInChildren<Slot>().card.GetComponent<CardMagic>().data.id == id)
                    return true;
        for (int i = 0; i < magicCards.Length; i++)
        {
            if (magicCards[i] != null)
                if (magicCards[i].data.id == id)
                    return true;
        }
        return false;
    }
    /// <summary>
    /// Matches by data id, so two different card objects with the same id count as the same card.
    /// </summary>
    public bool IsCardInHand(CardData cd)
    {
        foreach (Card card in cards)
        {
            if (card != null)
                if (card.data.id == cd.id)
                    return true;
        }
        return false;
    }
    /// <summary>
    /// Turns the outline off on every regular and magic card in hand, skipping empty positions.
    /// </summary>
    public void DisableOutline()
    {
        for (int i = 0; i < cards.Length; i++)
        {
            if (cards[i] != null)
            {
                if (cards[i] != null)
                    cards[i].OutlineSetActive(false);
            }
        }
        for (int i = 0; i < magicCards.Length; i++)
        {
            if (magicCards[i] != null)
                magicCards[i].OutlineSetActive(false);
        }
    }
    /// <summary>
    /// Same test as OutlinePlayableCards, but returns true at the first playable card; it always
    /// returns false outside the user's turn.
    /// </summary>
    public bool CanPlayCard()
    {
        if (gm.IsPlayerTurn(gm.userPlayer))
        {
            for (int i = 0; i < cards.Length; i++)
            {
                if (cards[i] != null)
                    if (gm.userPlayer.currentMana >= cards[i].GetManaCost() && cards[i].CanBePlayed(gm.userPlayer))
                        return true;
            }
            for (int i = 0; i < magicCards.Length; i++)
            {
                if (magicCards[i] != null)
                    if (gm.userPlayer.currentMana >= magicCards[i].GetManaCost() && magicCards[i].CanBePlayed(gm.userPlayer))
                        return true;
            }
        }
        return false;
    }
}
