/*
 * Displays one line of text as a mesh whose geometry comes from a GlFont and whose renderer uses
 * that font's material. Init must run before the other calls: it adds the mesh filter and renderer
 * and creates the mesh that SetText refills on every change. Positions come in as pixels and are
 * converted to world units with the font's pixel scale.
 */
using UnityEngine;

public class GlFontString : MonoBehaviour
{
	//private members
	private GlFont			m_font;
	
	private MeshFilter		m_meshFilter;
	private MeshRenderer	m_meshRenderer;
	private Mesh			m_mesh;
	
	public string			m_text;
	private Vector2[]		m_uvs;
	private Vector3[]		m_vertices;
	
	private int				m_vertexSize;
	private Vector3			m_position;
	private Vector2			m_oPixelPosition;
	
	public static GlFontString Create()
	{
		GameObject glFontStringObject = new GameObject("FontString");
		
		return (GlFontString)glFontStringObject.AddComponent(typeof(GlFontString));
	}

	public void Init(GlFont oFont)
	{
		m_font = oFont;
		
		m_vertexSize = 0;
		
		m_meshFilter = (MeshFilter)gameObject.AddComponent(typeof(MeshFilter));
		m_meshRenderer = (MeshRenderer)gameObject.AddComponent(typeof(MeshRenderer));
		
		m_meshRenderer.material = oFont.m_material;
		
		m_meshFilter.sharedMesh = new Mesh();
		m_mesh = m_meshFilter.sharedMesh;
	}

	void OnDestroy()
	{
		Material mat = m_meshRenderer.material;
		Destroy(mat);
		Destroy(m_mesh);
	}
	
	public virtual void Release()
	{
		Destroy(this.gameObject);
	}

	public void SetOriginalPosition(Vector2 position)
	{
		m_oPixelPosition = position;
		SetPosition(m_oPixelPosition);
	}

	public void SetPosition(Vector2 position)
	{
		SetPosition(position, -1.8f);
	}

	public void SetPosition(Vector2 position, float zorder)
	{
		// The y value is negated and shifted by 384 before scaling; with scale 1, pixel (100, 50)
		// becomes (100, 334, zorder).
		position.y = -position.y;
		position.y += 384;

		m_position.x = position.x * m_font.m_fPixelScale;
		m_position.y = position.y * m_font.m_fPixelScale;
		m_position.z = zorder;

		transform.localPosition = m_position;
	}

	public Vector2 GetOriginalPosition()
	{
		return m_oPixelPosition;
	}
	
	public int GetHeight()
	{
		return m_font.GetHeight();
	}

	public void SetText(string text)
	{
		m_text = text;
		
		// Arrays hold six entries for every character, known to the font or not.
		m_vertexSize = m_text.Length * 6;
		
		m_uvs = new Vector2[m_vertexSize];
		m_vertices = new Vector3[m_vertexSize];
		
		m_font.SaveString(m_text, m_vertices, m_uvs);
		
		// Clearing first drops the old triangle list, so assigning fewer vertices than before
		// leaves no indices out of range.
		m_mesh.Clear();
		m_mesh.vertices = m_vertices;
		m_mesh.uv = m_uvs;
		
		int[] triArray = new int[m_vertexSize];
		
		// Each glyph already has its own six vertices in triangle order, so the index list is
		// simply 0..n-1.
		for(int i = 0; i < m_vertexSize; i++)
		{
			triArray[i] = i;
		}
		
		m_mesh.triangles = triArray;
	}

	public void SetVisible(bool bVisible)
	{
		m_meshRenderer.enabled = bVisible;
	}
	
	public void SetColor(float fR, float fG, float fB, float fA)
	{
		Color color = new Color(fR, fG, fB, fA);
		m_meshRenderer.material.SetColor("_Color", color);
	}
}
