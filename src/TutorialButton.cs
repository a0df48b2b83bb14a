/*
 * A click loads the intro scene until it has been seen and then the tutorial scene until it has
 * been played. Only after both does it perform the normal screen switch.
 */
using UnityEngine;

public class TutorialButton : SwitchScreenButton
{
    public SceneID tutorialScene = SceneID.Tutorial;

    public override void Click()
    {
        if (!LocalPlayer.HasSeenIntro)
        {
            SceneLoader.Instance.LoadScene(SceneID.Intro);
        }
        else if (!LocalPlayer.HasPlayedTutorial)
        {
            SceneLoader.Instance.LoadScene(tutorialScene);
        }
        else
        {
            base.Click();
        }
    }
}
