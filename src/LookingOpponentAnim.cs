/*
 * Drives the opponent-search screen: on start it picks the status text from the NetworkManager's
 * isPrivate flag and enables the Animator after one second, while every frame turns the spinner.
 * Its public methods let other code switch the text to the connected message, swap the tip, fire
 * the RivalFound trigger and play the four sound clips.
 */
using UnityEngine;
using System.Collections;

public class LookingOpponentAnim : MonoBehaviour
{
    public GameObject spinner;
    public GameObject tips;
    public GameObject lookingRivalText;
    public AudioSource whoosh;
    public AudioSource found;
    public AudioSource whooshcircle;
    public AudioSource eye_blink;

    public UnityEngine.UI.Text lookingText;

    private void Start()
    {
        NetworkManager networkManager = FindObjectOfType<NetworkManager>();

        // When no NetworkManager is found, the label keeps whatever text it already has.
        if (networkManager != null)
        {
            if(networkManager.isPrivate)
            {
                lookingText.text = I18NDictionary.Get("loads", "look_friendly", "Conectando con amigo ...");
            }
            else
            {
                lookingText.text = I18NDictionary.Get("loads", "look_rival", "Looking for an opponent ...");

            }
        }

        StartCoroutine(InitAnim());
    }

    private void Update()
    {
        // Subtracts 10 degrees on z each frame, so at 60 frames per second the spinner turns 600
        // degrees a second.
        spinner.transform.localEulerAngles = new Vector3(spinner.transform.localEulerAngles.x, spinner.transform.localEulerAngles.y, spinner.transform.localEulerAngles.z - 10f);
    }

    public void rivalFound()
    {
        lookingText.text = I18NDictionary.Get("loads", "connected", "Conectado!");
    }

    public void changeTip()
    {
        // Unity's integer Random.Range excludes the upper bound, so the key is one of tip_1 to
        // tip_4.
        this.ChangeTip(Random.Range(1, 5));
    }

    private void ChangeTip(int index)
    {
        this.tips.GetComponent<I18N>().setKey("tip_" + index);
    }

    public void finishAnim()
    {
        // Unity's overloaded null check makes this false once the component is destroyed, so a
        // late call does nothing instead of throwing.
        if ((this != null) && (this.gameObject != null) && (this.GetComponent<Animator>() != null))
        {
        	this.GetComponent<Animator>().SetTrigger("RivalFound");
        }
    }

    IEnumerator InitAnim()
    {
        yield return new WaitForSeconds(1f);

        this.GetComponent<Animator>().enabled = true;
    }

    public void playWhoosh()
    {
        whoosh.Play();
    }

    public void playWhooshCircle()
    {
        whooshcircle.Play();
    }

    public void playFound()
    {
        found.Play();
    }

    public void playEyeBlink()
    {
        eye_blink.Play();
    }
}
