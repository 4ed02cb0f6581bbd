/*
 * Builds a swipeable carousel of one card's levels from JSON, one CardData per level, showing
 * left, center and right slots around the current index with one dot per level and a level label.
 * Init parses the data, picks the player or magic prefab from the first card and starts at the
 * user's current level. MoveLeft and MoveRight shift the index by one and start a coroutine that
 * reloads the slots, adds an off-screen card, slides everything one slot over, then refreshes the
 * buttons, dots and labels. The moving flag stops a second move from starting during a slide, and
 * Close tears down the views and the swipe subscriptions.
 */
using UnityEngine;
using System.Collections;
using SimpleJSON;
using System.Collections.Generic;
using TMPro;
using AssemblyCSharp;
using UnityEngine.UI;

public class ProgressionCarousel : MonoBehaviour {

	public Transform leftleftPos;
	public Transform leftPos;
	public Transform centerPos;
	public Transform rightPos;
	public Transform rightrightPos;
	public Transform dotsHolder;

	/// <summary>
	/// Live slot views; left and right can be null at the ends of the list, and leftleft and
	/// rightright exist only during a slide.
	/// </summary>
	protected GameObject leftleft;
	protected GameObject left;
	protected GameObject center;
	protected GameObject right;
	protected GameObject rightright;
	public GameObject cardPrefab;
	public GameObject magicCardPrefab;
	public GameObject dotPrefab;
	/// <summary>
	/// Position in cards of the card shown in the center slot.
	/// </summary>
	private int index;
	public GameObject leftButton;
	public GameObject rightButton;
	public Color green;
	public Color white;
	public Color grey;
	/// <summary>
	/// Zero-based index of the user's current level, the last level drawn as reached.
	/// </summary>
	private int startingIndex;
	public TextMeshProUGUI levelText;
	public Sprite greenLevel;
	public Sprite greyLevel;
	public Image levelLabelBg;
	public GameObject holder;
	protected GameObject correctPrefab;


	public List<CardData> cards = new List<CardData>();
	/// <summary>
	/// Scale applied to magic card views, which are shrunk to 0.4 in every slot.
	/// </summary>
	private Vector3 magicSizeVector = new Vector3 (0.4f, 0.4f, 0.4f);
	/// <summary>
	/// Length of one slide in seconds.
	/// </summary>
	protected float animDuration = 0.15f;
	public bool moving;

	void OnRightSwipe(){
		MoveRight();
	}

	void OnLeftSwipe(){
		MoveLeft();
	}

	public void Init(JSONNode data, CardType type){
		// Swipe handlers are added here and removed in Close, so each Init needs a matching Close
		// or a swipe would trigger two moves.
		HomeEventManager.RightSwipe += OnRightSwipe;
		HomeEventManager.LeftSwipe += OnLeftSwipe;
		if(type == CardType.Player){
			BuildPlayerData(data);
		}
		else{
			BuildMagicCardData(data);
		}
		// With no cards, the method returns after subscribing and the holder stays hidden.
		if(cards == null || cards.Count <= 0)
			return;
		SetCorrectprefab();
		holder.SetActive(true);
		// A user at level 3 gets startingIndex 2, so the center shows cards[2].
		startingIndex = GetStartingIndex();
		center = Instantiate(correctPrefab, centerPos) as GameObject;
		center.transform.localScale = Vector3.one;
		center.transform.localPosition = Vector3.zero;
		// The component the prefab carries decides how the view is initialized; magic views also
		// get the smaller scale.
		if(center.GetComponent<MulliganCard>() != null)
			center.GetComponent<MulliganCard>().Init(cards[startingIndex]);
		else{
			center.GetComponent<MulliganMagicCard>().Init(cards[startingIndex]);
			center.transform.localScale = magicSizeVector;
		}
		// Side slots are created only when a neighbor exists; for example, startingIndex 0 leaves
		// left null.
		if(startingIndex - 1 >= 0){
			left = Instantiate(correctPrefab, leftPos) as GameObject;
			left.transform.localScale = Vector3.one;
			left.transform.localPosition = Vector3.zero;
			if(left.GetComponent<MulliganCard>() != null)
				left.GetComponent<MulliganCard>().Init(cards[startingIndex - 1]);
			else{
				left.GetComponent<MulliganMagicCard>().Init(cards[startingIndex - 1]);
				left.transform.localScale = magicSizeVector;
			}
		}
		if(startingIndex + 1 < cards.Count){
			right = Instantiate(correctPrefab, rightPos) as GameObject;
			right.transform.localScale = Vector3.one;
			right.transform.localPosition = Vector3.zero;
			if(right.GetComponent<MulliganCard>() != null)
				right.GetComponent<MulliganCard>().Init(cards[startingIndex + 1]);
			else{
				right.GetComponent<MulliganMagicCard>().Init(cards[startingIndex + 1]);
				right.transform.localScale = magicSizeVector;
			}
		}
		index = startingIndex;
		SetButtons();
		SpawnDots();
		SetDotColors();
		SetLevelText();
		SetLevelBgColor();
	}

	/// <summary>
	/// Looks up the user's copy of the first card by id in the CollectionManager and turns its
	/// 1-based level into a 0-based index.
	/// </summary>
	public int GetStartingIndex(){
		CollectionManager cm = FindObjectOfType<CollectionManager>();
		if(cards.Count > 0){
			if(cards[0].isPlayer){
				return cm.GetPlayerById(cards[0].id).lvl - 1;
			}
			else{
				return cm.GetMagicById(cards[0].id).lvl - 1;
			}
		}
		else{
			return 0;
		}
	}

	public void SetCorrectprefab(){
		if(cards.Count > 0){
			if(cards[0].isPlayer){
				correctPrefab = cardPrefab;
			}
			else{
				correctPrefab = magicCardPrefab;
			}
		}
	}

	/// <summary>
	/// Turns each JSON entry into a CardData. loan and inUse stay false, owned is set for any owned
	/// count above zero, and status is set only when the status value is exactly 1. A non-empty
	/// next_level object produces a nested CardData for the following level. The skill is bound to
	/// its card after the card exists, and int.Parse throws a FormatException on any non-numeric
	/// field.
	/// </summary>
	public void BuildPlayerData(JSONNode data){
		for(int n = 0; n < data.Count ; n++){
			JSONNode c = data[n];
			bool loan = false;
			bool inUse = false;
			bool status = false;
			bool owned = false;
			if(int.Parse(c["owned"].Value) > 0){
				owned = true;
			}
			if(int.Parse(c["status"].Value) == 1){
				status = true;
			}
			Skill skill = null; 
			if(c["skills"].Count > 0){
				skill = new Skill(c["skills"]);
			}
			CardData nextLevel = null;
			if(c["next_level"].Count > 0){
				Skill nextSkill = null;
				if(c["next_level"]["skills"].Count > 0){
					nextSkill = new Skill(c["next_level"]["skills"]);
				}
				nextLevel = new CardData(int.Parse(c["id"].Value), int.Parse(c["next_level"]["mana"].Value), int.Parse(c["next_level"]["rarity"].Value), int.Parse(c["next_level"]["attack"].Value), int.Parse(c["next_level"]["defense"].Value), loan, inUse, c["next_level"]["name"].Value, c["next_level"]["team"].Value, owned, status, int.Parse(c["next_level"]["level"].Value), int.Parse(c["contador"].Value), c["next_level"]["desc"].Value, 0, 0, 0, 0, 0, c["skills_desc"].Value, null, nextSkill);
			}
			CardData card = new CardData(int.Parse(c["id"].Value), int.Parse(c["mana"].Value), int.Parse(c["rarity"].Value), int.Parse(c["attack"].Value), int.Parse(c["defense"].Value), loan, inUse, c["name"].Value, c["team"].Value, owned, status, int.Parse(c["level"].Value), int.Parse(c["contador"].Value), c["desc"].Value, 0, int.Parse(c["upgradeCost"].Value), int.Parse(c["upgradeCardsReq"].Value), int.Parse(c["upgradeExp"].Value), int.Parse(c["unlock_level"].Value), c["skills_desc"].Value, nextLevel, skill);
			if(skill != null){
				skill.SetHolder(card);
			}
			cards.Add(card);
		}
	}

	/// <summary>
	/// Works like BuildPlayerData but for magic cards: the id comes from id_card, status 1 marks
	/// the card as in use, and every card gets MagicType.AreaHealMagic. The next level reuses the
	/// current entry's upgrade, contador and unlock values.
	/// </summary>
	public void BuildMagicCardData(JSONNode data){
		for(int n = 0; n < data.Count ; n++){
			JSONNode c = data[n];
			bool inUse = false;
			bool owned = false;
			if(int.Parse(c["owned"].Value) > 0){
				owned = true;
			}
			if(int.Parse(c["status"].Value) == 1){
				inUse = true;
			}
			Skill skill = null; 
			if(c["skills"].Count > 0){
				skill = new Skill(c["skills"]);
			}
			else{
				skill = null;
			}
			CardData nextLevel = null;
			if(c["next_level"].Count > 0){
				Skill nextSkill = null;
				if(c["next_level"]["skills"].Count > 0){
					nextSkill = new Skill(c["next_level"]["skills"]);
				}
				nextLevel = new CardData(int.Parse(c["next_level"]["id_card"].Value), int.Parse(c["next_level"]["mana"].Value), int.Parse(c["next_level"]["rarity"].Value), c["next_level"]["desc"].Value, c["next_level"]["name"].Value, owned, inUse, int.Parse(c["next_level"]["level"].Value), int.Parse(c["contador"].Value), MagicType.AreaHealMagic, int.Parse(c["upgradeCost"].Value), int.Parse(c["upgradeCardsReq"].Value), int.Parse(c["upgradeExp"].Value), 0, int.Parse(c["unlock_level"].Value), nextSkill, null);
			}
			CardData card = new CardData(int.Parse(c["id_card"].Value), int.Parse(c["mana"].Value), int.Parse(c["rarity"].Value), c["desc"].Value, c["name"].Value, owned, inUse, int.Parse(c["level"].Value), int.Parse(c["contador"].Value), MagicType.AreaHealMagic, int.Parse(c["upgradeCost"].Value), int.Parse(c["upgradeCardsReq"].Value), int.Parse(c["upgradeExp"].Value), 0, int.Parse(c["unlock_level"].Value), skill, nextLevel);
			if(skill != null){
				skill.SetHolder(card);
			}
			cards.Add(card);
		}
	}

	/// <summary>
	/// Dots are added in list order, so dot n stands for cards[n].
	/// </summary>
	public void SpawnDots(){
		for(int n = 0 ; n < cards.Count ; n++){
			GameObject g = Instantiate(dotPrefab, dotsHolder) as GameObject;
			g.transform.localScale = Vector3.one;
			g.transform.localPosition = Vector3.zero;
		}
	}

	/// <summary>
	/// Dots up to startingIndex are green, later dots are grey, and the dot at index turns white,
	/// overriding both. For example, startingIndex 2 and index 4 with five dots gives green, green,
	/// green, grey, white.
	/// </summary>
	public void SetDotColors(){
		Image[] imgs = dotsHolder.GetComponentsInChildren<Image>();
		for(int n = 0 ; n < imgs.Length ; n++){
			if(n <= startingIndex){
				imgs[n].color = green;
			}
			if(n > startingIndex){
				imgs[n].color = grey;
			}
			if(n == index){
				imgs[n].color = white;
			}
		}
	}

	public void SetLevelBgColor(){
		// The label background is green while the viewed level is at or below the user's level.
		if(index <= startingIndex){
			levelLabelBg.sprite = greenLevel;
		}
		else{
			levelLabelBg.sprite = greyLevel;
		}
	}

	/// <summary>
	/// Moves to the next level (index + 1) while the content slides left. The right button's active
	/// state acts as the bound, so nothing happens on the last card.
	/// </summary>
	public void MoveLeft(){
		if(moving)
			return;
		moving = true;
		if(!GameObjectExtensions.GetActive(rightButton)){
			moving = false;
			return;
		}
		index += 1;
		StartCoroutine(MovingLeft());
	}

	/// <summary>
	/// Every slot is first loaded with the card it shows after the move, then slid in from the slot
	/// it occupied before. The new leftleft view carries cards[index - 2], the card leaving the
	/// screen, and is hidden when there is none.
	/// </summary>
	public IEnumerator MovingLeft(){
		leftleft = Instantiate(correctPrefab, leftleftPos) as GameObject;
		if(index > 1){
			if(leftleft.GetComponent<MulliganCard>() != null)
				leftleft.GetComponent<MulliganCard>().Init(cards[index - 2]);
			else{
				leftleft.GetComponent<MulliganMagicCard>().Init(cards[index - 2]);
				leftleft.transform.localScale = magicSizeVector;
			}
		}
		else{
			leftleft.SetActive(false);
		}
		if(index + 1 < cards.Count){
			if(right == null){
				right = Instantiate(correctPrefab, rightPos) as GameObject;
				right.transform.localScale = Vector3.one;
				right.transform.localPosition = Vector3.zero;
			}
			if(right.GetComponent<MulliganCard>() != null){
				right.GetComponent<MulliganCard>().Init(cards[index + 1]);
				right.transform.localScale = magicSizeVector;
			}
			else{
				right.GetComponent<MulliganMagicCard>().Init(cards[index + 1]);
				right.transform.localScale = magicSizeVector;
			}
		}
		else{
			right.SetActive(false);
		}
		if(center.GetComponent<MulliganCard>() != null)
			center.GetComponent<MulliganCard>().Init(cards[index]);
		else{
			center.GetComponent<MulliganMagicCard>().Init(cards[index]);
			center.transform.localScale = magicSizeVector;
		}
		if(index - 1 >= 0){
			if(left == null){
				left = Instantiate(correctPrefab, leftPos) as GameObject;
				left.transform.localScale = Vector3.one;
				left.transform.localPosition = Vector3.zero;
			}
			if(left.GetComponent<MulliganCard>() != null)
				left.GetComponent<MulliganCard>().Init(cards[index - 1]);
			else{
				left.GetComponent<MulliganMagicCard>().Init(cards[index - 1]);
				left.transform.localScale = magicSizeVector;
			}
		}
		else{
			left.SetActive(false);
		}
		// Each frame sets positions and scales from the elapsed share of animDuration.
		// Vector3.Lerp clamps that share at 1, so the last frame lands exactly on the targets;
		// with 0.15 seconds, views are halfway after 0.075 seconds.
		bool finish = false;
		float completed = 0f;
		float timeStart = Time.time;
		// All scales are multiples of the left view's current scale and end at that value.
		Vector3 scaleVec = left.transform.localScale;
		while(!finish){
			completed = Time.time - timeStart;
			//lerping card position
			left.transform.position = Vector3.Lerp(centerPos.position, leftPos.position, completed / animDuration);
			center.transform.position = Vector3.Lerp(rightPos.position, centerPos.position, completed / animDuration);
			right.transform.position = Vector3.Lerp(rightrightPos.position, rightPos.position, completed / animDuration);
			leftleft.transform.position = Vector3.Lerp(leftPos.position, leftleftPos.position, completed / animDuration);
			//lerping scale
			left.transform.localScale = Vector3.Lerp(scaleVec * 1.3333334F, scaleVec, completed / animDuration);
			center.transform.localScale = Vector3.Lerp(scaleVec * .75F, scaleVec, completed / animDuration);
			right.transform.localScale = Vector3.Lerp(scaleVec * .75F, scaleVec, completed / animDuration);
			leftleft.transform.localScale = Vector3.Lerp(scaleVec * 1.5F, scaleVec, completed / animDuration);
			if(completed >= animDuration)
				finish = true;
			yield return new WaitForEndOfFrame();
		}
		// The off-screen view exists only for the slide. When no card follows the new index, the
		// right view is destroyed as well.
		Destroy(leftleft.gameObject);
		if(index + 1 >= cards.Count){
			Destroy(right.gameObject);
		}
		SetButtons();
		SetDotColors();
		SetLevelText();
		SetLevelBgColor();
		moving = false;
	}

	/// <summary>
	/// Moves to the previous level (index - 1), bounded by the left button, which is hidden at
	/// index 0.
	/// </summary>
	public void MoveRight(){
		if(moving)
			return;
		moving = true;
		if(!GameObjectExtensions.GetActive(leftButton)){
			moving = false;
			return;
		}
		index -= 1;
		StartCoroutine(MovingRight());
	}

	/// <summary>
	/// Mirrors MovingLeft: rightright carries cards[index + 2], the card sliding off to the right,
	/// and is hidden when index is within two places of the end. cards[index + 1] always exists
	/// here, because it is the index held before the decrease.
	/// </summary>
	public IEnumerator MovingRight(){
		rightright = Instantiate(correctPrefab, rightrightPos) as GameObject;
		if(index < cards.Count - 2){
			if(rightright.GetComponent<MulliganCard>() != null)
				rightright.GetComponent<MulliganCard>().Init(cards[index + 2]);
			else{
				rightright.GetComponent<MulliganMagicCard>().Init(cards[index + 2]);
				rightright.transform.localScale = magicSizeVector;
			}
		}
		else{
			rightright.SetActive(false);
		}
		if(right == null){
			right = Instantiate(correctPrefab, rightPos) as GameObject;
			right.transform.localScale = Vector3.one;
			right.transform.localPosition = Vector3.zero;
		}
		if(right.GetComponent<MulliganCard>() != null)
			right.GetComponent<MulliganCard>().Init(cards[index + 1]);
		else{
			right.GetComponent<MulliganMagicCard>().Init(cards[index + 1]);
			right.transform.localScale = magicSizeVector;
		}
		if(center.GetComponent<MulliganCard>() != null)
			center.GetComponent<MulliganCard>().Init(cards[index]);
		else{
			center.GetComponent<MulliganMagicCard>().Init(cards[index]);
			center.transform.localScale = magicSizeVector;
		}
		if(index - 1 >= 0){
			if(left.GetComponent<MulliganCard>() != null)
				left.GetComponent<MulliganCard>().Init(cards[index - 1]);
			else{
				left.GetComponent<MulliganMagicCard>().Init(cards[index - 1]);
				left.transform.localScale = magicSizeVector;
			}
		}
		else if(index - 1 < 0){
			left.SetActive(false);
		}
		bool finish = false;
		float completed = 0f;
		float timeStart = Time.time;
		Vector3 scaleVec = right.transform.localScale;
		while(!finish){
			completed = Time.time - timeStart;
			//lerping card position
			left.transform.position = Vector3.Lerp(leftleftPos.position, leftPos.position, completed / animDuration);
			center.transform.position = Vector3.Lerp(leftPos.position, centerPos.position, completed / animDuration);
			right.transform.position = Vector3.Lerp(centerPos.position, rightPos.position, completed / animDuration);
			rightright.transform.position = Vector3.Lerp(rightPos.position, rightrightPos.position,  completed / animDuration);
			//lerping scale
			left.transform.localScale = Vector3.Lerp(scaleVec * .6666667F, scaleVec, completed / animDuration);
			center.transform.localScale = Vector3.Lerp(scaleVec * .75F, scaleVec, completed / animDuration);
			right.transform.localScale = Vector3.Lerp(scaleVec * 1.3333334F, scaleVec, completed / animDuration);
			rightright.transform.localScale = Vector3.Lerp(scaleVec * 1.5F, scaleVec, completed / animDuration);
			if(completed >= animDuration)
				finish = true;
			yield return new WaitForEndOfFrame();
		}
		Destroy(rightright.gameObject);
		// At index 0 there is no card to the left, so the left view is destroyed after the slide.
		if(index - 1 < 0){
			Destroy(left.gameObject);
		}
		SetButtons();
		SetDotColors();
		SetLevelText();
		SetLevelBgColor();
		moving = false;
	}

	public void SetButtons(){
		// The left arrow is hidden on the first card and the right arrow on the last; MoveLeft and
		// MoveRight read these states as their bounds.
		leftButton.SetActive(!(index == 0));
		rightButton.SetActive(!(index + 1 >= cards.Count));
	}

	public void SetLevelText(){
		// Shows the 1-based level; index 2 gives "LEVEL 3" with the fallback word.
		levelText.text = I18NDictionary.Get("info", "user_level", "Level").ToUpper() +  " " + (index + 1);
	}

	public void Close(){
		// Stopping coroutines first keeps a running slide from touching views that are being
		// destroyed. Resetting moving lets the next Init move again.
		StopAllCoroutines();
		moving = false;
		if(leftleft != null)
			Destroy(leftleft);
		if(rightright != null)
			Destroy(rightright);
		ClearPrevious();
		holder.SetActive(false);
		HomeEventManager.RightSwipe -= OnRightSwipe;
		HomeEventManager.LeftSwipe -= OnLeftSwipe;
	}

	public void ClearPrevious(){
		// Each dot is found through its Image and destroyed; the slot views go too, and the card
		// list is emptied so a later Init starts fresh.
		Image[] imgs = dotsHolder.GetComponentsInChildren<Image>();
		for(int n = 0 ; n < imgs.Length ; n++){
			Destroy(imgs[n].gameObject);
		}
		if(right != null)
			Destroy(right.gameObject);
		if(center != null)
			Destroy(center.gameObject);
		if(left != null)
			Destroy(left.gameObject);
		cards.Clear();
	}
}
