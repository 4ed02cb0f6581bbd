using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// This class makes the object pool
/// </summary>
public class ObjectPoolManager : MonoBehaviour
{
    // Coin prefab
    public GameObject coinPrefab;

    // Cash prefab
    public GameObject cashPrefab;

    // Experience prefab
    public GameObject experiencePrefab;

    // Star prefab
    public GameObject starPrefab;

    // Ball prefab
    public GameObject ballPrefab;

    // Parent game objects
    public GameObject coinParent, cashParent, experienceParent,starParent,ballParent;

    // How many game object will spawn
    public int pooledAmount;

    // If it will grow during the game
    private bool willGrow = true;

    // Pooled coins
    private List<GameObject> pooledCoins;

    // Pooled cashs
    private List<GameObject> pooledCash;

    // Pooled  exps
    private List<GameObject> pooledExperience;

    // Pooled stars
    private List<GameObject> pooledStar;

    // Pooled balls
    private List<GameObject> pooledBall;

    // Use this for initialization
    void Start()
    {
        // Initilizing lists
        pooledCoins = new List<GameObject>();
        // Each list belongs to one index of GetPooledObject: 0 coins, 1 cash, 2 experience, 3
        // stars, 4 balls. GetPooledObject needs these lists, so it must not be called before
        // Start.
        pooledCash = new List<GameObject>();
        pooledExperience = new List<GameObject>();
        pooledStar = new List<GameObject>();
        pooledBall = new List<GameObject>();

        // Creating game objects to pool
        for (int i = 0; i < pooledAmount; i++)
        {
            // Objects start inactive because GetPooledObject treats an inactive object as free.
            GameObject coin = Instantiate(coinPrefab);
            coin.SetActive(false);
            coin.transform.SetParent(coinParent.transform);
            // After Start, each list holds pooledAmount objects. A zero or negative amount leaves
            // the lists empty, and every request then takes the growth path.
            pooledCoins.Add(coin);

            GameObject cash = Instantiate(cashPrefab);
            cash.SetActive(false);
            cash.transform.SetParent(cashParent.transform);
            pooledCash.Add(cash);

            // Index 2 is the one ExperienceGenerator requests.
            GameObject experience = Instantiate(experiencePrefab);
            experience.SetActive(false);
            experience.transform.SetParent(experienceParent.transform);
            pooledExperience.Add(experience);

            // Index 3 is the one StarGenerator requests.
            GameObject star = Instantiate(starPrefab);
            star.SetActive(false);
            star.transform.SetParent(starParent.transform);
            pooledStar.Add(star);

            GameObject ball = Instantiate(ballPrefab);
            ball.SetActive(false);
            ball.transform.SetParent(ballParent.transform);
            pooledBall.Add(ball);
        }
    }

    // This method gets the object from the pool with its pooled amount
    public GameObject GetPooledObject(int which)
    {
        // If it's a coin
        if (which == 0)
        {
            // Selecting from the coin array
            for (int i = 0; i < pooledCoins.Count; i++)
            {
                // If it's null
                if (pooledCoins[i] == null)
                {
                    // Instaniating from prefab
                    GameObject coin = Instantiate(coinPrefab);
                    // A destroyed object compares equal to null in Unity. Its slot is refilled in
                    // place, and the new object is returned inactive like any free one.
                    coin.SetActive(false);
                    coin.transform.SetParent(coinParent.transform);
                    pooledCoins[i] = coin;

                    // Nothing marks a returned object as taken. Until the caller activates it,
                    // another request returns the same object. activeInHierarchy is checked, so
                    // every object under an inactive parent counts as free.
                    return pooledCoins[i];
                }

                // If it's not active in hierarchy
                if (!pooledCoins[i].activeInHierarchy)
                    return pooledCoins[i];
            }
            // If boolean is true
            if (willGrow)
            {
                // Instaniating from prefab
                GameObject coin = Instantiate(coinPrefab);
                // A grown object is not deactivated, so it keeps the prefab's active state. The
                // list then holds more than pooledAmount and never shrinks.
                coin.transform.SetParent(coinParent.transform);
                pooledCoins.Add(coin);
                return coin;
            }
            // This is reached only when willGrow is false and no slot is free.
            return null;

        }
        // If it's a cash
        if (which == 1)
        {
            // Selecting from the cash array
            for (int i = 0; i < pooledCash.Count; i++)
            {
                // If it's null
                if (pooledCash[i] == null)
                {
                    // Instaniating from prefab
                    GameObject cash = Instantiate(cashPrefab);
                    cash.SetActive(false);
                    cash.transform.SetParent(cashParent.transform);
                    pooledCash[i] = cash;

                    return pooledCash[i];
                }

                // if it's inactive
                if (!pooledCash[i].activeInHierarchy)
                    return pooledCash[i];
            }
            // If it will grow
            if (willGrow)
            {
                // Creating cash
                GameObject cash = Instantiate(cashPrefab);
                // Cash uses the same scheme as coins: a destroyed slot is refilled, an inactive
                // object is free, and otherwise the pool grows.
                cash.transform.SetParent(cashParent.transform);
                pooledCash.Add(cash);
                return cash;
            }
            return null;
        }
        // If it's exp
        if (which == 2)
        {
            // Selecting from the experience array
            for (int i = 0; i < pooledExperience.Count; i++)
            {
                // If it's null
                if (pooledExperience[i] == null)
                {
                    // Instaniating from prefab
                    GameObject experience = Instantiate(experiencePrefab);
                    experience.SetActive(false);
                    experience.transform.SetParent(experienceParent.transform);
                    pooledExperience[i] = experience;

                    return pooledExperience[i];
                }

                // If it's inactive in hierarchy
                if (!pooledExperience[i].activeInHierarchy)
                    return pooledExperience[i];
            }
            // If it will grow
            if (willGrow)
            {
                // Instaniating
                GameObject exp = Instantiate(experiencePrefab);
                exp.transform.SetParent(experienceParent.transform);
                pooledExperience.Add(exp);
                return exp;
            }
            return null;
        }
        // If it's star
        if (which == 3)
        {
            // Getting from the stars array
            for (int i = 0; i < pooledStar.Count; i++)
            {
                // If it's null
                if (pooledStar[i] == null)
                {
                    // Instaniating from the prefab
                    GameObject star = Instantiate(starPrefab);
                    star.SetActive(false);
                    star.transform.SetParent(starParent.transform);
                    pooledStar[i] = star;

                    return pooledStar[i];
                }

                // If it's inactive in hierarchy
                if (!pooledStar[i].activeInHierarchy)
                    return pooledStar[i];
            }
            // If will grow
            if (willGrow)
            {
                // Instaniating from the prefab
                GameObject star = Instantiate(starPrefab);
                star.transform.SetParent(starParent.transform);
                pooledStar.Add(star);
                return star;
            }
            return null;
        }
        // If it's ball
        if (which == 4)
        {
            // Getting from the ball array
            for (int i = 0; i < pooledBall.Count; i++)
            {
                // If it's null
                if (pooledBall[i] == null)
                {
                    // Instaniating from the prefab
                    GameObject ball = Instantiate(ballPrefab);
                    ball.SetActive(false);
                    ball.transform.SetParent(ballParent.transform);
                    pooledBall[i] = ball;

                    return pooledBall[i];
                }
                // if it's not active in hierarchy
                if (!pooledBall[i].activeInHierarchy)
                    return pooledBall[i];
            }
            // If will grow
            if (willGrow)
            {
                // Instaniating
                GameObject ball = Instantiate(ballPrefab);
                ball.transform.SetParent(ballParent.transform);
                pooledBall.Add(ball);
                return ball;
            }
            // Any index outside 0 to 4 returns null.
            return null;
        }
        // If it's out of bounds
        return null;
    }
}
