using UnityEngine;




/// <summary>
/// A textured sprite placed by layout pixels. The pixel scale comes from the GfxManager on the
/// scene object "Global", which must exist before Create runs.
/// </summary>
public class UIDisplayObject : MonoBehaviour
{
	public int m_nX;
	public int m_nY;
	public int m_nWidth;
	public int m_nHeight;
	
	public float m_fXPos;
	public float m_fYPos;
	public float m_fZPos;
	public float m_fWidth;
	public float m_fHeight;
	public float m_fPixelScale;
	
	
	public Material m_material;
	
	private Sprite m_oSprite;
	public UIDisplayObject()
	{
	}
	
	public static UIDisplayObject Create(
		string name,
		int nX, int nY, 
		float fZ, 
		string fileString, 
		string altfilestring)
	{
		
		GameObject oObj = new GameObject(name);
		UIDisplayObject oJPG = (UIDisplayObject)(oObj.AddComponent(typeof(UIDisplayObject)));
		
		
		GameObject oGlobal = GameObject.Find("Global");
		GfxManager gfxm = oGlobal.GetComponent<GfxManager>();
		
		
		
		oJPG.m_fPixelScale = gfxm.m_pixelScale;
		
		oJPG.m_nX = nX;
		oJPG.m_nY = nY;
		
		
		oJPG.m_material = new Material(Shader.Find("2D Art for iPhone"));
		oJPG.m_material.mainTexture= (Texture)Resources.Load(fileString, typeof(Texture));
		if (oJPG.m_material.mainTexture == null)
		{
			
			oJPG.m_material.mainTexture= (Texture)Resources.Load(altfilestring, typeof(Texture));

		}
		
		
		int width = ((Texture)oJPG.m_material.mainTexture).width;
		int height = ((Texture)oJPG.m_material.mainTexture).height;
		
		oJPG.m_nWidth = width;
		oJPG.m_nHeight = height;
		
		
		oJPG.m_oSprite = (Sprite)oObj.AddComponent(typeof(Sprite));
		
		oJPG.m_fWidth = oJPG.m_nWidth * oJPG.m_fPixelScale;

        // fix for the last line (row 768) of ol_main
        if (oJPG.m_nHeight == 768)
        {
            oJPG.m_fHeight = (oJPG.m_nHeight+1) * oJPG.m_fPixelScale;
        }
        else
        {
            oJPG.m_fHeight = oJPG.m_nHeight * oJPG.m_fPixelScale;
        }
		
		oJPG.m_oSprite.Setup(oJPG.m_fWidth, oJPG.m_fHeight, new Vector2(0, height), new Vector2(width, height), oJPG.m_material);
		
		oJPG.m_oSprite.SetAnchor(SpriteRoot.ANCHOR_METHOD.MIDDLE_CENTER);
		
		// An image wider than 1024 pixels shifts left by half the excess. Width 1280 moves x by
		// 128, so it overhangs a 1024 span equally on both sides.
		if (oJPG.m_nWidth > 1024)
	    {
			int diff = (oJPG.m_nWidth-1024)/2;
			
			nX -= diff;
		}
		
		oJPG.m_fZPos = fZ;
		oJPG.SetPosition(nX, nY);
		oJPG.m_oSprite.autoResize = true;
		return oJPG;
	}
	
	
	/// <summary>
	/// Each instance creates its own material in Create, so that material is destroyed here.
	/// </summary>
	public void OnDestroy()
	{
		Destroy(m_material);
	}
	
	public void SetUIVisible(
		bool bVisible)
	{
		if (!bVisible)
		{
			m_oSprite.Hide (true);
		}
		else 
		{
			m_oSprite.Hide (false);
		}
	}
	
	public void SetScale(float fScale)
	{
		// Computed from the unscaled size, so repeated calls don't compound, and the right and
		// bottom edges stay put. Scale 0.5 on width 100 moves the centre 25 right.
		m_oSprite.transform.localPosition = new Vector3(m_fXPos+(m_fWidth-m_fWidth*fScale)/2 , m_fYPos-(m_fHeight-m_fHeight*fScale)/2,m_fZPos);
		m_oSprite.width = m_fWidth * fScale;
		m_oSprite.height = m_fHeight * fScale;		
	}
	
	public void SetFlip(bool bHoriz, bool bVert)
	{
		float x = 1.0f;
		float y = 1.0f;
		
		if (bHoriz)
		{
			x = -1.0f;
		}
		
		if (bVert)
		{
			y = -1.0f;
		}
			
		m_oSprite.transform.localScale = new Vector3(x,y, 1.0f);
	}
	
	public void SetAlpha(float fAlpha)
	{
		m_material.color = new Color(0.5f,0.5f,0.5f,fAlpha);
	}
	
	// rotation in degrees
	public void SetAngle(float fAngle)
	{
		m_oSprite.transform.localEulerAngles = new Vector3(0.0f, 0.0f, fAngle);
	}
	
	
	// UV coords in pixels
	public void SetUVCoords(Rect oUVRect)
	{		
		m_fWidth = oUVRect.width*m_fPixelScale;
		m_fHeight = oUVRect.height*m_fPixelScale;
		// m_fXPos and m_fYPos still hold the centre for the old size until SetPosition runs again.
		m_oSprite.Setup(m_fWidth,m_fHeight, new Vector2(oUVRect.x,oUVRect.y) , new Vector2(oUVRect.width,oUVRect.height));
		
	}
	
	public void SetPosition(int nX, int nY)
	{
		nX += 1;
		nY += 1;
		
		nY += 384;
		
		// Converts the top-left pixel to the sprite centre for the MIDDLE_CENTER anchor. nX 0 with
		// width 100 and scale 1 gives x 51.
		m_fXPos = nX * m_fPixelScale + m_fWidth*0.5f;
		m_fYPos = nY * m_fPixelScale - m_fHeight*0.5f;
		
		m_oSprite.transform.localPosition = new Vector3(m_fXPos, m_fYPos, m_fZPos);
		
	}
	
	public void SetBottomRightAnchor()
	{
		m_oSprite.SetAnchor(SpriteRoot.ANCHOR_METHOD.BOTTOM_RIGHT);
	}
	
	
	
}
