/*
 * Base class for menu sections. Awake calls the overridable Init, which caches the SectionManager,
 * the parent object as holder and an optional Animator. MoveIn places the holder and shows the
 * panel, firing the "MoveIn" trigger only when an Animator exists; MoveOut just hides the panel.
 */
using UnityEngine;

public class MenuSection : MonoBehaviour
{

    protected SectionManager sectionManager;
    protected Animator anim;
	public GameObject panel;

    private string moveInTrigger = "MoveIn";

    public bool isAnimationInProgress = false;
    protected GameObject holder;

    public Vector3 sectionPositionOfHolder;

    void Awake()
    {
        Init();
    }

    protected virtual void Init()
    {
        sectionManager = FindObjectOfType<SectionManager>();
        // Requires a parent transform; a section at the scene root would throw here.
        holder = gameObject.transform.parent.gameObject;
        anim = this.GetComponent<Animator>();
    }

    public virtual void MoveIn()
    {
        holder.transform.localPosition = sectionPositionOfHolder;
        panel.SetActive(true);
        if (anim == null)
        {
            return;
        }
            
    	anim.SetTrigger(moveInTrigger);
	}

    public virtual void MoveOut()
    {
        panel.SetActive(false);
        if (anim == null)
        {
            return;
        }
        
    }

    public void SwitchAnimationState()
    {
        isAnimationInProgress = !isAnimationInProgress;
    }

    public void SetPanelActive(bool active = true)
    {
        panel.SetActive(active);
    }
}
