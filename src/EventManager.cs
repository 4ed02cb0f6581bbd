/*
 * Acts as a global event hub. Static events announce level and division changes, card upgrades,
 * menu sections, user and rival data, purchases, box openings, scene loads and settings changes,
 * and each event has a matching raise method. Any code can subscribe or raise without an instance
 * of the component. Raising an event with no subscribers does nothing; with subscribers, handlers
 * run synchronously in subscription order on the caller's thread.
 */
using UnityEngine;
using System.Collections.Generic;

public class EventManager : MonoBehaviour{

    /// <summary>
    /// One int signature serves LevelUp, DivisionUp, DivisionDown and LevelUpAnim; for the division
    /// events the int is the new division.
    /// </summary>
    public delegate void LevelUpHandler(int newLvl);
    /// <summary>
    /// Static events keep each subscriber referenced until it unsubscribes, so a destroyed
    /// component that is still subscribed still gets called.
    /// </summary>
    public static event LevelUpHandler LevelUp;
    public static event LevelUpHandler DivisionUp;
    public static event LevelUpHandler DivisionDown;
    /// <summary>
    /// Passes the upgraded card and an amount; player and magic card upgrades share this signature.
    /// </summary>
    public delegate void LevelUpPlayerHandler(CardData cd, int amount);
    public static event LevelUpPlayerHandler LevelUpPlayer;
    public static event LevelUpPlayerHandler LevelUpMagic;
    public delegate void SectionLoadedHandler(MenuSection section);
    /// <summary>
    /// This parameterless signature is reused for keeper updates and for both photo-loaded events.
    /// </summary>
    public delegate void UserInfoUpdatedHandler();
    public delegate void GoalBoxUpdatedHandler(int amount);
    public static event LevelUpHandler LevelUpAnim;
    public static event SectionLoadedHandler SectionLoaded;
    public static event SectionLoadedHandler SectionUnLoaded;
    public static event UserInfoUpdatedHandler UserInfoUpdated;
    public static event UserInfoUpdatedHandler KeeperUpdated;
    public static event GoalBoxUpdatedHandler GoalBoxUpdated;
    public static event UserInfoUpdatedHandler UserPhotoLoaded;
    public static event UserInfoUpdatedHandler RivalPhotoLoaded;

    public delegate void BuyCashHandler();
    public static event BuyCashHandler BuyCash;
    public static event BuyCashHandler IAPLoadedFromStore;

    /// <summary>
    /// Hands the rewards list to subscribers by reference, together with the box rarity.
    /// </summary>
    public delegate void OpenBoxHandler(List<RewardBase> rewards, BoxType rarity);
    public static event OpenBoxHandler OpenBox;
    public delegate void OpenBoxDidFinishHandler();
    public static event OpenBoxDidFinishHandler OpenBoxDidFinish;

    public delegate void StartedLoadingSceneHandler();
    public static event StartedLoadingSceneHandler SceneLoadingStarted;

    public delegate void SettingsChanged(bool active);
    public static event SettingsChanged SoundSettingsChanged;
    public static event SettingsChanged EffectsSettingsChanged;

    /// <summary>
    /// Reuses the parameterless box-finished signature.
    /// </summary>
    public static event OpenBoxDidFinishHandler VideoSeen;
    /// <summary>
    /// Copying the event to a local before the null check means a handler removed between the check
    /// and the call cannot cause a NullReferenceException; every raise method below follows this
    /// pattern.
    /// </summary>
    public static void SoundSettingsChangedEvent(bool active) {
        var handler = SoundSettingsChanged;
        if (handler != null) {
            // An exception thrown by one handler propagates to the caller and stops the remaining
            // handlers.
            handler(active);
        }
    }

    public static void EffectsSettingsChangedEvent(bool active) {
        var handler = EffectsSettingsChanged;
        if (handler != null) {
            handler(active);
        }
    }

    public static void SceneLoadingStartedEvent() {
        var handler = SceneLoadingStarted;
        if (handler != null) {
            handler();
        }
    }

    public static void BuyCashEvent() {
        var handler = BuyCash;
        if (handler != null) {
            handler();
        }
    }

    public static void OpenBoxDidFinishEvent() {
        var handler = OpenBoxDidFinish;
        if (handler != null) {
            handler();
        }
    }

    public static void VideoSeenEvent() {
        var handler = VideoSeen;
        if (handler != null) {
            handler();
        }
    }

    public static void OpenBoxEvent(List<RewardBase> rewards, BoxType rarity) {
        var handler = OpenBox;
        if (handler != null) {
            handler(rewards, rarity);
        }
    }

    public static void IAPLoadedFromStoreEvent() {
        var handler = IAPLoadedFromStore;
        if (handler != null) {
            handler();
        }
    }

    public static void LevelUpEvent(int newLvl) {
        var handler = LevelUp;
        if (handler != null) {
            handler(newLvl);
        }
    }
    /// <summary>
    /// Division moves use their own events, so LevelUp subscribers are not told about them.
    /// </summary>
    public static void DivisionUpEvent(int newDivision) {
        var handler = DivisionUp;
        if (handler != null) {
            handler(newDivision);
        }
    }
    public static void DivisionDownEvent(int newDivision) {
        var handler = DivisionDown;
        if (handler != null) {
            handler(newDivision);
        }
    }

    public static void LevelUpPlayerEvent(CardData cd, int amount) {
        var handler = LevelUpPlayer;
        if (handler != null) {
            handler(cd, amount);
        }
    }

    public static void LevelUpMagicEvent(CardData cd, int amount) {
        var handler = LevelUpMagic;
        if (handler != null) {
            handler(cd, amount);
        }
    }

    public static void LevelUpAnimEvent(int newLvl) {
        var handler = LevelUpAnim;
        if (handler != null) {
            handler(newLvl);
        }
    }

    public static void SectionLoadedEvent(MenuSection section) {
        var handler = SectionLoaded;
        if (handler != null) {
            handler(section);
        }
    }
    public static void SectionUnLoadedEvent(MenuSection section) {
        var handler = SectionUnLoaded;
        if (handler != null) {
            handler(section);
        }
    }

    public static void UserInfoUpdatedEvent() {
        var handler = UserInfoUpdated;
        if (handler != null) {
            handler();
        }
    }

    public static void KeeperUpdatedEvent() {
        var handler = KeeperUpdated;
        if (handler != null) {
            handler();
        }
    }

    public static void GoalBoxUpdatedEvent(int amount) {
        var handler = GoalBoxUpdated;
        if (handler != null) {
            handler(amount);
        }
    }

    public static void UserPhotoLoadedEvent() {
        var handler = UserPhotoLoaded;
        if (handler != null) {
            handler();
        }
    }

    public static void RivalPhotoLoadedEvent() {
        var handler = RivalPhotoLoaded;
        if (handler != null) {
            handler();
        }
    }
}
