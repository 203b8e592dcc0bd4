using UnityEngine;

/// <summary>
/// Base of the keyboard and on-screen pads: holds the listener and which keys are down.
/// </summary>
public class DPadController : MonoBehaviour
{
	protected DPadListener m_listener;

	// Allocated here, as the hero reads it before any controller has started.
	protected bool[] m_activeKeys = new bool[(int)DPadKey.KEY_MAX];

	public void SetListener(DPadListener listener)
	{
		m_listener = listener;
	}

	public bool IsKeyActive(DPadKey key)
	{
		return m_activeKeys[(int)key];
	}

	protected virtual void Start()
	{
	}

	protected virtual void Update()
	{
	}

	public virtual void IncomingEvent(TouchEvent touchEvent, Vector2 position, Vector2 lastPosition, int nTouchIndex)
	{
	}
}
