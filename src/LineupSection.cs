/*
 * After the base move-in, activates the panel again and starts the lineup tutorial.
 */
using UnityEngine;

public class LineupSection : MenuSection
{
    public override void MoveIn()
    {
        base.MoveIn();
        panel.SetActive(true);

        LineupTutorialManager.instance.InitTutorial();
    }
}
