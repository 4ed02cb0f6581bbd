/*
 * Tracks the player tokens placed on one board cell and works out where each should sit, using
 * five child layouts for one to five cards. Start builds the layouts from the case objects'
 * children, and setPlayerToken and RemoveToken keep the token array packed to the front while
 * numCards counts the tokens. GetCardPosition returns the slot a new card should go to; for remote
 * cards it first moves the table positions of later tokens up by one. After a removal,
 * reOrderTable and makeMoves each wait 0.75 seconds, then renumber table positions and move every
 * token to its slot.
 */
using UnityEngine;
using System.Collections;

public class Cell : MonoBehaviour {
	//Cell graphical componentes
	SpriteRenderer rend;
	public Color highlightColor;
	public Color normalColor;
	//Card primary setting

	public Vector3 cardPosition;
	//Player card setting

	public static int numPlayers =BoardManager.maxPlayers; 

	/// <summary>
	/// Holds numPlayers slots; setPlayerToken and RemoveToken keep any null entries after the
	/// tokens.
	/// </summary>
	PlayerToken[] cards;

	public int i,j;
	/// <summary>
	/// Token count, which the position methods limit to 0..4 so that it can index a layout.
	/// </summary>
	int numCards=0;
	public Player owner;
	//Players postions index
	public GameObject case1,case2,case3,case4, case5;
	Vector3[] case1positions,case2positions,case3positions,case4positions, case5positions;
	//Inits cell class
	PlayerToken ptoken;
	void Start () {
		cards = new PlayerToken[numPlayers];
		fillCaseArrays ();
		// Moves the point 0.01 along z, then sets x to the left edge plus 1, using this object's x
		// scale: centre 5 with scale 4 gives 5 - 2 + 1 = 4.
		cardPosition = new Vector3(transform.position.x , transform.position.y ,transform.position.z -0.01f);
		cardPosition.x = cardPosition.x - GetComponent<BoxCollider>().transform.localScale.x/2+1;
		ptoken = GetComponent<PlayerToken> ();
	}
	//Fills 5 position cases array
	public void  fillCaseArrays(){
		case1positions = new Vector3[]{
			case1.transform.GetChild(0).transform.position		
		};
		case2positions = new Vector3[]{
			case2.transform.GetChild(0).transform.position,
			case2.transform.GetChild(1).transform.position,
		};
		case3positions = new Vector3[]{
			case3.transform.GetChild(0).transform.position,
			case3.transform.GetChild(1).transform.position,
			case3.transform.GetChild(2).transform.position
		};
		case4positions = new Vector3[]{
			case4.transform.GetChild(0).transform.position,
			case4.transform.GetChild(1).transform.position,
			case4.transform.GetChild(2).transform.position,
			case4.transform.GetChild(3).transform.position
		};
		case5positions = new Vector3[]{
			case5.transform.GetChild(0).transform.position,
			case5.transform.GetChild(1).transform.position,
			case5.transform.GetChild(2).transform.position,
			case5.transform.GetChild(3).transform.position,
			case5.transform.GetChild(4).transform.position
		};
	}

	public Vector3 GetCardPosition(int tablePosition, PlayerToken token = null){
		if(tablePosition < 0){
			return getUserCardPosition ();
		} else {
			return getRemoteCardPosition (tablePosition);
		}
	}

	/// <summary>
	/// Picks the layout for numCards + 1 cards and returns its last slot, where the next card goes:
	/// with two cards this is case3positions[2].
	/// </summary>
	public Vector3 getUserCardPosition(){
		if(numCards < 0){
			numCards = 0;
		}
		if (numCards > 4) {
			numCards = 4;
		}
		Vector3[] casesPostions = getCorrectCasePositions (numCards);
		Vector3 objective = casesPostions [numCards];
		return objective;
	}

	/// <summary>
	/// With no cards this returns the single slot. Otherwise makeRightMoves frees tablePosition
	/// before the last slot is returned.
	/// </summary>
	public Vector3 getRemoteCardPosition(int tablePosition){
		if(numCards < 0){
			numCards = 0;
		}
		if (numCards > 4) {
			numCards = 4;
		}
		if (numCards > 0) {
			makeRightMoves(tablePosition,getCorrectCasePositions (numCards));
			Vector3[] casesPostions = getCorrectCasePositions (numCards);
			Vector3 objective = casesPostions [numCards];
			return objective;
		}
		return case1positions [0];
	}

	/// <summary>
	/// Works from the top down so no two tokens share a position midway: with three cards and right
	/// 1, position 2 becomes 3, then 1 becomes 2.
	/// </summary>
	public void makeRightMoves(int right, Vector3[] casePositions){
		for (int a = numCards; a > right; a--) {
			ptoken = GetTokenByTablePosition (a-1);
			if (ptoken != null) {
				ptoken.SetTablePosition (a);			
			}
		}
	}

	/// <summary>
	/// RemoveToken lowers numCards before this starts, so a removal uses the layout for numCards
	/// cards. Otherwise it uses the layout for numCards + 1 cards. Tokens are placed in array
	/// order, not by table position.
	/// </summary>
	public IEnumerator makeMoves(bool removing = false){
		if (removing) {
			yield return new WaitForSeconds (0.75f);
		}
		int cardsAux = numCards;
		if (removing) {
			cardsAux = numCards - 1;
		}
		Vector3[] cardsAux2 = getCorrectCasePositions (cardsAux);
		int j = 0;
		for (int a = 0; a < cards.Length; a++) {
			if (cards [a] != null) {
				cards [a].MoveTo (cardsAux2 [j], false, true);
				j++;
			}
		
		}
	}

	public void ResetAllPositions(){
		numCards = 0;
	}
	//Used to remove all tokens references
	public void ClearAllTokens(){		
		cards = new PlayerToken[numPlayers];
	}

	//SEts player token validating if it's full hand
	public void setPlayerToken(PlayerToken p){

		for(i=0;i<cards.Length;i++){
			if(cards[i]==null){
				cards[i]=p;
				numCards++;
				break;
			}
		}
		StackUpPositionArray ();
	}
	//Moves all tokens to the front of the hand array
	public void StackUpPositionArray(){
		PlayerToken[] cardsAux = new PlayerToken[cards.Length];
		int b = 0;
	
		for (i = 0; i < cards.Length; i++) {
			if (cards [i] != null) {
				cardsAux [b] = cards [i];
				cards [i] = null;
				b++;
			}		
		}
		for (i = 0; i < cardsAux.Length; i++) {
			cards [i] = cardsAux [i];		
		}
	}
	public PlayerToken[] GetTokens(){
		return cards;
	}
	//Gets mouse position
	public Vector3 getMousePosition(){
		Vector3 mousePos = Input.mousePosition;
		mousePos.z=10;
		Vector3 objPos = Camera.main.ScreenToWorldPoint (mousePos);
		return objPos;
	}
	public bool isPlayable(){
		return (owner is UserPlayer) && (numCards < numPlayers )	;
	}
	/// <summary>
	/// Packs the array first, then clears every slot equal to t and lowers numCards once for each
	/// match. The gaps left here are closed by reOrderTable after its delay.
	/// </summary>
	public void RemoveToken(PlayerToken t){
		StackUpPositionArray ();
		int a = 0;
		foreach (PlayerToken p in cards) {				
			if (p != null && p.Equals(t)) {				
				cards [a] = null;
				numCards--;			
			}
			a++;
		}
		int pos = t.GetTablePosition ();
		if(numCards > 0){
			StartCoroutine (reOrderTable (pos));
			StartCoroutine (makeMoves (true));
		}	
	}

	/// <summary>
	/// A single remaining token goes to position 0 at the one-card slot. Otherwise table positions
	/// are renumbered in their old order, so positions 0, 2 and 3 become 0, 1 and 2. Only positions
	/// below cards.Length are checked.
	/// </summary>
	public IEnumerator reOrderTable(int tablePosition){
		yield return new WaitForSeconds(0.75f);
		StackUpPositionArray ();
		if (numCards == 1) {
			foreach (PlayerToken p in cards) {				
				if (p != null) {									
					p.SetTablePosition (0);
					p.MoveTo (case1positions [0],false,true);
				}
			}
		}
		else{
			PlayerToken auxToken =null;
			int next = 0;
			for(int i=0; i< cards.Length; i++){
				auxToken=GetTokenByTablePosition(i);
				if(auxToken!=null){
					
					auxToken.SetTablePosition(next);
					next++;
				}
			}

		
		}
	}
	public PlayerToken GetTokenByID(int id){
		foreach (PlayerToken p in cards) {
			
			if (p != null && p.id == id) {
				return p;
			}
		}
		return null;
	}
	public PlayerToken GetTokenByCardDataID(int id){
		foreach (PlayerToken p in cards) {
			if (p != null && p.data.id == id) {
				return p;
			}
		}
		return null;
	}
	public PlayerToken GetTokenByTablePosition(int tablePosition){
		foreach (PlayerToken p in cards) {
			if (p != null && p.GetTablePosition() == tablePosition) {
				return p;
			}
		}
		return null;
	}
	/// <summary>
	/// Compares x exactly against the layout for numCards cards and returns 0 when nothing matches.
	/// With no cards, index -1 selects the four-slot layout.
	/// </summary>
	public int GetTablePositionByPosition(Vector3 pos){

		Vector3[] cardsAux=getCorrectCasePositions(numCards-1);
		for (int i = 0; i < cardsAux.Length; i++) {
			if (pos.x == cardsAux [i].x) {
				return i;
			}
		}
		return 0;
	}
	/// <summary>
	/// Index n gives the layout for n + 1 cards. Any index outside 0..4, negative ones included,
	/// gives the four-slot layout.
	/// </summary>
	public Vector3[] getCorrectCasePositions(int index){
		Vector3[] returnedArray = case5positions;
		switch (index) {
		case 0:
			returnedArray = case1positions;
			break;
		case 1:
			returnedArray = case2positions;
			break;
		case 2:
			returnedArray = case3positions;
			break;
		case 3:			
			returnedArray = case4positions;
			break;
		case 4:			
			returnedArray = case5positions;
			break;
		default:			
			returnedArray = case4positions;
			break;
		}
		return returnedArray;
	}
	/// <summary>
	/// Counts non-null slots directly rather than reading numCards.
	/// </summary>
	public int GetPlayerCount(){
		int count = 0;
		for (int a = 0; a < cards.Length; a++) {
			if (cards [a] != null) {
				count++;
			}		
		}
		return count;
	}
}
