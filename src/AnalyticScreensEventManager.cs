/*
 * Static analytics hub for screen views. One parameterless delegate type backs eight events, and
 * each raise method invokes its event only when it is non-null. Because the events are static, any
 * screen can report a view without a reference to this component.
 */
using UnityEngine;


public class AnalyticScreensEventManager : MonoBehaviour
{
    public delegate void ScreenHandler();

    public static event ScreenHandler Home;

    public static event ScreenHandler Board;

    public static event ScreenHandler Lineup;

    public static event ScreenHandler Store;

    public static event ScreenHandler Chat;

    public static event ScreenHandler Division;

    public static event ScreenHandler DivisionInfo;

    public static event ScreenHandler UserRegister;

    public static void HomeEvent()
    {
        ScreenHandler handler = Home;
        if (handler != null)
        {
            handler();
        }
    }

    public static void BoardEvent()
    {
        ScreenHandler handler = Board;
        if (handler != null)
        {
            handler();
        }
    }

    public static void LineupEvent()
    {
        ScreenHandler handler = Lineup;
        if (handler != null)
        {
            handler();
        }
    }

    public static void StoreEvent()
    {
        ScreenHandler handler = Store;
        if (handler != null)
        {
            handler();
        }
    }

    public static void ChatEvent()
    {
        ScreenHandler handler = Chat;
        if (handler != null)
        {
            handler();
        }
    }

    public static void DivisionEvent()
    {
        ScreenHandler handler = Division;
        if (handler != null)
        {
            handler();
        }
    }

    /// <summary>
    /// DivisionSectionManager calls this when the division info popup opens, before it fills in the
    /// popup data.
    /// </summary>
    public static void DivisioninfoEvent()
    {
        ScreenHandler handler = DivisionInfo;
        if (handler != null)
        {
            handler();
        }
    }

    public static void UserRegisterEvent()
    {
        ScreenHandler handler = UserRegister;
        if (handler != null)
        {
            handler();
        }
    }
}
