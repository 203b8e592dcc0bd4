/*
 * Logo splash that fades in, stays for SPLASH_TIME, fades out and then tells the StartupScreen
 * through SplashFinished. Its timing is driven entirely by UpdateTimed deltas.
 */
using UnityEngine;



public class SplashScreenDialog : UIDialog
{
    /// <summary>
    /// Display time, counted in the same units as the UpdateTimed delta.
    /// </summary>
    const int SPLASH_TIME = 3000;

    StartupScreen m_screen;

    public SplashScreenDialog()
    {
    }
    public static SplashScreenDialog Create()
    {
        GameObject go = new GameObject("SplashScreenDialog");
        return (SplashScreenDialog)go.AddComponent(typeof(SplashScreenDialog));
    }

    public override void Init(UIScreen oScreen)
    {
        Init(oScreen, false);
    }

    /// <summary>
    /// StartupScreen calls the one-argument Init, so splashes started there always fade in.
    /// </summary>
    public void Init(UIScreen oScreen, bool skipFadeIn)
    {

        base.Init(oScreen);

        m_screen = (StartupScreen)oScreen;

        m_timer = 0;

        if (!skipFadeIn)
        {
            FadeIn();
        }
    }

    public override void UpdateTimed(int deltat)
    {
        base.UpdateTimed(deltat);

        // Once the fade-out has started, the timer stops. SplashFinished is then called on every
        // update after the fade ends, until the screen replaces this dialog.
        if (FadingOut())
        {
            if (FadeFinished())
            {
                m_screen.SplashFinished();
            }
        }
        else
        {
            m_timer += deltat;

            // The comparison is strict. With deltas of 16, the fade-out starts on the tick that
            // brings the timer to 3008.
            if (m_timer > SPLASH_TIME)
            {
                FadeOut();
            }
        }
    }

}
