/*
 * Holds a goalkeeper's health, shown as one or two digit sprites, along with its jersey, face and
 * particle outline. InitWithData sets the current, maximum, original and initial values from
 * KeeperData. ReceiveDamage lowers health and raises a damage event. When health reaches zero it
 * refills health and the opposing player scores one point. The start of the second half, received
 * through a GameEventManager subscription, restores the initial values and redraws the digits.
 */
using UnityEngine;

public class Keeper : MonoBehaviour {
	public int initialMaxHp;
	int hp;
	public int maxHp;
	int originalhp;
	
	public Player owner;
	
	public GameObject outlineObj;
	public Gradient targetableColor;
	public Gradient selectedEnemyColor;
	public Gradient selectedFriendlyColor;

	public SpriteRenderer defense;
	public SpriteRenderer defense_1;
	public SpriteRenderer defense_2;
	public SpriteRenderer face;
	public SpriteRenderer shirt;

	protected bool isBlocked=false;
	public int id;

	private float userIPadY=-22.7f;
	private float rivalIPadY=39.3f;

	/// <summary>
	/// Subscribing here and removing the handler in OnDisable means only enabled keepers react to
	/// the second half.
	/// </summary>
	void OnEnable(){
		GameEventManager.SecondHalfStart += OnSecondHalfStart;
	}

	void OnDisable(){
		GameEventManager.SecondHalfStart -= OnSecondHalfStart;
	}

	void OnSecondHalfStart(){		
		RestartHP ();
	}
	public void SetBlocked(bool blocked=true){
		isBlocked = blocked;
	}
	public bool IsBlocked(){
		return isBlocked;
	}
	/// <summary>
	/// On iPad the keeper's y is set to a fixed value for its side. The jersey comes from Resources
	/// by owner, and the face comes from id.
	/// </summary>
	void Start(){
		if (CameraRatio.isIpad ()) {
			if (owner is UserPlayer) {
				transform.position = new Vector3 (transform.position.x,userIPadY,transform.position.z);
			} else {
				transform.position = new Vector3 (transform.position.x,rivalIPadY,transform.position.z);
			}
		}
		string imgRoute=string.Empty;
		if(owner is UserPlayer){
			imgRoute = "jersey_gk_home";
		}else{			
			imgRoute = "jersey_gk_away";
		}
		Sprite newImg = Resources.Load<Sprite>("PlayerImages/"+imgRoute);
		shirt.sprite = newImg;
		LoadKeeperFace();
	}

	private void LoadKeeperFace(){
		face.sprite = CardImageHelper.GetKeeperSprite (id);
	}
	
	/// <summary>
	/// Copies defense into all four health fields and raises an id of zero or less to 1. When the
	/// resulting hp is exactly 5, the same setup repeats using User.keeper instead of data.
	/// </summary>
	public void InitWithData(KeeperData data){
		if (data != null) {
			hp = data.defense;
			maxHp = hp;
			originalhp = hp;
			initialMaxHp = hp;
			this.id = data.id;
			if(this.id <= 0){
				this.id = 1;
			}
			UpdateInterfaceData ();
		}
		if(hp == 5){
			data = User.keeper;
			hp = data.defense;
			maxHp = hp;
			originalhp = hp;
			initialMaxHp = hp;
			this.id = data.id;
			if(this.id <= 0){
				this.id = 1;
			}
			UpdateInterfaceData ();
		}
	}

	/// <summary>
	/// Clears all three digit renderers, then draws hp as one digit, or as tens and units at or
	/// above 10. Full health is drawn in normal colour, health below maxHp in red, and health above
	/// originalhp in green. Any other case leaves the renderer empty. For example, 12 at full
	/// health draws 1 and 2.
	/// </summary>
	private void SetNumbersTextures(){
		defense.sprite = null;
		defense_1.sprite = null;
		defense_2.sprite = null;
		try{
			if(hp < 10){
				if(hp == maxHp && maxHp == originalhp){
					defense.sprite = NumberSpritesHelper.GetNumberSprite (hp);
				}else if(hp < maxHp){
					defense.sprite = NumberSpritesHelper.GetRedNumberSprite (hp);
				}else if(hp > originalhp){
					defense.sprite = NumberSpritesHelper.GetGreenNumberSprite (hp);
				}
			}else{
				if(hp == maxHp && maxHp == originalhp){
					defense_1.sprite = NumberSpritesHelper.GetNumberSprite (hp / 10);
				}else if(hp < maxHp){
					defense_1.sprite = NumberSpritesHelper.GetRedNumberSprite (hp / 10);
				}else if(hp > originalhp){
					defense_1.sprite = NumberSpritesHelper.GetGreenNumberSprite (hp / 10);
				}
				if(hp == maxHp && maxHp == originalhp){
					defense_2.sprite = NumberSpritesHelper.GetNumberSprite (hp % 10);
				}else if(hp < maxHp){
					defense_2.sprite = NumberSpritesHelper.GetRedNumberSprite (hp % 10);
				}else if(hp > originalhp){
					defense_2.sprite = NumberSpritesHelper.GetGreenNumberSprite (hp % 10);
				}
			}
		}
		catch(System.Exception e){
			Debug.Log(e.ToString());
		}
	}

	public void UpdateInterfaceData(){		
		SetNumbersTextures ();
		LoadKeeperFace ();
	}
	
	/// <summary>
	/// Lowers health through TakeDamage, so the damage event fires before the check. At zero or
	/// below, all values return to initialMaxHp and the point goes to the opponent of this keeper's
	/// owner.
	/// </summary>
	public void ReceiveDamage(int qty){
		TakeDamage (qty);
		
		if (hp <= 0) {			
			hp = initialMaxHp;			
			maxHp = initialMaxHp;
			originalhp = initialMaxHp;
			if (owner is UserPlayer) {
				FindObjectOfType<GameManager> ().remotePlayer.ScorePoint (1);
			} else {
				FindObjectOfType<GameManager> ().userPlayer.ScorePoint (1);
			}
		}
	}
	
	/// <summary>
	/// Health is capped at maxHp, so healing never raises it above the current maximum.
	/// </summary>
	public void HealDamage(int qty){
		hp += qty;
		if (hp > maxHp) {
			hp = maxHp;
		}
	}
	
	/// <summary>
	/// Restores the values, raises the reset event, then redraws the digits.
	/// </summary>
	public void RestartHP(){
		maxHp = initialMaxHp;
		originalhp = initialMaxHp;		
		hp = maxHp;
		GameEventManager.KeeperResetEvent (this);
		UpdateInterfaceData ();
	}
	
	/// <summary>
	/// The colour is set only when enabling: friendly for the user's keeper, enemy otherwise.
	/// Disabling only hides the outline.
	/// </summary>
	public void SetOutlineActive(bool active = true){	
		if (active) {
			ParticleSystem effect = outlineObj.GetComponent<ParticleSystem> ();
			var col = effect.colorOverLifetime;
			if (owner is UserPlayer) {				
				col.color = new ParticleSystem.MinMaxGradient (selectedFriendlyColor);				
			} else {				
				col.color = new ParticleSystem.MinMaxGradient (selectedEnemyColor);				
			}	
		}		
		outlineObj.SetActive (active);	
	}
	
	/// <summary>
	/// Same as SetOutlineActive, but it uses the targetable colour whatever the owner.
	/// </summary>
	public void SetTargetableOutlineActive(bool active = true){	
		if (active) {
			ParticleSystem effect = outlineObj.GetComponent<ParticleSystem> ();
			var col = effect.colorOverLifetime;
			col.color = new ParticleSystem.MinMaxGradient (targetableColor);		
		}		
		outlineObj.SetActive (active);	
	}	

	void TakeDamage(int dmg){
		hp -= dmg;
		GameEventManager.DamageToKeeperEvent (this, dmg);		
	}
	public int GetHealth(){
		return hp;
	}
}
