/*
 * Shows a waiting panel with an elapsed-time counter after a friendly match is set up, and tears
 * the match down when the wait runs too long or is cancelled. Init only records the start time and
 * sets isToEnable, and the panel appears on the next OnEnable, so Init must run before the object
 * is enabled. The timer coroutine and Close share the routine field, and both clear isToEnable.
 * The match is deleted on the server only while isToEnable is still true.
 */
using UnityEngine;



using TMPro;
using ArabicSupport;
using System;
using System.Collections;

public class FriendlyMatchHomePanel : MonoBehaviour
{
    public GameObject holder;
    public TextMeshProUGUI timerText;

    private float timeStarted;

    private IEnumerator routine;

    public static FriendlyMatchHomePanel instance;

    public bool isToEnable = false;

    void Awake()
    {
        instance = this;
    }

    void OnEnable()
    {
        if(isToEnable) EnablePanel();
    }

    public static void Init()
    {
        if(instance == null)
            return;
        
        instance.timeStarted = Time.realtimeSinceStartup;
        instance.isToEnable = true;
    }

    private void EnablePanel()
    {
        holder.SetActive(true);
        if (routine != null)
		{
			StopCoroutine(routine);
		}
        // Any earlier timer was stopped above, so only one coroutine updates the text at a time.
        routine = UpdateTimerRoutine();
		StartCoroutine(routine);
    }

    IEnumerator UpdateTimerRoutine()
    {

        while(true)
        {
            // Truncated to whole seconds and formatted as MM:SS. For example, 75 s gives "01:15".
            // TimeSpan.Minutes is the part within the hour, so 3700 s shows "01:40".
            int timeSince = (int)(Time.realtimeSinceStartup - timeStarted);
            TimeSpan time = TimeSpan.FromSeconds(timeSince);
            string answer = string.Empty;
            answer += time.Minutes.ToString ("D2") + ":";   
            answer += time.Seconds.ToString ("D2");

            if(timerText.text != null)
                timerText.text = answer;

            yield return new WaitForSeconds(1);

            // This compares the value measured before the one-second wait, so the timeout fires on
            // the tick after the limit is passed.
            if(timeSince > Config.maxFriendlyMatchWaitTime)
            {
                //Time is up
                ClubServices services = FindObjectOfType<ClubServices>();
                if(services != null)
                    services.DeleteMatch(User.id);
                
                PhotonNetwork.LeaveRoom();

                holder.SetActive(false);
                isToEnable = false;
                
                StopCoroutine(routine);
            }
        }
    }

    public static void Cancel()
    {
        if(instance == null)
            return;

        instance.Close();
    }

    public void Close()
    {
        // isToEnable is still true only if Init ran and neither a timeout nor an earlier Close
        // cleared it. The server delete therefore happens at most once per Init.
        if(isToEnable)
        {
            isToEnable = false;
            ClubServices services = FindObjectOfType<ClubServices>();
            if(services != null)
                services.DeleteMatch(User.id);
        }

        ChatManager.instance.SetCancelMatchButtonActive(false);

        if (routine != null)
            StopCoroutine(routine);
        routine = null;

        holder.SetActive(false);
    }
}
