/*
 * Sprite piece of the soda jet. Each timed update only calls _UpdatePosition.
 */
using UnityEngine;

public class SodaJetElement : LevelObject 
{
	private Vector2			m_scaling;
	
	protected override void Start()
	{
		base.Start();
	}	
	
	protected override void UpdateTimed(int delta)
	{
		_UpdatePosition();
	}		
	
	public void SetRotationPivot(Vector2 pivot)
	{
	
	}
	
	public void SetAngle(float angle)
	{
	}
}
