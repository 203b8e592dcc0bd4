/*
 * Wraps one textured sprite for a dialog image. Create loads the texture, falling back to a second
 * path, and sizes the sprite from the texture's pixels times the pixel scale of the Global
 * object's GfxManager. It then places the sprite with SetPosition, which turns an integer layout
 * position into a world position for the centre-anchored sprite. The other methods change the
 * sprite's visibility, scale, flip, tint, rotation or texture rectangle.
 */
using UnityEngine;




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
		UIDisplayObject oImage = (UIDisplayObject)(oObj.AddComponent(typeof(UIDisplayObject)));
		
		
		// Requires a scene object named Global with a GfxManager; otherwise oGlobal or gfxManager
		// is null and the next line throws.
		GameObject oGlobal = GameObject.Find("Global");
		GfxManager gfxManager = oGlobal.GetComponent<GfxManager>();
		
		
		
		oImage.m_fPixelScale = gfxManager.m_pixelScale;
		
		oImage.m_nX = nX;
		oImage.m_nY = nY;
		
		
		oImage.m_material = new Material(Shader.Find("2D Art for iPhone"));
		oImage.m_material.mainTexture= (Texture)Resources.Load(fileString, typeof(Texture));
		if (oImage.m_material.mainTexture == null)
		{
			
			// If neither path loads, mainTexture stays null and reading its width below throws.
			oImage.m_material.mainTexture= (Texture)Resources.Load(altfilestring, typeof(Texture));

		}
		
		
		int width = oImage.m_material.mainTexture.width;
		int height = oImage.m_material.mainTexture.height;
		
		oImage.m_nWidth = width;
		oImage.m_nHeight = height;
		
		
		oImage.m_oSprite = (Sprite)oObj.AddComponent(typeof(Sprite));
		
		oImage.m_fWidth = oImage.m_nWidth * oImage.m_fPixelScale;

        // fix for the last line (row 768) of ol_main
        if (oImage.m_nHeight == 768)
        {
            oImage.m_fHeight = (oImage.m_nHeight+1) * oImage.m_fPixelScale;
        }
        else
        {
            oImage.m_fHeight = oImage.m_nHeight * oImage.m_fPixelScale;
        }
		
		oImage.m_oSprite.Setup(oImage.m_fWidth, oImage.m_fHeight, new Vector2(0, height), new Vector2(width, height), oImage.m_material);
		
		oImage.m_oSprite.SetAnchor(SpriteRoot.ANCHOR_METHOD.MIDDLE_CENTER);
		
		// An image wider than the target screen moves left by half the excess so it stays centred;
		// with a target width of 1024, a 1124-pixel image moves 50 pixels. m_nX keeps the
		// unshifted value.
		if (oImage.m_nWidth > UserInterface.TARGET_SCREEN_WIDTH)
	    {
			int diff = (oImage.m_nWidth-UserInterface.TARGET_SCREEN_WIDTH)/2;
			
			nX -= diff;
		}
		
		oImage.m_fZPos = fZ;
		oImage.SetPosition(nX, nY);
		oImage.m_oSprite.autoResize = true;
		return oImage;
	}
	
	
	public void OnDestroy()
	{
		// The material was made with new Material in Create and belongs to this object.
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
		// Keeps the top-left corner where SetPosition put it: with width 200 and scale 0.5 the
		// centre moves 50 right and the width becomes 100. It starts from the stored unscaled
		// values, so repeated calls do not add up.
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
		// Changes the size but not m_fXPos or m_fYPos, so the centre stays put rather than the
		// corner.
		m_fWidth = oUVRect.width*m_fPixelScale;
		m_fHeight = oUVRect.height*m_fPixelScale;
		m_oSprite.Setup(m_fWidth,m_fHeight, new Vector2(oUVRect.x,oUVRect.y) , new Vector2(oUVRect.width,oUVRect.height));
		
	}
	
	public void SetPosition(int nX, int nY)
	{
		// Trace: layout y 100 arrives as -100 and becomes -100 + 1 + 384 = 285; the centre y is
		// 285 times the pixel scale minus half the height. Adding half the size to x and
		// subtracting it from y makes (nX, nY) the top-left corner of the centre-anchored sprite.
		nX += 1;
		nY += 1;
		
		nY += 384;
		
		m_fXPos = nX * m_fPixelScale + m_fWidth*0.5f;
		m_fYPos = nY * m_fPixelScale - m_fHeight*0.5f;
		
		m_oSprite.transform.localPosition = new Vector3(m_fXPos, m_fYPos, m_fZPos);
		
	}
	
	public void SetBottomRightAnchor()
	{
		m_oSprite.SetAnchor(SpriteRoot.ANCHOR_METHOD.BOTTOM_RIGHT);
	}
	
	
	
}
