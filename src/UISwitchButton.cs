/*
 * A button that also switches between ON and OFF, showing an extra off image while OFF. When a
 * delayed release from UIButton comes due, UpdateTimed deactivates the button, toggles the state
 * and then tells the dialog about the release.
 */
using UnityEngine;



public class UISwitchButton : UIButton
{
    public enum UISwitchButtonState
    {
        SWITCH_BUTTON_ON,
        SWITCH_BUTTON_OFF
    };

    UISwitchButtonState m_buttonState;
    string m_activeName;
    string m_inactiveName;
    string m_offName;
	
	public UISwitchButton()
	{
	}

    public static UISwitchButton Create(string name)
    { 
		GameObject oObj = new GameObject(name);
		
        return (UISwitchButton)(oObj.AddComponent(typeof(UISwitchButton)));
    }
	
	public void Init(
		UIDialog oDialog, 
        int id,	
		int flags,
		string inactiveDisplayObjectName,
        string activeDisplayObjectName,
        string offDisplayObjectName)
	{
		
        // Base Init runs first. The names must be stored before SetButtonState looks the images
        // up, and all three images must already be loaded in the dialog.
        Init(oDialog, id, flags, inactiveDisplayObjectName, activeDisplayObjectName);
        m_activeName = activeDisplayObjectName;
		m_inactiveName = inactiveDisplayObjectName;
        m_offName = offDisplayObjectName;
        SetButtonState(UISwitchButtonState.SWITCH_BUTTON_ON);
	}
	
	
    public void SetButtonState(UISwitchButtonState state)
    {
        // ON hides the off image and OFF shows it; in both states the active image is hidden and
        // the inactive one shown. Without a dialog only the state is stored.
        if (m_oDialog != null)
        {
            if (state == UISwitchButtonState.SWITCH_BUTTON_ON)
            {
                m_oDialog.GetDisplayObject(m_offName).SetUIVisible(false);
            }
            else
            {
                m_oDialog.GetDisplayObject(m_offName).SetUIVisible(true);
            }

            m_oDialog.GetDisplayObject(m_activeName).SetUIVisible(false);
            m_oDialog.GetDisplayObject(m_inactiveName).SetUIVisible(true);
        }

        m_buttonState = state;
    }

    public UISwitchButtonState GetButtonState()
    {
        return m_buttonState;
    }

    void ToggleState()
    {
        if (GetButtonState() == UISwitchButtonState.SWITCH_BUTTON_ON)
        {
            SetButtonState(UISwitchButtonState.SWITCH_BUTTON_OFF);
        }
        else
        {
            SetButtonState(UISwitchButtonState.SWITCH_BUTTON_ON);
        }
    }

    protected override void UpdateTimed(int delta)
    {
        // While hidden, a pending release is not processed and waits.
        if (m_hidden)
        {
            return;
        }

        if (m_releaseTimer != 0)
        {
            // m_releaseTimer is compared as a Time.time stamp in milliseconds, with 0 meaning
            // nothing pending; e.g. 12.3456 s gives 12345.
            if ((int)(Time.time*1000.0f) - m_releaseTimer >= m_releaseDelay)
            {
                m_releaseTimer = 0;
                SetActive(false);
                // The state is toggled before the dialog is notified, so its OnTouchRelease hook
                // already sees the new state through GetButtonState.
                ToggleState();
                OnBaseRelease();
            }
        }
    }
    	
}
