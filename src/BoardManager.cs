/*
 * Handles board input and combat for a card game: on each frame after the game starts, it casts a
 * ray from the pointer and runs the token drag-to-attack flow. A press selects a user token that
 * can attack and marks the rival token or keeper under the pointer. The release resolves a fight
 * against that token or keeper, then clears the selection and refreshes outlines. It also spawns
 * tokens for played cards into the user or rival cell. When a user token spawns with a skill, the
 * skill either applies after a delay or enters a target-selection mode flagged by
 * tokenSkillToSelect, which suspends the drag flow until PlaySkill or a timeout or turn end
 * resolves it. State shared across these paths is selectedToken, secondToken, selectedKeeper,
 * skillToTarget and the static tokenIsSelected and tokenSkillToSelect flags. Event handlers are
 * attached in OnEnable and detached in OnDisable.
 */
using System.Collections;
using System;
using UnityEngine;

public class BoardManager : MonoBehaviour
{
		/// <summary>
		/// Cell the pointer last hit, or the cell passed to PlayCard. CanPlayCard, SpawnToken and
		/// PlayMagic read it, so it must be set before a non-replay token spawns.
		/// </summary>
		private Cell selectedCell;
		/// <summary>
		/// User token being dragged as an attacker, or the token whose skill is waiting for a
		/// target. It is cleared on release, on timeout and at turn end.
		/// </summary>
		public PlayerToken selectedToken;
		/// <summary>
		/// Rival keeper under the pointer while a token is selected and CanAttackKeeper allows it.
		/// CheckForFightAgainstKeeper uses it on release.
		/// </summary>
		private Keeper selectedKeeper;
		public static int maxPlayers = 4;
		public GameObject tokenPrefab;
		public GameObject tokenEnemyPrefab;
		public GameManager gameManager;
		public GameObject boardRivalBorder;
		public GameObject boardUserBorder;
		public GameObject initialPlayPosition;
		/// <summary>
		/// Once set by a press during the user's turn, IsMouseDown keeps returning true on frames
		/// where the ray hits something, so the drag persists. It is reset on release.
		/// </summary>
		public bool isMouseDown = false;
		public Cell userCell;
		public Cell rivalCell;
		/// <summary>
		/// Static, so other classes can read it. It is true from pressing on a ready user token
		/// until the release is handled in Update.
		/// </summary>
		public static bool tokenIsSelected;
		/// <summary>
		/// True while a spawned token's skill waits for a target. While it is set, Update skips the
		/// press and release handling and only draws the arrow.
		/// </summary>
		public static bool tokenSkillToSelect;
		/// <summary>
		/// Point of the last ray hit examined. On release, the arrow is collapsed onto it.
		/// </summary>
		private Vector3 hitPos;
		/// <summary>
		/// Attackable opposing token under the pointer during a drag. If it is set at release,
		/// Fight runs against it.
		/// </summary>
		private PlayerToken secondToken = null;
		private const float targetWidth = 5f;
		private const float oscilateWidth = 1f;
		/// <summary>
		/// Arrow head placed at the pointer end of the arrow and rotated by RotateTargetHead.
		/// </summary>
		public GameObject targetHead;
		public Vector3 boardHitPos;
		/// <summary>
		/// Handle of the running OutlinesRoutine, so RefreshOutlines can stop the previous one
		/// before starting another.
		/// </summary>
		private IEnumerator outlineRoutine;

		/// <summary>
		/// Skill that PlaySkill, GetValidTargetForSkill and the skill outlines act on. PlaySkill
		/// nulls it after use, so it must be set before either PlaySkill overload runs.
		/// </summary>
		public Skill skillToTarget;

		public PlayerToken lastPlayedToken;

		/// <summary>
		/// Set by PlaySkill(PlayerToken), so the next Update runs the release cleanup even without
		/// a real pointer release.
		/// </summary>
		protected bool wasMouseUp = false;

		public Canvas canv;

		/// <summary>
		/// Draws the arrow from initial to final. Init is called on every redraw and Stop hides it.
		/// </summary>
		public CubePoolManager arrowManager;
		public GameObject skillDarkBg;

		private void OnEnable ()
		{
				// Every handler added here is removed in OnDisable, so a disabled board receives
				// no game events.
				GameEventManager.TokenSpawned += OnTokenSpawned;
				GameEventManager.TurnTimeout += OnTurnTimedOut;
				GameEventManager.EndTurn += OnTurnEnd;
				GameEventManager.Goal += OnGoal;
		}

		private void OnDisable ()
		{
				GameEventManager.TokenSpawned -= OnTokenSpawned;
				GameEventManager.TurnTimeout -= OnTurnTimedOut;
				GameEventManager.EndTurn -= OnTurnEnd;
				GameEventManager.Goal -= OnGoal;
		}

		/// <summary>
		/// Forces all token interfaces to the low layer, then reuses the timeout cleanup so a
		/// pending skill target is resolved before the turn passes.
		/// </summary>
		private void OnTurnEnd (Player p, int turn)
		{
				SetPlayersToUninportant (true);
				this.OnTurnTimedOut ();
		}

		private void OnGoal (Player p)
		{
				SetPlayersToUninportant (true);
		}

		/// <summary>
		/// Only user-owned tokens outside the replay scene look at their skill. If the token has a
		/// targetable skill and some token can be targeted, selection mode starts. If no target is
		/// needed, effects apply after 0.5 s and gameManager is told, with the token itself as
		/// target for Self skills and null otherwise. If a targetable skill finds no candidate,
		/// nothing is applied and the skill is dropped.
		/// </summary>
		protected virtual void OnTokenSpawned (PlayerToken token, Vector3 spawnPos)
		{
				if (token.owner is UserPlayer && SceneManagerHelper.ActiveSceneName != "ReplayPlayer") {
						selectedToken = token;
						skillToTarget = token.GetSkill ();

						if (skillToTarget != null) {
								if (token.HasSkillToTarget () && this.SkillNeedsUserToSelectTarget (skillToTarget)) {
										StartCoroutine (ActivateSkillTargetSelection (skillToTarget, selectedToken));
								} else {
										if (!token.HasSkillToTarget ()) {
												StartCoroutine (ApplyEffectsRoutine (gameManager, this, token, false, skillToTarget));
												if (token.owner is UserPlayer) {
														if (skillToTarget.target == TargetType.Self) {
																gameManager.PlaySkill (skillToTarget.skillHolder, token);
														} else {
																gameManager.PlaySkill (skillToTarget.skillHolder, null);
														}
												}
										}
										selectedToken = null;
										skillToTarget = null;
								}
						}
				}

				// Runs for every spawned token, including rival ones, whenever it is the user's
				// turn.
				if (gameManager.IsPlayerTurn (gameManager.userPlayer)) {
						StartCoroutine (OutlineRoutine ());
				}
		}

		/// <summary>
		/// If selection mode is still open, the first valid target is picked automatically, or the
		/// skill is dropped if there is none. The arrow, head and dark background are then hidden
		/// and the mode is left.
		/// </summary>
		private void OnTurnTimedOut ()
		{
				if (selectedToken != null && tokenSkillToSelect) {
						PlayerToken target = GetValidTargetForSkill ();
						if (target != null)
								PlaySkill (target);
						else
								skillToTarget = null;
				}
				selectedToken = null;
				arrowManager.Stop ();
				targetHead.SetActive (false);
				skillDarkBg.SetActive (false);
				tokenSkillToSelect = false;
		}

		private IEnumerator OutlineRoutine ()
		{
				// Outlines are computed 0.55 s after the spawn, from the board state at that
				// moment.
				yield return new WaitForSeconds (0.55f);	
				this.OutlineTokensAbleToAttack ();
		}

		/// <summary>
		/// Returns the first token, in cell array order, that can take any effect: rival tokens for
		/// Enemy skills and user tokens for Friendly skills. Every other target type gives null.
		/// skillToTarget must not be null here.
		/// </summary>
		private PlayerToken GetValidTargetForSkill ()
		{
				if (skillToTarget.target == TargetType.Enemy) {
						PlayerToken[] enemies = this.GetRivalTokens ();
						foreach (PlayerToken enemy in enemies) {
								if (skillToTarget.CanApplyAnyEffect (enemy))
										return enemy;
						}
						return null;
				} else if (skillToTarget.target == TargetType.Friendly) {
						PlayerToken[] enemies = this.GetUserTokens ();
						foreach (PlayerToken enemy in enemies) {
								if (skillToTarget.CanApplyAnyEffect (enemy))
										return enemy;
						}
				}
				return null;
		
		}

		/// <summary>
		/// The flag is set before the 0.5 s wait, so Update stops drag handling at once. After the
		/// wait, the canvas sorting order goes to 5 and the dark background, arrow and head appear.
		/// Targets are highlighted from the skillToTarget field.
		/// </summary>
		private IEnumerator ActivateSkillTargetSelection (Skill s, PlayerToken token)
		{
				tokenSkillToSelect = true;

				yield return new WaitForSeconds (0.5f);
				canv.sortingOrder = 5;
				skillDarkBg.SetActive (true);
				selectedToken = token;
				this.targetHead.SetActive (true);
				arrowManager.Init ();
				OutlineTokensTargetableBySkill (skillToTarget);
		}

		/// <summary>
		/// After 0.5 s, the skill's effects are applied with this board's gameManager and this
		/// board as context.
		/// </summary>
		private IEnumerator ApplyEffectsRoutine (GameManager gm, BoardManager bm, PlayerToken token, bool remote, Skill s)
		{
				yield return new WaitForSeconds (0.5f);
				s.ApplyEffects (gameManager, this, token);
		}

		/// <summary>
		/// fromPos is pulled 55 units toward negative z before taking the direction, which tilts
		/// the head. For example, from (0,0,90) to (10,0,80), fromPos becomes (0,0,35) and the
		/// direction is (-10,0,-45). Identical points are skipped because LookRotation needs a
		/// non-zero direction.
		/// </summary>
		private void RotateTargetHead (Vector3 fromPos, Vector3 toPos)
		{
				fromPos.z -= 55;
				if (fromPos != toPos && fromPos - toPos != Vector3.zero)
						this.targetHead.transform.rotation = Quaternion.LookRotation (fromPos - toPos, Vector3.back);
		}

		/// <summary>
		/// A blocked or dead token can never be attacked, and a taunting one always can. Otherwise
		/// any taunting token in the rival cell protects it. With rival taunt A and plain B, A
		/// returns true and B returns false.
		/// </summary>
		public bool CanBeAttacked (PlayerToken token)
		{
				if (token.IsBlocked ())
						return false;
				if (!token.IsAlive ())
						return false;
				if (token.IsTaunt ()) {
						return true;
				} else {
						foreach (PlayerToken ownertoken in rivalCell.GetTokens()) {
								if (ownertoken != null && ownertoken.IsTaunt ()) {
										return false;
								}
						}
				}
				return true;
		}

		/// <summary>
		/// Mirror for the bot attacking user tokens. Taunt is checked in the user cell and blocking
		/// is not checked.
		/// </summary>
		public bool CanBeAttackedByBot (PlayerToken token)
		{
				if (!token.IsAlive ())
						return false;
				if (token.IsTaunt ()) {
						return true;
				} else {
						foreach (PlayerToken ownertoken in userCell.GetTokens()) {
								if (ownertoken != null && ownertoken.IsTaunt ()) {
										return false;
								}
						}
				}
				return true;
		}

		/// <summary>
		/// With a token given, it fails if the remote keeper is blocked for a user token or if the
		/// token itself is blocked. A null token skips both checks. In every case, any live
		/// taunting rival token prevents the keeper attack.
		/// </summary>
		public bool CanAttackKeeper (PlayerToken token = null)
		{
				if (token != null && token.owner is UserPlayer && gameManager.remoteKeeper.IsBlocked ())
						return false;
				if (token != null && token.IsBlocked ())
						return false;
				foreach (PlayerToken ownertoken in rivalCell.GetTokens()) {
						if (ownertoken != null && ownertoken.IsAlive () && ownertoken.IsTaunt ()) {
								return false;
						}
				}
				return true;
		}

		/// <summary>
		/// Bot version: only a live taunting user token prevents attacking the user keeper.
		/// </summary>
		public bool CanAttackKeeperBot ()
		{
				foreach (PlayerToken ownertoken in userCell.GetTokens()) {
						if (ownertoken != null && ownertoken.IsAlive () && ownertoken.IsTaunt ()) {
								return false;
						}
				}
				return true;
		}

		/// <summary>
		/// Needs at least one ray hit. Then any active touch, a button press this frame, or an
		/// ongoing drag counts as down, so this stays true for the whole drag.
		/// </summary>
		public bool IsMouseDown (RaycastHit[] hitInfo)
		{
				return hitInfo.Length > 0 && (Input.touchCount > 0 || Input.GetMouseButtonDown (0) || isMouseDown);
		}

		/// <summary>
		/// True only on the frame the mouse button or first touch is released.
		/// </summary>
		private bool IsMouseUp ()
		{
				return (Input.GetMouseButtonUp (0) || (Input.touchCount > 0 && Input.GetTouch (0).phase == TouchPhase.Ended));
		}

		/// <summary>
		/// ScreenPointToRay ignores the z of the screen point, so planeDistance has no effect on
		/// the ray. RaycastAll returns hits in no guaranteed order, which the hit loops below
		/// depend on.
		/// </summary>
		private RaycastHit[] CastRay ()
		{
				float z = canv.planeDistance;                                            
				Ray ray = Camera.main.ScreenPointToRay (new Vector3 (Input.mousePosition.x, Input.mousePosition.y, z));
				RaycastHit[] hitInfo = Physics.RaycastAll (ray, float.PositiveInfinity);
				return hitInfo;
		}

		/// <summary>
		/// Counts occupied rival slots. With Cell.numPlayers of 4 and three rival tokens, it
		/// returns true.
		/// </summary>
		public bool IsCanBotPlayPlayer ()
		{
				int playerCount = 0;
				foreach (PlayerToken player in GetRivalTokens()) {
						if (player != null)
								playerCount++;
				}
				return playerCount < Cell.numPlayers;
		}

		/// <summary>
		/// Each token shows a death icon when its defense is at most the other's attack. For an
		/// attacker with attack 3 and defense 2 against a defender with attack 2 and defense 4,
		/// only the attacker's icon shows.
		/// </summary>
		private void SetDeathIcons (PlayerToken attacker, PlayerToken defender)
		{
				attacker.SetDeathIconActive (attacker.data.defense <= defender.data.attack);
				defender.SetDeathIconActive (defender.data.defense <= attacker.data.attack);
		}

		/// <summary>
		/// Raises the enemy-pressed event for the first hit token that is rival-owned, or for any
		/// token during the rival's turn. It only fires when no card is being dragged and no token
		/// is selected.
		/// </summary>
		private void CheckEnemyTokenSelected (RaycastHit[] hitInfo)
		{
				for (int i = 0; i < hitInfo.Length; i++) {
						hitPos = hitInfo [i].point;
						PlayerToken token = hitInfo [i].collider.gameObject.GetComponent<PlayerToken> ();
						if (token != null && !(HandManager.isDraggingCard) && !(tokenIsSelected)) {
								if (token.owner is RemotePlayer || gameManager.IsPlayerTurn (gameManager.remotePlayer)) {
										GameEventManager.EnemyTokenPressedEvent (token);
										break;
								}
						}
				}
		}

		/// <summary>
		/// Walks the ray hits. The first ready user token hit while nothing is selected becomes the
		/// attacker. An opposing, attackable token becomes secondToken with death icons shown. A
		/// rival keeper becomes selectedKeeper. Every other hit clears secondToken and may record a
		/// cell. Returns whether any Cell was hit.
		/// </summary>
		private bool CheckTokenSelected (RaycastHit[] hitInfo)
		{
				bool hitCell = false;
				// Snapshot of the previous target, used after the loop to clear its death icon if
				// the target changed.
				PlayerToken lastToken = secondToken;
				for (int i = 0; i < hitInfo.Length; i++) {
						hitPos = hitInfo [i].point;
						PlayerToken token = hitInfo [i].collider.gameObject.GetComponent<PlayerToken> ();
						if (token != null && !(HandManager.isDraggingCard) && token.data != null && token.data.defense > 0) {
								if (!(tokenIsSelected) && token.owner is UserPlayer && token.CanAttack ()) {
										tokenIsSelected = true;
										token.SetSelected ();
										selectedToken = token;
										break;
								} else if (selectedToken == null && !token.CanAttack () && !token.IsBlocked () && token.owner is UserPlayer && !IsMouseUp ()) {
										if (token.IsAttackedThisTurn ())
												GameEventManager.CantAttackAlreadyAttackedEvent ();
										else
												GameEventManager.CantAttackDizzyEvent ();
								}
								if (selectedToken != null && !selectedToken.Equals (token) && !token.owner.Equals (selectedToken.owner) && this.CanBeAttacked (token)) {
										secondToken = token;
										token.SetSelected ();
										SetDeathIcons (selectedToken, token);
										break;
								}
						} else {
								Keeper keeper = hitInfo [i].collider.gameObject.GetComponent<Keeper> ();
								if (keeper != null && selectedToken != null && !(keeper.owner is UserPlayer) && CanAttackKeeper (selectedToken)) {
										selectedKeeper = keeper;
										keeper.SetOutlineActive (true);
										break;
								} else if (keeper == null && selectedKeeper != null) {
										selectedKeeper.SetOutlineActive (false);
										selectedKeeper = null;
								}
								// Every hit reaching this branch drops the current target, so the
								// result depends on the order RaycastAll returns.
								if (secondToken != null)
										secondToken.HideCard ();
								secondToken = null;

								Cell cell = hitInfo [i].collider.gameObject.GetComponent<Cell> ();
								if (cell != null) {
										hitCell = true;
										selectedCell = cell;
								}
						}
				}
				// The combined test is true exactly when the target changed, and only then is the
				// old target's icon hidden.
				if ((secondToken == null && lastToken != null) || (secondToken != lastToken)) {
						if (lastToken != null)
								lastToken.SetDeathIconActive (false);
				}
				// With no target, the attacker's own death icon is hidden as well.
				if ((secondToken == null && selectedToken != null))
						selectedToken.SetDeathIconActive (false);
				return hitCell;
		}

		/// <summary>
		/// On release with both tokens chosen and no play in progress, it fights with sendEvent
		/// true so gameManager records it, re-outlines and clears the target. Otherwise, releasing
		/// over a rival token that was not attackable raises taunt feedback unless either token is
		/// blocked. Returns true only when a fight happened, so Update then skips the keeper check.
		/// </summary>
		private bool CheckForFightAgainstPlayer (RaycastHit[] hitInfo)
		{
				bool hitPlayer = false;
				if (!(gameManager.isPlayInProgress) && tokenIsSelected && secondToken != null) {
						if (selectedToken != null)
								selectedToken.HideCard ();
						if (secondToken != null)
								secondToken.HideCard ();
						hitPlayer = true;
						Fight (selectedToken, secondToken, true);
						OutlineTokensAbleToAttack ();
						secondToken = null;

				} else if (tokenIsSelected && hitInfo != null) {
						for (int i = 0; i < hitInfo.Length; i++) {
								try {
										PlayerToken attackToken = hitInfo [i].collider.gameObject.GetComponent<PlayerToken> ();
										if (attackToken != null && !(attackToken.owner is UserPlayer)) {
												if (!attackToken.IsBlocked () && !selectedToken.IsBlocked ())
														GameEventManager.CantAttackTauntEvent ();
												break;
										}
								} catch (Exception e) {
										Debug.LogError ("Caught Error: " + e);
								}
						}
				}
				return hitPlayer;
		}

		/// <summary>
		/// Damage equals the token's attack. The keeper display updates 0.4 s later and gameManager
		/// records the attack. Otherwise, releasing over an unattackable rival keeper raises taunt
		/// feedback unless the keeper or the token is blocked.
		/// </summary>
		private void CheckForFightAgainstKeeper (RaycastHit[] hitInfo)
		{
				if (!(gameManager.isPlayInProgress) && tokenIsSelected && selectedKeeper != null && selectedToken != null) {
						selectedToken.HideCard ();
						selectedKeeper.SetOutlineActive (false);
						selectedKeeper.ReceiveDamage (selectedToken.data.attack);
						StartCoroutine (UpdateKeeperDataWithDelay (selectedKeeper));
						// The attack is passed negated, so attack 3 animates as -3.
						selectedToken.AnimateAttack (selectedKeeper.transform.position, selectedToken.data.attack * -1);
						gameManager.AttackKeeper (selectedToken);
						OutlineTokensAbleToAttack ();
						secondToken = null;
				} else if (tokenIsSelected && selectedToken != null) {
						for (int i = 0; i < hitInfo.Length; i++) {
								Keeper keeper = hitInfo [i].collider.gameObject.GetComponent<Keeper> ();
								if (keeper != null && !(keeper.owner is UserPlayer)) {
										if (!keeper.IsBlocked () && !selectedToken.IsBlocked ())
												GameEventManager.CantAttackTauntEvent ();
										break;
								}	
						}
				}
		}

		private IEnumerator UpdateKeeperDataWithDelay (Keeper k)
		{
				yield return new WaitForSeconds (0.4f);
				k.UpdateInterfaceData ();
		}

		/// <summary>
		/// The pointer is converted to world space at depth 90, the same z SetLineRendererPositions
		/// gives the arrow start.
		/// </summary>
		private void DrawLineTokenSelected ()
		{
				if (tokenIsSelected) {
						if (selectedToken != null)
								SetLineRendererPositions (selectedToken.transform.position, Camera.main.ScreenToWorldPoint (new Vector3 (Input.mousePosition.x, Input.mousePosition.y, 90f)));
				}
		}

		private void DrawLineTokenSkill ()
		{
				if (tokenSkillToSelect) {
						if (selectedToken != null)
								SetLineRendererPositions (selectedToken.transform.position, Camera.main.ScreenToWorldPoint (new Vector3 (Input.mousePosition.x, Input.mousePosition.y, 90f)), false);
				}
		}

		/// <summary>
		/// Press handling runs before release handling in the same frame. Touch counts as down on
		/// its Ended frame too, so a touch release selects and resolves from the same hit info.
		/// </summary>
		private void Update ()
		{
				if (gameManager.gameStarted) {
						bool hitCell = false;
						RaycastHit[] hitInfo = CastRay ();
						if (IsMouseDown (hitInfo) && !tokenSkillToSelect) {
								if (gameManager.IsPlayerTurn (gameManager.userPlayer)) {
										SetPlayersToUninportant ();
										isMouseDown = true;
										OutlineKeeperCanBeAttacked ();
										hitCell = CheckTokenSelected (hitInfo);
										if (!hitCell)
												selectedCell = null;
								}
								// Enemy inspection runs even outside the user's turn, as long as
								// no token is selected.
								if (selectedToken == null)
										CheckEnemyTokenSelected (hitInfo);

								// Highlight players and keeper that can be attacked
								if (gameManager.IsPlayerTurn (gameManager.userPlayer)) {
										OutlineTokensCanBeAttacked ();
										if (secondToken != null && this.CanBeAttacked (secondToken))
												secondToken.SetOutline (true);			
										DrawLineTokenSelected ();
								}
						}
						
						// wasMouseUp makes the cleanup run after a skill is played. It is only
						// consumed once tokenSkillToSelect is false and it is the user's turn.
						if (IsMouseUp () || wasMouseUp) {
								if (!tokenSkillToSelect && gameManager.IsPlayerTurn (gameManager.userPlayer)) {
										isMouseDown = false;
										wasMouseUp = false;
										if (selectedToken != null) {
												selectedToken.HideCard ();
												selectedToken.SetDeathIconActive (false);
										}
										if (secondToken != null) {
												secondToken.SetDeathIconActive (false);
												secondToken.HideCard ();
										}
										if (!CheckForFightAgainstPlayer (hitInfo))
												CheckForFightAgainstKeeper (hitInfo);

										tokenIsSelected = false;
										selectedToken = null;
										RefreshOutlines ();
										// The arrow is collapsed onto the last hit point before it
										// is stopped.
										SetLineRendererPositions (hitPos, hitPos);
										arrowManager.Stop ();
										targetHead.SetActive (false);
										skillDarkBg.SetActive (false);
										OutlineTokensAbleToAttack ();
										SetPlayersToUninportant ();
								}
						}
						// During skill selection only the arrow follows the pointer. The mode ends
						// through PlaySkill, timeout or turn end.
						if (tokenSkillToSelect) {
								DrawLineTokenSkill ();
						}
				}
		}

		#region Outlines
	
		/// <summary>
		/// Waits until the end of the frame, so the outlines reflect every change made during that
		/// frame.
		/// </summary>
		protected IEnumerator OutlinesRoutine ()
		{
				yield return new WaitForEndOfFrame ();
				OutlineKeeperCanBeAttacked ();
				OutlineTokensCanBeAttacked ();
				OutlineTokensAbleToAttack ();
		}	
		#endregion

		/// <summary>
		/// Restarting the routine means outline requests made in one frame run only once.
		/// </summary>
		public void RefreshOutlines ()
		{
				if (outlineRoutine != null)
						StopCoroutine (this.outlineRoutine);
				outlineRoutine = OutlinesRoutine ();
				StartCoroutine (outlineRoutine);
		}

		#region Fighting

		/// <summary>
		/// After 1 s the token dies, unless it or its GameObject was destroyed meanwhile. Unity's
		/// overloaded null check treats destroyed objects as null.
		/// </summary>
		public IEnumerator WaitForDeath (PlayerToken player)
		{
				yield return new WaitForSeconds (1.0f);
				if (player != null && player.gameObject != null)
						player.Die ();
		}

		/// <summary>
		/// Each side takes the other's attack. A 3/5 attacker against a 2/4 defender takes 2 damage
		/// and deals 3. The fight is reported to gameManager only when sendEvent is true, and the
		/// default is false.
		/// </summary>
		public void Fight (PlayerToken attacker, PlayerToken defender, bool sendEvent = false)
		{
				if (attacker == null || defender == null)
						return;
				attacker.TakeDamage (defender.getData ().attack);
				defender.TakeDamage (attacker.getData ().attack);
				attacker.AnimateAttack (defender.transform.position, attacker.data.attack * -1);	
				StartCoroutine (UpdatePlayerInterfaceData (attacker));	//Some tokens delay their die for an animation, so here I update so they can update their data values to 0.
				StartCoroutine (UpdatePlayerInterfaceData (defender));
		
				if (sendEvent && gameManager != null) {
						gameManager.Fight (attacker, defender);
				}
		}

		/// <summary>
		/// The null check skips tokens destroyed during the 0.5 s delay.
		/// </summary>
		public IEnumerator UpdatePlayerInterfaceData (PlayerToken pt)
		{
				yield return new WaitForSeconds (0.5f);
				if (pt != null) {
						pt.UpdateInterfaceData ();
				}
		}

		#endregion

		/// <summary>
		/// Arrow depths are fixed at 90 for the start and 80 for the head, whatever the inputs.
		/// activate false leaves the head's visibility unchanged, which skill mode relies on since
		/// the head is already shown.
		/// </summary>
		private void SetLineRendererPositions (Vector3 fromPos, Vector3 toPos, bool activate = true)
		{
				fromPos.z = 90f;
				toPos.z = 80f;
				if (activate) {
						this.targetHead.SetActive (true);
				}
				targetHead.transform.position = toPos;	
				arrowManager.initial = fromPos;
				arrowManager.final = targetHead.transform;
				arrowManager.Init ();
				RotateTargetHead (fromPos, toPos);
		}

		/// <summary>
		/// Magic cards never spawn a token. For user cards, the play is reported with the selected
		/// cell and the hand's chosen target token, and that target's highlight is cleared. Rival
		/// magic only clears the hand outline here.
		/// </summary>
		private void PlayMagic (Card c)
		{
				HandManager hand = GameObject.FindObjectOfType<HandManager> ();
				hand.DisableOutline ();

				if (c.owner is UserPlayer) {
						gameManager.PlayCard (c, selectedCell, hand.secondTokenSelected);
						if (hand.secondTokenSelected != null) {
								hand.secondTokenSelected.SetOutline (false);
								hand.secondTokenSelected.HideCard ();
						}
						OutlineTokensAbleToAttack ();
				}
		}

		/// <summary>
		/// In the replay scene every card is allowed. Otherwise it needs a playable selected cell,
		/// enough mana and a running, unfinished game.
		/// </summary>
		private bool CanPlayCard (Card c)
		{
				if (SceneManagerHelper.ActiveSceneName == "ReplayPlayer")
						return true;
				
				if (selectedCell != null
				    && selectedCell.isPlayable () 
				    && c.owner.HasEnoughMana (c.data.mana) 
				    && gameManager.gameStarted && !gameManager.gameEnded) {
						return true;		
				} else if (c.owner.Equals (gameManager.remotePlayer)) //REMOTE PLAYER DOES NOT NEED TO HAVE THE CARD ON SELECTEDCELL TO SPAWN IT!
						return true;
				return false;
		}

		/// <summary>
		/// User tokens always pass -1 as table position, whatever the caller gave. The token is
		/// instantiated at the initial play position, takes the prefab's rotation, is placed at the
		/// slot with z set to 0, and moves toward the slot. It is then registered with the cell,
		/// the card is destroyed and the spawn event fires.
		/// </summary>
		private PlayerToken SpawnToken (Card c, int tablePosition)
		{
				if (c.owner is UserPlayer)
						tablePosition = -1;

				GameObject token = Instantiate (getCorrectPrefab (c.owner), this.initialPlayPosition.transform.position, Quaternion.identity);
				token.transform.rotation = getCorrectPrefab (c.owner).transform.rotation;
				Vector3 position = selectedCell.GetCardPosition (tablePosition);

				token.transform.position = new Vector3 (position.x, position.y, 0.0f);
				SetPlayersToUninportant ();
				PlayerToken pt = (PlayerToken)token.GetComponent<PlayerToken> ();
		
				pt.Init (c.getCardData (), null, c.owner);
				// Ids come from gameManager, so GetTokenById can find the token on either cell.
				pt.id = this.gameManager.GetNextTokenId ();
				StartCoroutine (selectedCell.makeMoves (false));
				pt.MoveTo (position, false, true);
				pt.SetCell (selectedCell);
				selectedCell.setPlayerToken (pt);

				pt.SetTablePosition (selectedCell.GetTablePositionByPosition (position));
					
				c.owner.DestroyCard (c);
				GameEventManager.SpawnTokenEvent (pt, position);
		
				return pt;
		}

		/// <summary>
		/// Empty hook that subclasses can override. It is called only for user cards, after the
		/// spawn.
		/// </summary>
		protected virtual void CheckIfPlayerHasSkill (CardData cd)
		{
		}

		/// <summary>
		/// Returns the first rival token, in cell order, that the card can target, or null if there
		/// is none.
		/// </summary>
		private PlayerToken GetRandomTargetForMagic (CardMagic card)
		{
				foreach (PlayerToken neutral in rivalCell.GetTokens()) {
						if (card.CanTarget (neutral)) {
								return neutral;
						}
				}
				return null;
		}

		/// <summary>
		/// A user card is always put on userCell, whatever cell is passed. A rival card uses the
		/// given cell, or keeps the previous selectedCell when none is given. A rejected card
		/// returns to the hand with its earlier outline state.
		/// </summary>
		public void PlayCard (Card c, Cell cell = null, int tablePosition = -1)
		{
				if (c is CardMagic) {
						PlayMagic (c);
						return;
				}
				if (c.owner is UserPlayer)
						cell = userCell;
				
				if (cell != null)
						selectedCell = cell;

				if (CanPlayCard (c)) {
						PlayerToken pt = SpawnToken (c, tablePosition);
						lastPlayedToken = pt;
						HandManager hand = GameObject.FindObjectOfType<HandManager> ();
						hand.DisableOutline ();

						if (c.owner is UserPlayer) {
								CheckIfPlayerHasSkill (c.getCardData ());
								gameManager.PlayCard (c, selectedCell, pt);
						}
				} else {
						c.MoveToHand ();
						c.OutlineSetActive (c.wasOutlined);
				}
		}

		/// <summary>
		/// Both cells have their positions reset and their tokens cleared.
		/// </summary>
		public void ResetAllPositionsAllCells ()
		{
				userCell.ResetAllPositions ();
				userCell.ClearAllTokens ();
				rivalCell.ResetAllPositions ();
				rivalCell.ClearAllTokens ();
		}

		/// <summary>
		/// Only the user player gets tokenPrefab. Any other player gets the enemy prefab.
		/// </summary>
		private GameObject getCorrectPrefab (Player p)
		{
				if (p.Equals (gameManager.userPlayer))
						return tokenPrefab;
				return tokenEnemyPrefab;
		}

		public Cell getEnemyCell ()
		{
				return rivalCell;
		}

		public Cell getUserCell ()
		{
				return userCell;
		}

		/// <summary>
		/// Searches the rival cell first, then the user cell, and returns null if neither has the
		/// id.
		/// </summary>
		public PlayerToken GetTokenById (int id)
		{
				PlayerToken pt = null;
				pt = rivalCell.GetTokenByID (id);
				if (pt != null)
						return pt;
				pt = userCell.GetTokenByID (id);
				if (pt != null)
						return pt;
				return null;
		}

		/// <summary>
		/// Searches by card data id, only in the owner's cell.
		/// </summary>
		public PlayerToken GetTokenByCardDataId (Player p, int id)
		{
				PlayerToken pt = null;
				if (p is UserPlayer)
						pt = userCell.GetTokenByCardDataID (id);
				else
						pt = rivalCell.GetTokenByCardDataID (id);
				return pt;
		}

		public void SetCanAttackToPlayerTokens ()
		{
				foreach (PlayerToken player in userCell.GetTokens()) {
						if (player != null)
								player.SetCanAttack (true);
				}
		}

		/// <summary>
		/// Outside the user's turn every user token loses its outline.
		/// </summary>
		public void OutlineTokensAbleToAttack ()
		{
				foreach (PlayerToken player in userCell.GetTokens()) {
						if (player != null) {
								if (player.CanAttack () && gameManager.IsPlayerTurn (gameManager.userPlayer))
										player.SetOutline (true);
								else
										player.SetOutline (false);
						}
				}
		}

		/// <summary>
		/// Switching off is skipped while a card is dragged, so magic targeting outlines stay
		/// visible.
		/// </summary>
		public void OutlineTokensCanBeAttacked ()
		{
				foreach (PlayerToken player in rivalCell.GetTokens()) {
						if (player != null) {
								if (this.CanBeAttacked (player) && gameManager.IsPlayerTurn (gameManager.userPlayer) && selectedToken != null)
										player.SetTargetableOutline (true);
								else if (!HandManager.isDraggingCard)
										player.SetTargetableOutline (false);
						}
				}
		}

		public void OutlineKeeperCanBeAttacked ()
		{
				// While a card is dragged the keeper outline is left as it is, for the same
				// reason.
				if (!HandManager.isDraggingCard) {
						if (selectedToken != null && CanAttackKeeper (selectedToken))
								gameManager.remoteKeeper.SetTargetableOutlineActive (true);
						else
								gameManager.remoteKeeper.SetTargetableOutlineActive (false);
				}
		}

		/// <summary>
		/// Each keeper is lit only if the card can target it, and a null card clears both.
		/// </summary>
		public void OutlineKeeperCanBeTargetedByMagic (CardMagic card)
		{
				if (card != null && card.CanTargetKeeper (gameManager.userKeeper))
						gameManager.userKeeper.SetTargetableOutlineActive (true);
				else
						gameManager.userKeeper.SetTargetableOutlineActive (false);
				if (card != null && card.CanTargetKeeper (gameManager.remoteKeeper))
						gameManager.remoteKeeper.SetTargetableOutlineActive (true);
				else
						gameManager.remoteKeeper.SetTargetableOutlineActive (false);
		}

		/// <summary>
		/// Lights every token the card can target on both sides. A null card changes nothing.
		/// </summary>
		public void OutlineTokensTargetableByMagic (CardMagic card)
		{
				if (card != null) {
						foreach (PlayerToken player in rivalCell.GetTokens()) {
								if (player != null) {
										if (card != null && card.CanTarget (player))
												player.SetTargetableOutline (true);
										else
												player.SetTargetableOutline (false);
								}
						}
						foreach (PlayerToken player in userCell.GetTokens()) {
								if (player != null) {
										if (card != null && card.CanTarget (player))
												player.SetTargetableOutline (true);
										else
												player.SetTargetableOutline (false);
								}
						}
				}
		}

		/// <summary>
		/// True if any rival token, or any user token other than selectedToken, can be targeted.
		/// The spawning token is therefore never its own reason to open selection.
		/// </summary>
		public bool SkillNeedsUserToSelectTarget (Skill skill)
		{
				if (skill != null) {
						foreach (PlayerToken player in rivalCell.GetTokens()) {
								if (player != null && skill != null && skill.CanTarget (player))
										return true;
						}
						foreach (PlayerToken player in userCell.GetTokens()) {
								if (player != null && player != selectedToken && skill != null && skill.CanTarget (player))
										return true;
						}
				}
				return false;
		}

		/// <summary>
		/// Targetable tokens are raised to the important interface layer and outlined, and the rest
		/// are lowered. selectedToken is left untouched.
		/// </summary>
		public void OutlineTokensTargetableBySkill (Skill skill)
		{
				if (skill != null) {
						foreach (PlayerToken player in rivalCell.GetTokens()) {
								if (player != null && selectedToken != player) {
										if (skill != null && skill.CanTarget (player)) {
												player.SetInterfaceLayersToImportant ();
												player.SetTargetableOutline (true);
										} else {
												player.SetTargetableOutline (false);
												player.SetInterfaceLayersToNotImportant ();
										}
								}
						}
						foreach (PlayerToken player in userCell.GetTokens()) {
								if (player != null && player != selectedToken) {
										if (skill != null && skill.CanTarget (player)) {
												player.SetInterfaceLayersToImportant ();
												player.SetTargetableOutline (true);
										} else {
												player.SetTargetableOutline (false);
												player.SetInterfaceLayersToNotImportant ();
										}
								}
						}
				}
		}

		/***
		 * Used so that the players can mask other player's interface when they are too close together 
		 * the idea is to make the other players interface have a higher index in the canvas itself so
		 * it doesnt overlapp the one we wanna interact with */

		public void SetPlayersToUninportant (bool force = false)
		{
				// force is passed through unchanged to every token on both cells.
				foreach (PlayerToken player in rivalCell.GetTokens()) {
						if (player != null) {
								player.SetInterfaceLayersToNotImportant (force);
						}
				}
				foreach (PlayerToken player in userCell.GetTokens()) {
						if (player != null) {
								player.SetInterfaceLayersToNotImportant (force);
						}
				}
		}

		/// <summary>
		/// Requires skillToTarget to be set. The visual events fire only when a source token is
		/// known. It sets wasMouseUp so the next Update clears the drag state.
		/// </summary>
		public void PlaySkill (PlayerToken target)
		{
				if (selectedToken != null) {
						GameEventManager.SkillPlayedEvent (selectedToken.transform.position, target.transform.position, this.skillToTarget.GetSkillColor ());
						GameEventManager.PlayerSkillPlayedEvent (this.skillToTarget);
				}
				this.skillToTarget.ApplyEffects (target);
				gameManager.PlaySkill (this.skillToTarget.skillHolder, target);
				wasMouseUp = true;
				this.skillToTarget = null;
				tokenSkillToSelect = false;
				target.UpdateInterfaceData ();
		}

		/// <summary>
		/// Reports to gameManager only during the user's turn, and does not set wasMouseUp.
		/// </summary>
		public void PlaySkill (Keeper keeper)
		{
				if (selectedToken != null) {
						GameEventManager.SkillPlayedEvent (selectedToken.transform.position, keeper.transform.position, this.skillToTarget.GetSkillColor ());
						GameEventManager.PlayerSkillPlayedEvent (this.skillToTarget);
				}
				this.skillToTarget.ApplyEffects (keeper);
				if (gameManager.IsPlayerTurn (gameManager.userPlayer))
						gameManager.PlaySkill (this.skillToTarget.skillHolder, null);
				this.skillToTarget = null;
				tokenSkillToSelect = false;
				keeper.UpdateInterfaceData ();
		}

		public PlayerToken[] GetUserTokens ()
		{
				return userCell.GetTokens ();
		}

		public PlayerToken[] GetRivalTokens ()
		{
				return rivalCell.GetTokens ();
		}

		/// <summary>
		/// Counts only occupied rival slots.
		/// </summary>
		public int playersInBoard ()
		{
				int playerCount = 0;
				foreach (PlayerToken player in GetRivalTokens()) {
						if (player != null)
								playerCount++;
				}
				return playerCount;
		}

		/// <summary>
		/// True only during the user's turn and only if some user token can still attack.
		/// </summary>
		public bool CanMakeAMove ()
		{
				foreach (PlayerToken player in userCell.GetTokens()) {
						if (player != null && player.CanAttack () && gameManager.IsPlayerTurn (gameManager.userPlayer))
								return true;
				}
				return false;
		}

		/// <summary>
		/// Matches on card data id rather than token id. Players that are neither UserPlayer nor
		/// RemotePlayer always give false.
		/// </summary>
		public bool UserHasPlayerOnField (Player u, int id)
		{
				if (u is UserPlayer) {
						foreach (PlayerToken pt in this.GetUserTokens()) {
								if (pt != null && pt.data.id == id) {
										return true;
								}
						}
				} else if (u is RemotePlayer) {
						foreach (PlayerToken pt in this.GetRivalTokens()) {
								if (pt != null && pt.data.id == id) {
										return true;
								}
						}
				}
				return false;
		}
}
