using UnityEngine;
using System.Collections;

/// <summary>
/// This code describes the logic behind the created stars
/// </summary>
public class StarMovement : MonoBehaviour
{
    // First target of the star
    public Vector3 closeTarget;
    // Second target of the star
    public Vector3 awayTarget;
    // contains starValue
    private int starMultiplier;
    // Id of the star
    public int star_id;
    // Star manager instannce
    private StarGenerator starGenerator;
    // Total star value
    private int totalstar;
    // Extra star value
    private int extrastar;

    // Use this for initialization
    void Start()
    {
        // Getting star manager instance
        starGenerator = GameObject.Find("PoolManager").GetComponent<StarGenerator>();
    }

    // This method change the second target
    public void changeTarget(int star_multiplier, float speedup_time, int extra_star, int total_star)
    {
        // Setting values
        starMultiplier  = star_multiplier;
        // Only the icon with star_id equal to totalstar - 1 adds this remainder.
        extrastar       = extra_star;
        // This is the icon count for the award, used solely to recognise the last id.
        totalstar       = total_star;
    }

    // This method process the star animations
    public IEnumerator myUpdate(float speedUpTime)
    {
        // if speedup time is already low
        if (speedUpTime < 3)
            speedUpTime = 3;

        // Moves the star object until it reaches the closest position to the first target
        while (!transform.position.AlmostEquals(closeTarget, 3f))
        {
            // Moves it towards the first target
            transform.position = Vector3.Lerp(transform.position, closeTarget, Time.deltaTime * speedUpTime);

            // The icon moves one step per frame at a rate of at least 3, settling within 3 units
            // of closeTarget before heading to the bar.
            yield return new WaitForEndOfFrame();
        }

        // Moves it towards the second target
        while (!transform.position.AlmostEquals(awayTarget, 1))
        {
            // Stars are credited only after the icon is within 1 unit of the bar position captured
            // by StarGenerator.Start.
            transform.position = Vector3.Lerp(transform.position, awayTarget, Time.deltaTime * 5);
            yield return new WaitForEndOfFrame();
        }

        // Add to user's star
        User.AddStar(starMultiplier);

        // If this is the last object
        if (star_id == totalstar - 1)
        {
            // Adding extra star
            User.AddStar(extrastar);
        }

        // Setting the scale of the UI
        starGenerator.scaleUp();

        // Hiding this object
        gameObject.SetActive(false);
    }
}
