/*
 * Turns strings into textured quad geometry using a bitmap font read from an XML description and
 * its texture under Resources. Init resolves the file, and ParseXMLNode fills a map from character
 * code to precomputed texture coordinates and pixel size while tracking the tallest glyph.
 * SaveString then fills caller-owned arrays with six vertices and six texture coordinates per
 * known character. Init must run first, since it also copies the pixel scale used to size the
 * quads.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class GlFont : MonoBehaviour {
	//private members


	private string			 				m_name;
	public Material							m_material;
	private int 			 				m_height;
	private int 			 				m_spacing;
	/// <summary>
	/// Multiplies glyph pixel sizes into world units in SaveStringVertices; it is copied from
	/// GfxManager in Init, so it stays 0 until then.
	/// </summary>
	public float							m_fPixelScale;
	private Dictionary<uint,FontCharacter>	m_characterMap = new Dictionary<uint,FontCharacter>();
	private bool							m_bInitialized;

	private struct FontCharacter
	{
		/// <summary>
		/// Six u,v pairs, one per triangle corner, in the order SaveStringVertices uses: upper
		/// left, upper right, lower left, lower right, lower left, upper right.
		/// </summary>
		public float[]			uvs;
		public int 				width;
		public int 				height;
	};

	/// <summary>
	/// Reuses an existing object with this name, so callers asking for the same name get the same
	/// component; otherwise a new object is made and the component added.
	/// </summary>
	public static GlFont Create(string name)
	{
		GameObject oGameObject = GameObject.Find(name);
		
		if(oGameObject != null)
		{
			return (GlFont)oGameObject.GetComponent(typeof(GlFont));
		}

		oGameObject = new GameObject(name);

		return (GlFont)oGameObject.AddComponent(typeof(GlFont));
	}

	void OnDestroy()
	{
		if(m_material != null)
		{
			Destroy(m_material);
		}
	}
	
	public void Init(string fontId)
	{
		// Repeat Init calls on a shared font return early, keeping the loaded map and material.
		if(m_bInitialized == true)
		{
			return;
		}

		m_height = 0;
		m_spacing = 0;
		string fileName = fontId;

		if(fontId == "classic")
		{//the builtin classic font
			fileName = "font_classic";
		}
		else if(fontId == "medium")
		{
			fileName = "font_medium";
		}
		else if(fontId == "medium_black")
		{
			fileName = "font_medium_black";
		}
		
		Load("fonts/" + fileName);

		GameObject global = GameObject.Find("Global");

		GfxManager gfxManager = global.GetComponent<GfxManager>();
		
		m_fPixelScale = gfxManager.m_pixelScale;
		
		m_bInitialized = true;
	}
	
	public virtual void Release()
	{
		Destroy(this.gameObject);
	}
	
	void Load(string filename)
	{
		m_height = 0;

		TextAsset xmlasset = Resources.Load(filename, typeof(TextAsset)) as TextAsset;

		XMLNode node = XMLParser.Parse(xmlasset.text);

		ParseXMLNode(node);
	}

	void ParseXMLNode(XMLNode node)
	{
		XMLNode baseNode = node.GetNode("GLFont>0");
		string imageFile = baseNode.GetValue("@linkedFile");
		//offset all font files
		imageFile = "fonts/" + imageFile;

		m_material = new Material(Shader.Find("2D Art for iPhone Color"));
		m_material.mainTexture = Resources.Load(imageFile, typeof(Texture)) as Texture;

		if(baseNode.GetValue("@spacing")!=null)
		{
			m_spacing = Convert.ToInt32(baseNode.GetValue("@spacing"));
		}
		
		XMLNodeList charNodes =  node.GetNodeList("GLFont>0>characters>0>char");


		foreach(XMLNode child in charNodes)
		{
			string code = child.GetValue("@code");
			string x = child.GetValue("@x");
			string y = child.GetValue("@y");
			string width = child.GetValue("@width");
			string height = child.GetValue("@height");
						
			uint nCode = (uint)Convert.ToInt32(code);		
			
			Rect charRect = new Rect(Convert.ToInt32(x), Convert.ToInt32(y), Convert.ToInt32(width), Convert.ToInt32(height));
		
			int texWidth = m_material.mainTexture.width;
			int texHeight = m_material.mainTexture.height;
			
			// The pixel rectangle is mapped to 0..1 texture space, then each edge is pulled inward
			// by half a texel to keep sampling inside the glyph. For a 256-wide texture with x=10
			// and width=20: left is 10/256=0.0390625 plus 1/512, giving 0.041015625; right is
			// 30/256=0.1171875 minus 1/512, giving 0.115234375.
			float left = charRect.x  / texWidth;
			float top = charRect.y / texHeight;
			float right = (charRect.x + charRect.width) / texWidth;
			float bottom = (charRect.y + charRect.height) / texHeight;
				
			float texelWidth = 1.0f / (texWidth * 2f);
			float texelHeight = 1.0f / (texHeight * 2f);
			
			left += texelWidth;
			top += texelHeight;
			right -= texelWidth;
			bottom -= texelHeight;
			
				
			FontCharacter fontCharacter = new FontCharacter();
			fontCharacter.uvs = new float[12];

			fontCharacter.uvs[0] = left;
			fontCharacter.uvs[1] = top;
			fontCharacter.uvs[2] = right;//right
			fontCharacter.uvs[3] = top;
			fontCharacter.uvs[4] = left;//left
			fontCharacter.uvs[5] = bottom;//bottom,left
			
			fontCharacter.uvs[6] = right;
			fontCharacter.uvs[7] = bottom;
			fontCharacter.uvs[8] = left;//left
			fontCharacter.uvs[9] = bottom;//bottom,left
			fontCharacter.uvs[10] = right;//right
			fontCharacter.uvs[11] = top;
			
			fontCharacter.width = (int)charRect.width;
			fontCharacter.height = (int)charRect.height;
			
			m_characterMap[nCode] = fontCharacter;
			
			if(charRect.height > m_height)
			{
				m_height = (int)charRect.height;
			}
		}
	}
	
	public int GetCharWidth(char character)
	{
		uint code = character;
		
		// Unknown characters are logged and count as width 0; SaveString also skips them.
		if(!m_characterMap.ContainsKey(code))
		{
			Debug.Log("UNKNOWN CHAR IN FONT (Code:" + ((uint)character) + " char:" + character + ")");
			return 0;
		}
		
		return m_characterMap[(uint)character].width;
	}

	public int GetCharHeight(char character)
	{
		return m_characterMap[(uint)character].height;
	}

	public int GetStringWidth(string text)
	{
		// Sums unscaled glyph widths only, whereas SaveStringVertices scales each width by
		// m_fPixelScale and adds m_spacing after each glyph.
		int stringWidth = 0;

		for(int i =0; i < text.Length; i++)
		{
			stringWidth += GetCharWidth(text[i]);
		}

		return stringWidth;
	}

	public int GetHeight()
	{
		return m_height;
	}

	private void SaveStringUVs(string text, Vector2[] uvs)
	{
		int index = 0;
		for(int i = 0; i < text.Length; i++)
		{
			// Characters missing from the map write nothing, so later characters' entries move up
			// and slots past the last written one keep their prior values.
			uint code = text[i];
		
			if(m_characterMap.ContainsKey(code))
			{
				FontCharacter fontCharacter = m_characterMap[code];

				for(int uvPointer = 0; uvPointer < 6; uvPointer++)
				{				
					uvs[index].x = fontCharacter.uvs[uvPointer * 2];
					// The stored v counts down from the top of the image, as the XML rectangle
					// does; Unity's v counts up from the bottom, hence 1 minus it.
					uvs[index].y = 1 - fontCharacter.uvs[uvPointer * 2 + 1];

					index ++;
				}
			}
		}
	}


	private void SaveStringVertices(string text, Vector3[] vertices)
	{
		float startX = 0;
		float startY = 0;

		int index = 0;

		for(int i = 0; i < text.Length; i++)
		{
			uint code = text[i];

			if(m_characterMap.ContainsKey(code))
			{
				FontCharacter fontCharacter = m_characterMap[code];

				float width = fontCharacter.width * m_fPixelScale;
				float height = fontCharacter.height * m_fPixelScale;
				float endX = startX + width;
				// Glyphs hang downward from the origin, with y running from 0 to -height. With
				// scale 2, width 10 and spacing 1, the first quad spans x 0..20 and the next
				// starts at 21; spacing is not scaled.
				float endY = startY - height;

				vertices[index].x = startX;//upper left - x
				vertices[index].y = startY;//upper left - y
				vertices[index].z = 0;
				index++;
				
				vertices[index].x = endX;//uppper right
				vertices[index].y = startY;//uppper right
				vertices[index].z = 0;
				index++;
				
				vertices[index].x = startX;//lower left
				vertices[index].y = endY;//lower left
				vertices[index].z = 0;
				index++;

				vertices[index].x = endX;//lower right
				vertices[index].y = endY;//lower right
				vertices[index].z = 0;
				index++;

				vertices[index].x = startX;//lower left (2nd triangle)
				vertices[index].y = endY;//lower left
				vertices[index].z = 0;
				index++;

				vertices[index].x = endX;//upper right  (2nd triangle)
				vertices[index].y = startY;//upper right
				vertices[index].z = 0;
				index++;

				startX += (width + m_spacing);
			}
		}
	}
	
	/// <summary>
	/// Both passes skip the same characters in the same order, so entry i in vertices and entry i
	/// in uvs describe the same corner.
	/// </summary>
	public void SaveString(string text, Vector3[] vertices, Vector2[] uvs)
	{
		SaveStringVertices(text, vertices);
		SaveStringUVs(text, uvs);
	}
}
