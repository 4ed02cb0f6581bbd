/*
 * Replays actions received for this player on the local board: ordinary cards, magic cards and
 * skills, each identified by ids. Cards are instantiated, initialised, announced through
 * GameEventManager and then played. Skills are resolved from collectionManager and applied to a
 * token, a keeper or a group of targets, depending on their target type. gameManager and bm are
 * cached in Awake, and bm is looked up again if it is still null.
 */
using UnityEngine;

public class UserPlayer : Player {

	public HandManager hand;
	private GameManager gameManager;
	public GameObject cardPrefab;
	private BoardManager bm;
	public override void DestroyCard (Card c)
	{
		hand.DestroyCard(c);
	}

	void Awake ()
	{
		gameManager = GameObject.FindObjectOfType<GameManager>();
		bm = GameObject.FindObjectOfType<BoardManager> ();
	}

	public void PlayCardRemotely(CardData cd, int tablePosition)
	{
		GameObject obj = Instantiate(cardPrefab, transform.position, Quaternion.identity) as GameObject;
		obj.transform.SetParent(gameObject.transform);
		Card c = obj.GetComponentInChildren<Card>();
		Cell userCell = gameManager.board.getUserCell();
		c.Init(this, cd);
		c.DoStart();
		// The event is raised before PlayCard runs; afterwards the card is removed from the hand
		// and its object destroyed.
		GameEventManager.PlayCardEvent(c, userCell,null,false);
		c.PlayCard(c, userCell, tablePosition);
		GameObject.FindObjectOfType<HandManager>().DestroyCard(c);
		if (c != null) {
			GameObject.DestroyObject (c.gameObject);
		}
	}

	public void PlayCardMagicRemotely(int id, int targetId)
	{
		CardMagic c = GameObject.FindObjectOfType<HandManager>().CreateMagicFromData(collectionManager.GetMagicById(id), this);
		PlayerToken target = null;
		Cell userCell = null;
		// A failed token lookup is swallowed, leaving target null so that the magic is played
		// without a target; userCell stays null throughout.
		try{
			if(bm == null){
				bm = GameObject.FindObjectOfType<BoardManager>();	
			}
			target = bm.GetTokenById(targetId);
		}catch{

		}
		GameEventManager.PlayCardEvent(c, userCell, target,false);
		c.Play(target, false);
	}

	public void PlaySkillRemotely(int id, int targetId)
	{
		Skill skillToApply = null;
		if(bm == null){
			bm = GameObject.FindObjectOfType<BoardManager>();	
		}
		PlayerToken originToken = bm.GetTokenByCardDataId(gameManager.userPlayer, id);

		// Tries the id first as a player card and then as a magic card; a lookup that throws is
		// ignored and leaves skillToApply as it was.
		try{
			if( collectionManager.GetPlayerById(id) != null ){
				skillToApply = collectionManager.GetPlayerById(id).skill;	
			}
		}catch{
			
		}

		try{
			if(skillToApply == null){
				if( collectionManager.GetMagicById(id) != null ){
					skillToApply = collectionManager.GetMagicById(id).skill;
				}
			}
		}catch{
			
		}

		

		PlayerToken target = null;
		try{
			target = bm.GetTokenById(targetId);
		}catch(System.Exception e){
			Debug.Log("Error getting target: " + e);
		}
		
		if (target != null)
		{
			skillToApply.ApplyEffects(target);
			target.UpdateInterfaceData();
			
			// No skill-played event is raised when the origin token was not found, or when a token
			// targets itself (id equals targetId).
			if(originToken != null &&  id != targetId)
			{
				GameEventManager.SkillPlayedEvent(originToken.transform.position, target.transform.position,skillToApply.GetSkillColor());
			}
		}
		else
		{
			// Without a token target, the skill's target type decides: a keeper is affected only
			// if CanApplyAnyEffect allows it, and group skills go to GetMultipleTargets.
			if (skillToApply.target == TargetType.EnemyKeeper)
			{					
				if (skillToApply.CanApplyAnyEffect(gameManager.remoteKeeper))
				{
					skillToApply.ApplyEffects(gameManager.remoteKeeper);
					gameManager.remoteKeeper.UpdateInterfaceData();	
					if(originToken != null)
					{
						GameEventManager.SkillPlayedEvent(originToken.transform.position, gameManager.remoteKeeper.transform.position,skillToApply.GetSkillColor());
					}
				}
			}
			
			if (skillToApply.target == TargetType.FriendlyKeeper)
			{
				if (skillToApply.CanApplyAnyEffect(gameManager.userKeeper))
				{
					
					skillToApply.ApplyEffects(gameManager.userKeeper);
					gameManager.userKeeper.UpdateInterfaceData();	
					if(originToken != null)
					{
						GameEventManager.SkillPlayedEvent(originToken.transform.position, gameManager.userKeeper.transform.position,skillToApply.GetSkillColor());
					}
				}
			}
			
			if (skillToApply.target == TargetType.AllEnemy || skillToApply.target == TargetType.AllFriendly)
			{
				if(bm.GetTokenById(id) != null){
					Debug.Log (bm.GetTokenById(id).data.name);
				}
				
				//activar magia
				skillToApply.ApplyEffects(skillToApply.GetMultipleTargets(bm, false),bm.GetTokenByCardDataId(this, id), false);
			}
			
			
		}
	}
}
