/*
 * Static analytics hub for progression events: player and skill upgrades, division changes, user
 * level-ups and the review screen. Each raise method copies its event into a local and invokes it
 * only when it has subscribers, so a call with nobody listening is a no-op. Because the events are
 * static, handlers attach without any instance of the component.
 */
using UnityEngine;


public class AnalyticOthersEventManager : MonoBehaviour
{
    public delegate void AchivementHandler(int division, int level);

    public delegate void IncreasePlayerHandler(int level_player, int division, int level, int cash_lost, int experience_won);

    public delegate void IncreaseSkillHandler(int level_skill, int division, int level, int cash_lost, int experience_won);

    public delegate void ReviewsHandler(int division, int level);

    /// <summary>
    /// IncreasePlayer and IncreaseSkill have separate delegate types with identical parameter
    /// lists, so one method can handle both.
    /// </summary>
    public static event IncreasePlayerHandler IncreasePlayer;

    public static event IncreaseSkillHandler IncreaseSkill;

    /// <summary>
    /// DivisionUp, DivisionDown and UserLevelUp all use AchivementHandler, so a subscriber cannot
    /// tell which event fired from the arguments alone.
    /// </summary>
    public static event AchivementHandler DivisionUp;

    public static event AchivementHandler DivisionDown;

    public static event AchivementHandler UserLevelUp;

    public static event ReviewsHandler ShowScreenReview;

    public static void IncreasePlayerEvent(int level_player, int division, int level, int cash_lost, int experience_won)
    {
        IncreasePlayerHandler handler = IncreasePlayer;
        if (handler != null)
        {
            handler(level_player, division, level, cash_lost, experience_won);
        }
    }

    public static void IncreaseSkillEvent(int level_skill, int division, int level, int cash_lost, int experience_won)
    {
        IncreaseSkillHandler handler = IncreaseSkill;
        if (handler != null)
        {
            handler(level_skill, division, level, cash_lost, experience_won);
        }
    }

    public static void DivisionUpEvent(int division, int level)
    {
        AchivementHandler handler = DivisionUp;
        if (handler != null)
        {
            handler(division, level);
        }
    }

    public static void DivisionDownEvent(int division, int level)
    {
        AchivementHandler handler = DivisionDown;
        if (handler != null)
        {
            handler(division, level);
        }
    }

    public static void UserLevelUpEvent(int division, int level)
    {
        AchivementHandler handler = UserLevelUp;
        if (handler != null)
        {
            handler(division, level);
        }
    }

    /// <summary>
    /// ReviewsHandler has the same (int, int) shape as AchivementHandler but is a distinct type.
    /// </summary>
    public static void ShowScreenReviewEvent(int division, int level)
    {
        ReviewsHandler handler = ShowScreenReview;
        if (handler != null)
        {
            handler(division, level);
        }
    }
}
