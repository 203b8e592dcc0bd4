using UnityEngine;

/// <summary>
/// A translucent bubble travelling along the soda jet; SodaJet moves it by its distance from the bottle.
/// </summary>
public class SodaJetSprayBubble : SodaJetElement
{
	private float m_distance;

	public void SetDistance(float distance)
	{
		m_distance = distance;
	}

	public float GetDistance()
	{
		return m_distance;
	}
}
