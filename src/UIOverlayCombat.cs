/*
 * Steps a combat tutorial overlay forward one stage per changeStepforCombat call and copies the
 * step number into the Animator's "step" integer. Each stage reorders the user's and rival's
 * attack, defence and filter images, sets the explanation text and plays the speaker's mouth
 * animation. Stage 6 tells CombatExplanationSequence the overlay closed and destroys it.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UIOverlayCombat : UIOverlayPRINOTRA
{
    public GameObject usersFilter;
    public GameObject usersdefence;
    public GameObject usersattack;
    public GameObject remotesFilter;
    public GameObject remotesdefence;
    public GameObject remotesattack;

    public Animator mouthAnimator;
    private enum stepType
    {
        ShowAttack = 1, ShowDefence = 2, ShowHowtoAttack = 4, StartAttackLoop = 5, Finish = 6
    };
    
    /// <summary>
    /// Starts at 0, so the first call shows stage 1; stage 3 has no branch and keeps the previous
    /// message.
    /// </summary>
    private int currentStep = 0;
    private bool isInTransition = false;

    public void changeStepforCombat()
    {
        currentStep += 1;

        // Change animation
        this.GetComponent<Animator>().SetInteger("step", currentStep);

        SetDataForStep(currentStep);
    }

    public void disableTransition()
    {
    }

    void SetDataForStep(int step)
    {
        if (step == 1)
        {
            ShowAttackAnimation(); 
        }
        else if (step == 2)
        {
            ShowDefenceAnimation();  
        }
		else if (step == 4) 
		{
            SetMessage("");
        }
        else if (step == 5)
        {
            AttackLoopAnimation();
        }
        else if (step == 6)
        {
            FindObjectOfType<CombatExplanationSequence>().ClosedOverlay();
            Destroy(this.gameObject);
        }
    }

    void ShowAttackAnimation()
    {
        usersFilter.transform.SetSiblingIndex(4);
        remotesFilter.transform.SetSiblingIndex(4);
        SetMessage(I18NDictionary.Get("tutorial","show_attack_animation","The attack value (yellow) of your player faces the defense value (red) of the rival player."));
        mouthAnimator.Play("mouthAnim");
    }
    
    void ShowDefenceAnimation()
    {
        // Later siblings draw on top in Unity UI. The user's defence ends up above the filter with
        // attack below it, and the rival gets the reverse order.
        usersattack.transform.SetSiblingIndex(3);
        usersFilter.transform.SetSiblingIndex(4);
        usersdefence.transform.SetSiblingIndex(5);

        remotesdefence.transform.SetSiblingIndex(3);
        remotesFilter.transform.SetSiblingIndex(4);
        remotesattack.transform.SetSiblingIndex(5);
        
        SetMessage(I18NDictionary.Get("tutorial","show_defence_animation","But beware, the rival player will defend using his own attack value."));
        
        mouthAnimator.Play("mouthAnim");
    }

    void AttackLoopAnimation()
    {
        SetMessage(I18NDictionary.Get("tutorial","show_loop","This would be the outcome:"));
        
        // Sets the Animator's "loop" flag before playing "mouthAnim2"; the earlier stages play
        // "mouthAnim" without setting it.
        mouthAnimator.SetBool("loop", true);
        mouthAnimator.Play("mouthAnim2");
        
        
    }
}
