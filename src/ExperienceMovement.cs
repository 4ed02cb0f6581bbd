using UnityEngine;
using System.Collections;

/// <summary>
/// This code describes the logic behind the created experiences
/// </summary>
public class ExperienceMovement : MonoBehaviour
{
    // First target of the experience
    public Vector3 closeTarget;
    // Second target of the experience
    public Vector3 awayTarget;
    // containsExpValue
    private int experienceMultiplier;
    // Id of the experience
    public int experience_id;
    // Exp manager instannce
    private ExperienceGenerator experienceGenerator;
    // totalexpVal
    private int totalexperience;
    // Extra
    private int extraexperience;

    // Use this for initialization
    void Start()
    {
        // Getting exp manager instance
        experienceGenerator = GameObject.Find("PoolManager").GetComponent<ExperienceGenerator>();
    }

    // This method change the second target
    public void changeTarget(int coin_multiplier, float speedup_time,int extra_experience,int total_experience)
    {
        // Setting values
        experienceMultiplier    = coin_multiplier;
        // This is the remainder of the split. Only the icon whose id equals total - 1 adds it, so
        // all shares plus the remainder add up to the awarded amount.
        extraexperience         = extra_experience;
        // This is the icon count, used only to recognise the last id.
        totalexperience         = total_experience;
    }

    // This method process the experience animations
    public IEnumerator myUpdate(float speedUpTime)
    {
        // if speedup time is already low
        if (speedUpTime < 3)
            speedUpTime = 3;

        // Moves the exp object until it reaches the closest position to the first target
        while (!transform.position.AlmostEquals(closeTarget, 3f))
        {
            // Moves it towards the first target
            transform.position = Vector3.Lerp(transform.position, closeTarget, Time.deltaTime * speedUpTime);

            // Lerp by deltaTime times the rate only approaches the target, so this leg ends within
            // 3 units instead of on arrival.
            yield return new WaitForEndOfFrame();
        }

        // Moves it towards the second target
        while (!transform.position.AlmostEquals(awayTarget, 1))
        {
            // This leg uses a fixed rate of 5 and a 1-unit tolerance. Experience is added only
            // after it ends, so the counter rises as each icon lands.
            transform.position = Vector3.Lerp(transform.position, awayTarget, Time.deltaTime * 5);
            yield return new WaitForEndOfFrame();
        }

        // Add to user's experience
        User.AddExperience(experienceMultiplier);

        // If this is the last object
        if (experience_id == totalexperience - 1)
        {
            // Adding extra experience
            User.AddExperience(extraexperience);
        }

        // Setting the scale of the UI
        experienceGenerator.scaleUp();

        // Hiding this object
        gameObject.SetActive(false);
    }
}
