/*
 * Opens the player level-up popup when EventManager.LevelUpPlayer fires, while this listener is
 * enabled. Init runs on the popup while it is still inactive, and the popup is shown after.
 */
using UnityEngine;

public class PlayerLevelUpListener : MonoBehaviour
{
    public PlayerLevelUpAnimation holder;

    void OnEnable()
    {
        EventManager.LevelUpPlayer += StartAnimation;
    }

    void OnDisable()
    {
        EventManager.LevelUpPlayer -= StartAnimation;
    }

    public void StartAnimation(CardData cd, int amount)
    {
        holder.Init(cd, amount);
        holder.gameObject.SetActive(true);
    }

}
