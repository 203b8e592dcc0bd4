/*
 * Reads one tileset node from a Tiled map: first gid, tile size, image source, and optional
 * per-tile animation properties. Those properties are stored in an array indexed by local tile id,
 * and a non-null entry is what marks a tile as animated. TiledLevel creates and parses one
 * instance per tileset.
 */
using UnityEngine;
using System;

public class TileProperties
{
    /// <summary>
    /// Defaults apply when a property is absent: 1 frame, offset 1, duration 100, mode 0.
    /// </summary>
    public int mAnimMode; 
    public int mFrames = 1;
    public int mOffset = 1;
    public int mDuration = 100;
}

public class TiledTileset
{
    public string textureName;
    public int firstGidId;
    public int tileWidth;
    public int tileHeight;
    public TileProperties[] m_TileList;

    public void Parse(XMLNode node)
    {
        firstGidId = Convert.ToInt32(node.GetValue("@firstgid"));
        tileWidth = Convert.ToInt32(node.GetValue("@tilewidth"));
        tileHeight = Convert.ToInt32(node.GetValue("@tileheight"));

        textureName = node.GetValue("image>0>@source");
        int imageWidth = Convert.ToInt32(node.GetValue("image>0>@width"));
        int imageHeight = Convert.ToInt32(node.GetValue("image>0>@height"));

        // The array covers the whole image grid; a 256x128 image with 16-pixel tiles gives 16x8 =
        // 128 entries.
        int numberOfTilesX = imageWidth / tileWidth;
        int numberOfTilesY = imageHeight / tileHeight;

        // With no tile nodes, m_TileList stays null, which IsAnimatedTile reports as no animated
        // tiles.
        XMLNodeList tileList = node.GetNodeList("tile");
        if (tileList == null)
        {
            return;
        }

        m_TileList = new TileProperties[numberOfTilesX * numberOfTilesY];
        foreach(XMLNode tileNode in tileList)
        {
            // The id is local to this tileset and indexes m_TileList directly, so it must be below
            // the tile count.
            int id = Convert.ToInt32(tileNode.GetValue("@id"));

            string seqFrames = GetXmlProperty(tileNode, "frames");
            string offset = GetXmlProperty(tileNode, "offset");
            string duration = GetXmlProperty(tileNode, "duration");
            string animMode = GetXmlProperty(tileNode, "mode");

            TileProperties tileProp = new TileProperties();
            if (seqFrames != null)
            {
                tileProp.mFrames = Convert.ToInt32(seqFrames);
            }
            if (offset != null)
            {
                tileProp.mOffset = Convert.ToInt32(offset);
            }
            if (duration != null)
            {
                tileProp.mDuration = Convert.ToInt32(duration);
            }
            if (animMode != null)
            {
                tileProp.mAnimMode = Convert.ToInt32(animMode);
            }

            m_TileList[id] = tileProp;

        }
    }

    /// <summary>
    /// Any tile that had a tile node counts as animated, even with a single frame.
    /// </summary>
    public bool IsAnimatedTile(int tile)
    {
        if (m_TileList == null)
        {
            return false;
        }

        if (m_TileList[tile] == null)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// May return null for tiles without properties, and throws when m_TileList was never created.
    /// </summary>
    public TileProperties GetTileProperties(int tile)
    {
        return m_TileList[tile];
    }

    private string GetXmlProperty(XMLNode node, string name)
    {
        XMLNodeList propList = node.GetNodeList("properties>0>property");
        if (propList == null)
        {
            return null;
        }

        foreach (XMLNode propNode in propList)
        {
            string propName = propNode.GetValue("@name");
            if (propName == name)
            {
                return propNode.GetValue("@value");
            }
        }

        return null;
    }

    public static TiledTileset Create()
    {
        return new TiledTileset();
    }

}
