/*
 * Runs a rating prompt. The ask panel leads either to a positive panel that can open the store
 * page or to a negative panel that can open a support page. Only GoToStoreAndRate saves the
 * "rated" flag. Every "later" path just closes panels, so the ask appears again on the next
 * OpenRatingIfProceeds.
 */
using UnityEngine;

public class RateManager : MonoBehaviour
{
    public GameObject askObject, possitiveObject, negativeObject, darkBg;

    public void OpenRatingIfProceeds()
    {
        if (ShouldOpenRateAsk())
        {
            darkBg.SetActive(true);
            askObject.SetActive(true);
        }
    }

    #region possitive
    public void RatePossitive()
    {
        askObject.SetActive(false);
        possitiveObject.SetActive(true);
    }

    public void GoToStoreAndRate()
    {
        SetAsRated();

        possitiveObject.SetActive(false);
        darkBg.SetActive(false);

        // The prompt is marked rated before the store opens, so it stays off even if no rating is
        // left.
        NPBinding.Utility.OpenStoreLink(VoxelBusters.NativePlugins.NPSettings.Application.StoreIdentifier);
    }

    public void RateLaterFromPossitive()
    {
        askObject.SetActive(false);
        possitiveObject.SetActive(false);

        darkBg.SetActive(false);
    }

    #endregion

    #region negative
    public void RateLaterFromNegative()
    {
        askObject.SetActive(false);
        negativeObject.SetActive(false);

        darkBg.SetActive(false);
    }

    public void RateNegative()
    {
        askObject.SetActive(false);
        negativeObject.SetActive(true);
    }

    public void RateNegativeToZendesk()
    {
        negativeObject.SetActive(false);

        darkBg.SetActive(false);

        Application.OpenURL("https://helpdesk.example/");
    }
    #endregion

    public bool ShouldOpenRateAsk()
    {
        // A missing key reads as 0, so the prompt shows until 1 is stored.
        int rated = PlayerPrefs.GetInt("rated");

        bool retorno = (rated == 1);

        return !retorno;
    }

    public void SetAsRated()
    {
        PlayerPrefs.SetInt("rated", 1);
    }


}
