/*
 * Builds a layered horizon backdrop out of resource files and scrolls it. Load reads an XML
 * description, and for each listed layer Parse reads a binary mesh file, creates a child "layer"
 * object holding one "submesh" child per group, and records that layer's base position and scroll
 * factors. Every frame Update places each layer at its base position plus the shared offset (set
 * through SetOffset) times the layer's scroll factors, and spins the sun sprites if Load found a
 * sun node. Create makes the host object and Release tears it down along with the sun sprites.
 */
using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using Object = UnityEngine.Object;

public class HorizonManager : MonoBehaviour
{
	/// <summary>
	/// meshFilter, meshRenderer and m_mesh are overwritten for every group Parse builds, so after
	/// loading they refer only to the last submesh created.
	/// </summary>
	public MeshFilter meshFilter;
	public MeshRenderer meshRenderer;
	public Mesh m_mesh;
	/// <summary>
	/// m_aLayers, m_aScrollFactors and m_aLayerPos are parallel arrays indexed by layer number;
	/// Load sizes all three to m_nLayerCount, which bounds the loop in Update.
	/// </summary>
	public int m_nLayerCount = 0;
	public GameObject [] m_aLayers;
	public Vector2[] m_aScrollFactors;
	public Vector3 [] m_aLayerPos;
	/// <summary>
	/// Shared scroll offset that Update applies to every layer; SetOffset stores it already scaled.
	/// </summary>
	public Vector2 m_oOffset;
	private bool m_bHasSun = false;
	private UIDisplayObject [] m_oSunSprites;
	private float m_angle;
	private float m_velocity;
	private Vector2 m_position;
	private Vector2 m_scale;

	public void Load(string horizonFile)
	{
		TextAsset data = Resources.Load(horizonFile, typeof(TextAsset)) as TextAsset;

		// A missing horizon file leaves every field as it was, including any layers from an
		// earlier load.
		if (data == null)
		{
			return;
		}

		// Cleared before parsing so a sun exists only if this file declares one.
		m_bHasSun = false;

		XMLNode root = XMLParser.Parse(data.text);

		XMLNodeList layers = root.GetNodeList("layers>0>layer");

		m_nLayerCount = layers.Count;
		m_aLayers = new GameObject[m_nLayerCount];
		m_aScrollFactors = new Vector2[m_nLayerCount];
		m_aLayerPos = new Vector3[m_nLayerCount];

		int i=0;
		foreach (XMLNode node in layers)
		{
			string objFile = node.GetValue("@obj");

			// The invariant culture makes "." the decimal separator whatever the device locale is.
			float x = Convert.ToSingle(node.GetValue("@x"), CultureInfo.InvariantCulture);
			float y = Convert.ToSingle(node.GetValue("@y"), CultureInfo.InvariantCulture);
			float z = Convert.ToSingle(node.GetValue("@z"), CultureInfo.InvariantCulture);
			float scale = Convert.ToSingle(node.GetValue("@scale"), CultureInfo.InvariantCulture);
			float scrollX = Convert.ToSingle(node.GetValue("@scrollx"), CultureInfo.InvariantCulture);
			float scrollY = Convert.ToSingle(node.GetValue("@scrolly"), CultureInfo.InvariantCulture);

			// i is the slot in the per-layer arrays, so layers keep their order in the XML.
			Parse(i,objFile,x,y,z,scale,scrollX,scrollY);

			i++;
		}

		// The negative scale mirrors the whole horizon on x and y; every layer and submesh
		// inherits it as a child.
		transform.localScale = new Vector3(-1.0f,-1.0f,1.0f);

		m_oOffset = new Vector2(0.0f,0.0f);

		if (root.GetNode("sun>0") != null)
		{
			XMLNode node = root.GetNode("sun>0");
			
			float z = Convert.ToSingle(node.GetValue("@z"), CultureInfo.InvariantCulture);
			CreateSun(z);
		}
	}

	private void Update ()
	{
		for (int i = 0; i < m_nLayerCount; i++)
		{
			// Only x and y scroll; z stays at the base depth. Example: base x 10, offset x 40,
			// scroll factor 0.5 gives a local x of 10 + 40 * 0.5 = 30.
			m_aLayers[i].transform.localPosition = new Vector3(m_aLayerPos[i].x + m_oOffset.x * m_aScrollFactors[i].x, m_aLayerPos[i].y + m_oOffset.y * m_aScrollFactors[i].y, m_aLayerPos[i].z);
		}

		if (m_bHasSun)
		{
			// Seconds become whole milliseconds, truncated: a frame of 0.0166 s passes 16.
			int deltaTime = (int)(Time.deltaTime * 1000.0f);
		   	UpdateSun(deltaTime);
		}
   	}

	/// <summary>
	/// Reads the layer file as a sequence of little-endian values: an int group count, then for
	/// each group an int texture id, a float z offset, and four count-prefixed float arrays for
	/// vertex xy pairs, UV pairs, RGBA colours and int16 indices, then an int-prefixed character
	/// string naming the image and three floats of RGB.
	/// </summary>
	public void Parse(int nLayer, string file, float fX, float fY, float fZ, float fScale, float fFactorX, float fFactorY)
    {
		m_aScrollFactors[nLayer] = new Vector2(fFactorX, fFactorY);
		m_aLayerPos[nLayer] = new Vector3(fX,fY,fZ);

		// The file must exist; there is no null check before data.bytes.
		TextAsset data = Resources.Load(file) as TextAsset;

		Stream stream = new MemoryStream(data.bytes);

		BinaryReader reader = new BinaryReader(stream);

		int nGroupCount = reader.ReadInt32();

		GameObject layer = new GameObject("layer");

		layer.transform.parent = transform;
		layer.transform.localPosition = new Vector3(fX,fY,fZ);
		layer.transform.localScale = new Vector3(fScale,fScale,1.0f);

		m_aLayers[nLayer] = layer;

		for (int j = 0; j < nGroupCount; j++)
		{
			int nTextureID = reader.ReadInt32();
			float fZOffset = reader.ReadSingle();
			int nVertexCount = reader.ReadInt32();
			int nVertexFloatCount = nVertexCount;
			Vector3[] aVertices = new Vector3[nVertexCount/2];

			for (int i=0; i < nVertexCount; i++)
			{
				// Rounds each coordinate to the nearest even number by halving, rounding half up,
				// and doubling: 5.0 halves to 2.5 and becomes 6, while 4.9 halves to 2.45 and
				// becomes 4. For negatives the fractional part is negative, so -3.9 halves to
				// -1.95, keeps -1 and becomes -2.
				float fVal = reader.ReadSingle();
				float fHalfValue = fVal / 2.0f;
				int nIntHalfValue = (int)fHalfValue;
				float fFractionalHalfValue = fHalfValue - nIntHalfValue;
				if (fFractionalHalfValue < 0.5f)
				{
					fHalfValue = nIntHalfValue;
				}
				else
				{
					fHalfValue = nIntHalfValue + 1;
				}
				fVal = fHalfValue * 2.0f;

				if ((i&1) == 0)
				{
					aVertices[i/2].x = fVal;
				}
				else
				{
					aVertices[i/2].y = fVal;
				}

				aVertices[i/2].z = 0.0f;
			}
			nVertexCount = reader.ReadInt32();
			Vector2[] aUVs = new Vector2[nVertexCount/2];

			for (int i=0; i < nVertexCount; i++)
			{
				float fUVVal = reader.ReadSingle();

				if ((i&1) == 0)
				{
					aUVs[i/2].x = fUVVal;
				}
				else
				{
					// V is flipped with 1 - v, so the stored top row maps to Unity's bottom-origin
					// texture coordinates.
					aUVs[i/2].y = 1.0f - fUVVal;
				}
			}
			
			nVertexCount = reader.ReadInt32();
			int nColorCount = nVertexCount;
			Color[] aColors = new Color[nVertexCount/4];		// 4 color components
			for (int i=0; i < nVertexCount; i++)
			{
				float fColorComponent = reader.ReadSingle();				
				// i & 3 is the position within each RGBA quadruple.
				if ((i&3) == 0)
				{
					aColors[i/4].r = fColorComponent;
				}
				else if ((i&3) == 1)
				{
					aColors[i/4].g = fColorComponent;
				}
				else if ((i&3) == 2)
				{
					aColors[i/4].b = fColorComponent;
				}
				else if ((i&3) == 3)
				{
					aColors[i/4].a = fColorComponent;
				}
			}

			int nIndCount = reader.ReadInt32();
			int[] aIndices;
			// With no stored indices, one index per vertex is generated in sequence, so
			// consecutive vertex triples form triangles. nVertexFloatCount still holds the vertex
			// float count because nVertexCount was reused.
			if (nIndCount > 0)
			{
				aIndices = new int[nIndCount];
				for (int i=0; i < nIndCount; i++)
				{
					// Stored indices are 16-bit and are widened to int for Mesh.triangles.
					aIndices[i] = reader.ReadInt16();
				}
			}
			else
			{
				// Generate Indices
				aIndices = new int[nVertexFloatCount/2];
				for (int i=0; i < nVertexFloatCount/2; i++)
				{
					aIndices[i] = i;
				}				
			}

			// The image name is read one character at a time with the reader's default encoding; a
			// length of zero leaves it empty.
			int nStringLength = reader.ReadInt32();
			String strImage = String.Empty;
			if (nStringLength > 0)
			{
				char[] chars = new char[nStringLength];
				for (int i = 0; i < nStringLength; i++)
				{
					chars[i] = reader.ReadChar();
					
				}
				strImage = new String(chars);
			}


			float red = reader.ReadSingle();
			float green = reader.ReadSingle();
			float blue = reader.ReadSingle();
			// Half of the stored RGB becomes the material tint for groups without vertex colours.
			Color colorMiddle = new Color(0,0,0,0);
			colorMiddle.r = red*0.5f;
			colorMiddle.g = green*0.5f;
			colorMiddle.b = blue*0.5f;
			colorMiddle.a = 1.0f;


			bool bHasTextureID = false;
			if (bHasTextureID == false)
			{

		// create the submeshes
		GameObject subMesh = new GameObject("submesh");
		
		subMesh.transform.parent = layer.transform;
		
		meshFilter = (MeshFilter) subMesh.gameObject.AddComponent(typeof(MeshFilter));
		meshRenderer = (MeshRenderer) subMesh.gameObject.AddComponent(typeof(MeshRenderer));

		// Create Material based on attributes
		string strPath = "levels/shared/Horizon/" + strImage;
		Material mat;
		// Groups with no colour data get a textured material tinted by colorMiddle; groups with
		// colours get the vertex-coloured shader, a fixed mid-grey tint and no texture.
		if (nColorCount == 0)
		{  

			mat = new Material(Shader.Find("2D Art for iPhone Color"));
			mat.mainTexture = Resources.Load(strPath,typeof(Texture)) as Texture;
			mat.color = colorMiddle;
		}
		else
		{
			// Load Material that Supports Vertex Coloring
			mat = new Material(Shader.Find("Transparent/Vertex Colored"));
			mat.color = new Color(0.5f,0.5f,0.5f,1.0f);
		}

		meshRenderer.sharedMaterial = mat;
		meshFilter.sharedMesh = new Mesh();
		m_mesh = meshFilter.sharedMesh;


		m_mesh.Clear();
		m_mesh.vertices = aVertices;
		m_mesh.uv = aUVs;
		m_mesh.colors = aColors;
		// Triangles are assigned after vertices because Unity checks each index against the vertex
		// count already set.
		m_mesh.triangles = aIndices;


		// Two image names get fixed local placements and scales; every other submesh sits at the
		// layer origin at full scale. In all cases the stored z offset is divided by 100, so 250
		// gives a depth of 2.5.
		if (strImage == "SN_Moon")
		{
			subMesh.transform.localPosition = new Vector3(190.0f,115.0f,fZOffset/100.0f);
			subMesh.transform.localScale = new Vector3(0.6f,0.6f,1.0f);
		}
		else if (strImage == "BL_Clouds")
		{
			subMesh.transform.localPosition = new Vector3(0.0f,-10.0f,fZOffset/100.0f);
			subMesh.transform.localScale = new Vector3(0.7f,0.7f,1.0f);
		}
		else
		{
			subMesh.transform.localPosition = new Vector3(0.0f, 0.0f, fZOffset/100.0f);
			subMesh.transform.localScale = new Vector3(1.0f,1.0f,1.0f);
		}
	  }
		} // End of for loop

		reader.Close();
      	stream.Close();
   }

	public void SetOffset(Vector2 offset)
	{
		// Horizontal scroll is quartered and vertical kept whole: an offset of (100, 20) is stored
		// as (25, 20).
		m_oOffset.x = offset.x * 0.25f;
		m_oOffset.y = offset.y * 1.0f;		
	}

	public static HorizonManager Create()
	{
		GameObject pObj = new GameObject("Horizon");
		return (HorizonManager) pObj.AddComponent(typeof(HorizonManager));
	}

	public void Release()
	{
		// CreateSun never parents the sun sprites to this object, so they are destroyed one by
		// one; the layers are children and go with gameObject.
		if (m_bHasSun)
		{
			for (int i = 0; i < 4; i++)
			{
				Destroy (m_oSunSprites[i].gameObject);
			}
		}

		Destroy(gameObject);
	}

	public void CreateSun(float fZ)
	{
		// The same sun image is created four times at the same position, each copy with a
		// different flip: none, horizontal, vertical, both.
		m_oSunSprites = new UIDisplayObject[4];

		// The position is scaled by the GfxManager modifiers, x then goes through GetScaledXPos,
		// and y is negated when set.
		int x = (int) (410.0f * GfxManager.VISUAL_SCALE_MODIFIER_X);
		int y = (int) (130.0f * GfxManager.VISUAL_SCALE_MODIFIER_Y);

		int xPos = UserInterface.GetScaledXPos(x);

		for (int i = 0; i < 4; i++)
		{
			m_oSunSprites[i] = UIDisplayObject.Create("Sun",0,0,fZ,"levels/shared/Horizon/BL_Sun","");
			m_oSunSprites[i].SetPosition(xPos, -y);
			m_oSunSprites[i].SetScale(1.75f);
			m_oSunSprites[i].SetBottomRightAnchor();
			switch(i)
			{
				case 0:
					break;
				case 1:
					m_oSunSprites[i].SetFlip(true,false);
					break;
				case 2:
					m_oSunSprites[i].SetFlip(false,true);
					break;
				case 3:
					m_oSunSprites[i].SetFlip(true,true);
					break;
			}
		}

		m_angle = 0.0f;
		m_velocity = 15.0f;


		m_bHasSun = true;
	}

	public void UpdateSun(int delta)
	{
		// The angle grows by velocity times elapsed seconds: 16 ms at velocity 15 adds 0.24.
		m_angle += m_velocity * delta * 1.0f/1000.0f;

		for (int i = 0; i < 4; i++)
		{
			m_oSunSprites[i].SetAngle(m_angle);
		}
	}

}
