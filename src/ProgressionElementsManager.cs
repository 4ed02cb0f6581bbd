/*
 * Lists what changes between a card and its next level as UI rows. It adds a stat row for attack
 * or defense when that stat rises (player cards only), a two-value row for each skill effect whose
 * amount changes, and a single row for each new effect. Init stores both levels, destroys the rows
 * from the previous call and builds nothing when there is no next level.
 */
using UnityEngine;
using AssemblyCSharp;
using System.Collections.Generic;

public class ProgressionElementsManager : MonoBehaviour {

	public Transform progressionHolder;
	private CardData current;
	private CardData next;

	public GameObject singleProgressionElementPrefab;
	public GameObject doubleProgressionElementPrefab;
	public GameObject statProgressionElement;
	private List<GameObject> elements = new List<GameObject>();

	public void Init (CardData currentData, CardData nextData){
		current = currentData;
		next = nextData;
		ClearPreviousElements();
		if(next != null){
			CheckStats();
			CheckSkill(current.skill, next.skill);
		}
	}

	protected void ClearPreviousElements(){
		for(int n = 0 ; n < elements.Count ; n++){
			Destroy(elements[n]);
		}
	}

	protected void CheckStats(){
		if(!current.isPlayer)
			return;
		// Only increases get a row; attack going from 3 to 4 makes one, but 4 to 4 does not.
		if(current.attack < next.attack){
			//STAT PROGRESS
			CreateStatProgress(current.attack, next.attack, true);
		}
		if(current.defense < next.defense){
			//STAT PROGRESS
			CreateStatProgress(current.defense, next.defense, false);
		}
	}

	/// <summary>
	/// Effects are matched by runtime type. For each next-level effect, the current list is
	/// searched: a match with a different amount becomes a progress row, a match with the same
	/// amount adds nothing, and no match becomes a new-effect row. The break stops at the first
	/// match, and the flag is reset after each outer pass.
	/// </summary>
	protected void CheckSkill(Skill currentSkill, Skill nextSkill){
		bool skillPresent = false;
		foreach(StateEffectBase nextEff in nextSkill.effectList){
			foreach(StateEffectBase currentEff in currentSkill.effectList){
				if(nextEff.GetType() == currentEff.GetType()){
					//EXISTING EFFECT
					if(nextEff.GetAmount() != currentEff.GetAmount()){
						//PROGRESS EXISTING EFFECT
						CreateEffectProgress(currentEff, nextEff);
					}
					skillPresent = true;
					break;
				}
			}
			if(!skillPresent){
				//NEW EFFECT
				CreateNewEffect(nextEff);
			}
			skillPresent = false;
		}
	}

	protected void CreateNewEffect(StateEffectBase effect){
		GameObject go = Instantiate(singleProgressionElementPrefab, progressionHolder) as GameObject;
		go.gameObject.transform.localScale = Vector3.one;
		go.transform.localPosition = Vector3.zero;
		ProgressionNewSkill pns = go.GetComponent<ProgressionNewSkill>();
		pns.Init(effect, next.skill.target);
		elements.Add(pns.gameObject);
	}

	protected void CreateStatProgress(int current, int next, bool isAttack){
		GameObject go = Instantiate(statProgressionElement, progressionHolder) as GameObject;
		go.gameObject.transform.localScale = Vector3.one;
		go.transform.localPosition = Vector3.zero;
		ProgressionStat ps = go.GetComponent<ProgressionStat>();
		ps.Init(isAttack, current, next);
		elements.Add(ps.gameObject);
	}

	protected void CreateEffectProgress(StateEffectBase currentEff, StateEffectBase nextEff){
		GameObject go = Instantiate(doubleProgressionElementPrefab, progressionHolder) as GameObject;
		go.gameObject.transform.localScale = Vector3.one;
		go.transform.localPosition = Vector3.zero;
		ProgressionExistingSkill pes = go.GetComponent<ProgressionExistingSkill>();
		pes.Init(currentEff, nextEff);
		elements.Add(pes.gameObject);
	}
}
