/*
 * Plays a sound whenever the Button on the same GameObject is clicked. Start hooks the click to
 * Action, and Action raises either a custom-clip sound event or the default tap event on
 * HomeEventManager.
 */
using UnityEngine;
using UnityEngine.UI;

public class AddClickSound : MonoBehaviour
{
    [Header("Leave empty for default button sound")]
    public AudioClip audioToPlay;

    Button b;
    // Use this for initialization
    void Start()
    {
        b = gameObject.GetComponent<Button>();
        if (b != null)
        {
            // The lambda runs Action on each click, so the clip choice is checked at click time,
            // not at Start.
            b.onClick.AddListener(() => { Action();});
        }
        else
        {
            Debug.LogWarning("Trying to add button sound to an object that does not have a Button component");
        }
    }

    void Action()
    {
        // A clip assigned in the Inspector takes the place of the default tap sound.
        if(audioToPlay != null)
        {
            HomeEventManager.CustomSoundEvent(audioToPlay);
        }
        else
        {
            HomeEventManager.ButtonTapEvent();
        }

    }

    void Destroy()
    {
        if (b != null)
        {
            b.onClick.RemoveListener(() => { Action(); });
        }
    }
}
