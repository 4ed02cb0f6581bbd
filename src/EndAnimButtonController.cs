/*
 * Plays a shrink-and-restore press animation on a child button when it is clicked. After the
 * animation it re-enables the button and the Animator, and loads the Home scene in the replay
 * scene or a private network match. stopAnim freezes the Animator, and goHome and
 * goHomeWithDivision hand navigation to GameManager.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.Events;

public class EndAnimButtonController : MonoBehaviour {

    Button myButton;
    Animator animator;
    GameManager gm;

    float progress;
    float animSpeed;

    Vector3 scale;

    void Awake()
    {
        progress = 0;
        animSpeed = 5;
        scale = new Vector3(0.2f, 0.2f, 1);
        myButton = GetComponentInChildren<Button>();
        animator = GetComponent<Animator>();
        myButton.onClick.AddListener(delegate {
            animButton();
        });
        gm = FindObjectOfType<GameManager>();
    }

    void animButton()
    {
        StartCoroutine(animButtonR());
    }

    IEnumerator animButtonR()
    {
        myButton.interactable = false;
        // The target scale is the current scale minus 0.2 on x and y, so from a scale of 1 the
        // button dips to 0.8 and then returns to 1.
        Vector3 minPos = myButton.transform.localScale - scale;
        Vector3 pos = myButton.transform.localScale;
        while (progress < 1f)
        {
            myButton.transform.localScale = Vector3.Lerp(pos, minPos, progress);
            yield return new WaitForEndOfFrame();
            // progress rises by deltaTime * 5 each frame, so each half of the animation lasts
            // about 0.2 s.
            progress += Time.deltaTime * animSpeed;
        }
        progress = 0;
        while (progress < 1f)
        {
            myButton.transform.localScale = Vector3.Lerp(minPos, pos, progress);
            yield return new WaitForEndOfFrame();
            progress += Time.deltaTime * animSpeed;
        }
        progress = 0;
        yield return new WaitForEndOfFrame();
        myButton.interactable = true;
        animator.enabled = true;
        if (SceneManagerHelper.ActiveSceneName == "ReplayPlayer" || (gm.netManager != null && gm.netManager.isPrivate)) {
            SceneManager.LoadScene("Home");
        }
    }

    public void stopAnim()
    {
        animator.enabled = false;
    }

    public void goHome() {
        gm.LoadHome();
    }

    public void goHomeWithDivision(){        
        User.shouldDivUp = true;
        gm.LoadHome ();
    }
}
