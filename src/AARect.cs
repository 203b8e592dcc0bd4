/*
 * An axis-aligned rectangle kept as min and max corners, with center, size and an overlap test.
 */
using UnityEngine;

public class AARect 
{
	public Vector2 m_vMax = new Vector2();
	public Vector2 m_vMin = new Vector2();

    public AARect()
    {
        m_vMin.x = 0;
        m_vMin.y = 0;
        m_vMax.x = 0;
        m_vMax.y = 0;
    }

    public AARect(int minX, int minY, int maxX, int maxY)
    {
        m_vMin.x = minX;
        m_vMin.y = minY;
        m_vMax.x = maxX;
        m_vMax.y = maxY;
    }

	public Vector2 GetCenter()
	{
        // Float division keeps halves: min (0,0) and max (5,6) give (2.5,3).
        return new Vector2((m_vMax.x + m_vMin.x) / 2, (m_vMax.y + m_vMin.y) / 2);
    }

    public bool Overlaps(AARect other)
    {
	    // Coordinates are cast to int before comparing, dropping fractions: 0.9 becomes 0.
	    var aX1 = (int)m_vMin.x;
	    var aX2 = (int)m_vMax.x;
	    var bX1 = (int)other.m_vMin.x;
	    var bX2 = (int)other.m_vMax.x;
	    var aY1 = (int)m_vMin.y;
	    var aY2 = (int)m_vMax.y;
	    var bY1 = (int)other.m_vMin.y;
	    var bY2 = (int)other.m_vMax.y;
	    // Edge contact is no overlap, in either order: x-ranges [0,5] and [5,9] give false.
	    if (aX2 <= bX1 || aX1 >= bX2 || aY2 <= bY1 || aY1 >= bY2)
		{
	        return false;
	    }
	    return true;
	}

	public float GetWidth()
	{
	    // Nothing keeps max above min, so a swapped rectangle gives a negative width or height.
	    return m_vMax.x - m_vMin.x;
	}

	public float GetHeight()
	{
	    return m_vMax.y - m_vMin.y;
	}
}
