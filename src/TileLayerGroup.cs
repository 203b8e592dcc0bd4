/*
 * Manages one group of a tile layer, identified by its group coordinates, together with its mesh,
 * its tileset and a UV buffer that holds four entries per tile quad. Init, SetMesh, SetTileset and
 * SetUVBuffer must all be called before Update, which advances each animated tile and, when a
 * tile's frame changes, rewrites that quad's four UVs before assigning the whole buffer back to
 * the mesh. UpdateAnimTile changes or drops the animation of one quad when its tile is replaced.
 */
using UnityEngine;
using System.Collections.Generic;


public class TileLayerGroup
{
	private Mesh m_Mesh = null;
	private int m_groupX = -1;
	private int m_groupY = -1;
	private TiledTileset m_Tileset = null;
	private List<AnimTile> m_animTiles = new List<AnimTile>();

	private int m_texWidth = 0;
	private int m_texHeight = 0;
	private int m_tileWidth = 0;
	private int m_tileHeight = 0;
	private Vector2 m_borderSize;
	
	/// <summary>
	/// Entry vertexIdx * 4 + k is corner k of that quad.
	/// </summary>
	public Vector2[] m_uv = null;
	
	public void Init(int x, int y, int texWidth, int texHeight, int tileWidth, int tileHeight, Vector2 borderSize)
	{
		m_groupX = x;
		m_groupY = y;
		m_texWidth = texWidth;
		m_texHeight = texHeight;
		m_tileWidth = tileWidth;
		m_tileHeight = tileHeight;
		m_borderSize = borderSize;
	}	
	
public bool IsOfGroup(int x, int y)
	{
		if(m_groupX == x && m_groupY == y)
		{
			return true;
		}
		return false;
	}
	
	public void AddAnimTile(AnimTile animTile)
	{
		m_animTiles.Add(animTile);
	}
	
	/// <summary>
	/// Only the first anim tile with a matching vertex id is handled; the break follows RemoveAt at
	/// once, so the list's shifted indices are never read.
	/// </summary>
	public void UpdateAnimTile(int vertexId, int tile)
	{
		for(int i = 0; i < m_animTiles.Count; i++)
		{
			AnimTile animTile = m_animTiles[i];
			if(animTile.m_vertexIdx == vertexId)
			{
				if(m_Tileset.IsAnimatedTile(tile))
				{
					animTile.Reset();
					TileProperties tileProperties = m_Tileset.GetTileProperties(tile);
					int frames = tileProperties.mFrames;
					int offset = tileProperties.mOffset;
					int duration = tileProperties.mDuration;
					int anim = tileProperties.mAnimMode;

					animTile.SetupFrames(tile, frames, offset, duration, anim);
				}
				else
				{
					m_animTiles.RemoveAt(i);
				}
				
				break;
			}
		}
	}
	
	public void SetMesh(Mesh mesh)
	{
		m_Mesh = mesh;
	}
	
	public Mesh GetMesh()
	{
		return m_Mesh;
	}
	
	public void SetTileset(TiledTileset tileset)
	{
		m_Tileset = tileset;
	}
	
	public void Update()
	{
		// With no animated tiles the mesh UVs are left as they are.
		if(m_animTiles.Count == 0)
		{
			return;
		}
		
    	for(int i=0; i<m_animTiles.Count; i++)
    	{
    		AnimTile animTile = m_animTiles[i];	
    		
			if(animTile.Update() == true)
			{
				int vertexId = animTile.m_vertexIdx;
				int tile = animTile.GetTile();
				// Tiles per texture row: with a 1024-wide texture, 32-pixel tiles and a 1-pixel
				// border, 1024 / 34 truncates to 30.
				int texTileCountX = (int)(m_texWidth  / (m_tileWidth + m_borderSize.x*2));
		
				// Column is tile % count and row is tile / count in integer arithmetic. Tile 65
				// with 30 per row is column 5, row 2, so x = 5 * 34 + 1 = 171 and, for
				// 32-pixel-high tiles, y = 2 * 34 + 1 = 69.
				float xoffset = Mathf.Floor(tile %	texTileCountX) * (m_tileWidth+m_borderSize.x*2) + m_borderSize.x;
				float yoffset = Mathf.Floor(tile / texTileCountX) * (m_tileHeight+m_borderSize.y*2) + m_borderSize.y;
				
				float x1 = xoffset;
				float x2 = x1+m_tileWidth;
				float y1 = yoffset;
				float y2 = y1+m_tileHeight;
				
				// I don't know clearly how does it affect, but it's logical to add bordersize
				// otherwise we can see some awful lines in tilemaps (affects both 2028 and 1024 maps)
				
				float offsetX = 0.125f;
				float offsetY = 0.125f;
				
				// The left and top edges move in by 0.125 pixel while the right and bottom move in
				// by 0.25, so x runs from 171.125 to 202.75 in the example above.
				x1 += offsetX;
				y1 += offsetY;
				x2 -= offsetX*2;
				y2 -= offsetY*2;

				// The corners are written in the order top-left, top-right, bottom-left,
				// bottom-right, with V flipped as 1 - y / height.
				m_uv[vertexId*4+0].x = x1/m_texWidth; m_uv[vertexId*4+0].y = 1.0f-(y1/m_texHeight);
				m_uv[vertexId*4+1].x = (x2)/m_texWidth; m_uv[vertexId*4+1].y = 1.0f-(y1/m_texHeight);
				m_uv[vertexId*4+2].x = x1/m_texWidth; m_uv[vertexId*4+2].y = 1.0f-(y2)/m_texHeight;
				m_uv[vertexId*4+3].x = (x2)/m_texWidth; m_uv[vertexId*4+3].y = 1.0f-(y2)/m_texHeight;
 			}
    	}

        // The whole buffer is assigned again because Mesh.uv takes a copy of the array.
        m_Mesh.uv = m_uv;
 	}
	
	/// <summary>
	/// Runs the same pass as Update's loop: it advances every animated tile and rewrites the UVs of
	/// those whose frame changed.
	/// </summary>
	public void SetTile(int nX, int nY, int nTileIndex)
	{
		for(int i=0; i<m_animTiles.Count; i++)
		{
			AnimTile animTile = m_animTiles[i];	
			
			if(animTile.Update() == true)
			{
				int vertexId = animTile.m_vertexIdx;
				int tile = animTile.GetTile();
				int texTileCountX = (int)(m_texWidth  / (m_tileWidth + m_borderSize.x*2));

				float xoffset = Mathf.Floor(tile %	texTileCountX) * (m_tileWidth+m_borderSize.x*2) + m_borderSize.x;
				float yoffset = Mathf.Floor(tile / texTileCountX) * (m_tileHeight+m_borderSize.y*2) + m_borderSize.y;
				
				float x1 = xoffset;
				float x2 = x1+m_tileWidth;
				float y1 = yoffset;
				float y2 = y1+m_tileHeight;
				
				// I don't know clearly how does it affect, but it's logical to add bordersize
				// otherwise we can see some awful lines in tilemaps (affects both 2028 and 1024 maps)
				
				float offsetX = 0.125f;
				float offsetY = 0.125f;
				
				x1 += offsetX;
				y1 += offsetY;
				x2 -= offsetX*2;
				y2 -= offsetY*2;
								
				m_uv[vertexId*4+0].x = x1/m_texWidth; m_uv[vertexId*4+0].y = 1.0f-(y1/m_texHeight);
				m_uv[vertexId*4+1].x = (x2)/m_texWidth; m_uv[vertexId*4+1].y = 1.0f-(y1/m_texHeight);
				m_uv[vertexId*4+2].x = x1/m_texWidth; m_uv[vertexId*4+2].y = 1.0f-(y2)/m_texHeight;
				m_uv[vertexId*4+3].x = (x2)/m_texWidth; m_uv[vertexId*4+3].y = 1.0f-(y2)/m_texHeight;
			}
		}

		m_Mesh.uv = m_uv;
	}
		
	public void SetUVBuffer(Vector2[] uvBuffer)
	{
		// Stores the array reference, so later writes land in the caller's array too.
		m_uv = uvBuffer;
	}
}
