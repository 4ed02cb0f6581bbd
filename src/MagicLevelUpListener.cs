/*
 * Opens the magic level-up popup whenever EventManager.LevelUpMagic fires, and is subscribed only
 * while this listener is enabled.
 */
using UnityEngine;


public class MagicLevelUpListener : MonoBehaviour
{
    public MagicLevelUpAnimation holder;


    void OnEnable()
    {
        EventManager.LevelUpMagic += StartAnimation;
    }

    void OnDisable()
    {
        EventManager.LevelUpMagic -= StartAnimation;
    }

    public void StartAnimation(CardData cd, int amount)
    {
        holder.gameObject.SetActive(true);

        holder.Init(cd, amount);
    }

}
