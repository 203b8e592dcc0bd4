// Stand-in for the sprite library's SpriteRoot: a quad mesh with size, anchor, UVs and a show/hide toggle.
using UnityEngine;

public class SpriteRoot : MonoBehaviour
{
	// Where the quad sits on the transform
	public enum ANCHOR_METHOD
	{
		UPPER_LEFT,
		MIDDLE_CENTER,
		BOTTOM_RIGHT,
		TEXTURE_OFFSET		// the frame's top left offset places it
	}

	// Size follows the frame
	public bool autoResize;

	protected float m_width;
	protected float m_height;
	protected ANCHOR_METHOD m_anchor = ANCHOR_METHOD.UPPER_LEFT;
	protected Vector3 m_offset = new Vector3(0, 0, 0);
	protected Vector2 m_frameOffset = new Vector2(0, 0);
	protected Rect m_uvs = new Rect(0, 0, 1, 1);
	protected Vector2 m_pixelDims = new Vector2(0, 0);
	protected Mesh m_mesh;
	protected MeshRenderer m_renderer;

	protected void Awake()
	{
		MeshFilter filter = GetComponent<MeshFilter>();
		if (filter == null)
		{
			filter = gameObject.AddComponent<MeshFilter>();
		}
		m_renderer = GetComponent<MeshRenderer>();
		if (m_renderer == null)
		{
			m_renderer = gameObject.AddComponent<MeshRenderer>();
		}
		if (m_renderer.sharedMaterial == null)
		{
			m_renderer.sharedMaterial = new Material(Shader.Find("2D Art for iPhone"));
		}
		m_mesh = new Mesh();
		filter.mesh = m_mesh;
		UpdateMesh();
	}

	public float width
	{
		get { return m_width; }
		set { m_width = value; UpdateMesh(); }
	}

	public float height
	{
		get { return m_height; }
		set { m_height = value; UpdateMesh(); }
	}

	// Quad of w x h world units showing the texture area given in pixels
	public void Setup(float w, float h, Vector2 lowerLeftPixel, Vector2 pixelDims, Material m)
	{
		m_renderer.sharedMaterial = m;
		Setup(w, h, lowerLeftPixel, pixelDims);
	}

	public void Setup(float w, float h, Vector2 lowerLeftPixel, Vector2 pixelDims)
	{
		m_width = w;
		m_height = h;
		m_pixelDims = pixelDims;
		SetLowerLeftPixel(lowerLeftPixel);
	}

	// Pixel rows count from the top of the texture; a zero pixel size leaves the UVs to the frames
	public void SetLowerLeftPixel(Vector2 llp)
	{
		Material mat = m_renderer.sharedMaterial;
		Texture tex = mat != null ? mat.mainTexture : null;
		if (tex != null && m_pixelDims.x != 0 && m_pixelDims.y != 0)
		{
			m_uvs = new Rect(llp.x / tex.width, 1 - llp.y / tex.height, m_pixelDims.x / tex.width, m_pixelDims.y / tex.height);
		}
		UpdateMesh();
	}

	public void SetAnchor(ANCHOR_METHOD a)
	{
		m_anchor = a;
		UpdateMesh();
	}

	// Shifts the drawn quad
	public void SetOffset(Vector3 o)
	{
		m_offset = o;
		UpdateMesh();
	}

	// Renderer off or on only; the object stays active and animations run on
	public void Hide(bool hide)
	{
		m_renderer.enabled = !hide;
	}

	// Four corners (top left, bottom left, bottom right, top right) and two triangles
	protected void UpdateMesh()
	{
		if (m_mesh == null)
		{
			return;
		}
		float l = 0, t = 0;
		switch (m_anchor)
		{
			case ANCHOR_METHOD.MIDDLE_CENTER: l = -m_width / 2; t = m_height / 2; break;
			case ANCHOR_METHOD.BOTTOM_RIGHT: l = -m_width; t = m_height; break;
			case ANCHOR_METHOD.TEXTURE_OFFSET: l = m_frameOffset.x; t = m_frameOffset.y; break;
		}
		l += m_offset.x;
		t += m_offset.y;
		float r = l + m_width, b = t - m_height, z = m_offset.z;
		m_mesh.Clear();
		m_mesh.vertices = new Vector3[] { new Vector3(l, t, z), new Vector3(l, b, z), new Vector3(r, b, z), new Vector3(r, t, z) };
		m_mesh.uv = new Vector2[] { new Vector2(m_uvs.x, m_uvs.yMax), new Vector2(m_uvs.x, m_uvs.y), new Vector2(m_uvs.xMax, m_uvs.y), new Vector2(m_uvs.xMax, m_uvs.yMax) };
		m_mesh.triangles = new int[] { 0, 3, 2, 0, 2, 1 };
	}
}
