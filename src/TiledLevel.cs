/*
 * Builds a level from a Tiled XML map stored as a Unity Resources text asset. Parse reads the map
 * size, then registers each tileset in a dictionary keyed by name. It places each tile layer into
 * a fixed slot chosen by its name, with its own depth. It then decodes base64, zlib-compressed
 * binary block data into a grid and an element library. Finally it lets the subclass turn each map
 * object into a GameObject. Subclasses extend it through CreateNewGameObject, SetupBlocksData,
 * IncomingTouchEvent and BulletHit. Create adds the concrete subclass and registers it with
 * TiledManager before Load is called.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.IO;
using ComponentAce.Compression.Libs.zlib;

public abstract class TiledLevel : MonoBehaviour {

    /// <summary>
    /// One record of the block library, read from the binary data as four consecutive 16-bit values
    /// in the order BlockType, BlockParam, x, y.
    /// </summary>
    protected struct BlocksLibraryElement
    {
        public ushort BlockType;
        public ushort BlockParam;
        public ushort x;
        public ushort y;
    };

    /// <summary>
    /// BLOCK_NONE marks a grid cell with no block; the indented constants reuse small numbers that
    /// also appear among the top-level ones, so a value only means something together with the
    /// constant set it is read against.
    /// </summary>
    public const ushort BLOCK_NONE                      =	0xffff;
    public const ushort BLOCK_DIAMOND			            =	0;
        public const ushort BLOCK_DIAMOND_BLUE		    = 0;
        public const ushort BLOCK_DIAMOND_RED			=	1;
    public const ushort BLOCK_ITEMBLOCK			        =	1;
        public const ushort BLOCK_ITEMBLOCK_DIAMOND	=	0;
        public const ushort BLOCK_ITEMBLOCK_ITEM		=	1;
    public const ushort BLOCK_BIG_DIAMOND			    =	2;
    public const ushort BLOCK_WALLBLOCK			        =	3;
    //WallBlocksTypes
        public const ushort BLOCK_WALLBLOCK_NORMAL					      =	0;
        public const ushort BLOCK_WALLBLOCK_DROPS_ROCK				      =	1;
        public const ushort BLOCK_WALLBLOCK_DIAMONDS				        =	2;
        public const ushort BLOCK_WALLBLOCK_INVISIBLE_DIAMONDS		  =	3;
        public const ushort BLOCK_WALLBLOCK_INVISIBLE_WARP	    	  =	4;
    public const ushort BLOCK_CRUMBLING_BRIDGE1		        =	4;
    public const ushort BLOCK_CRUMBLING_BRIDGE2		        =	5;
    public const ushort BLOCK_NAILS				                =	6;
    
	/// <summary>
	/// m_width and m_height are in pixels (tile count times tile size), while m_gridWidth and
	/// m_gridHeight count tiles.
	/// </summary>
	protected int m_width;
    protected int m_height;
    protected int m_gridWidth;
    protected int m_gridHeight;

	/// <summary>
	/// Indexed as [x, y]; if several blockslayer nodes exist, the last one decoded wins.
	/// </summary>
	protected ushort[,] m_blocksMap = null;
    protected BlocksLibraryElement[] m_blocksLibrary = null;

    protected Dictionary<string, TiledTileset> tilesetMap = new Dictionary<string, TiledTileset>();
    /// <summary>
    /// One slot per LayerType; a slot stays null when no layer with the matching name is present.
    /// </summary>
    TiledLayer[] m_layers = new TiledLayer[(int)LayerType.Layer_Max];
	protected TiledLayer m_collisionLayer = null;
 	protected TiledLayer m_tileAnimLayer = null;
	

    /// <summary>
    /// The level path is resolved relative to a Resources folder; false is returned only when no
    /// asset is found, and parse errors are not caught here.
    /// </summary>
    public bool Load(string level) 
    {
        TextAsset tiledAsset = Resources.Load(level, typeof(TextAsset)) as TextAsset;

        if (tiledAsset == null)
        {
            return false;
        }

        XMLNode map = XMLParser.Parse(tiledAsset.text);

        Parse(map);

        return true;
    }

    public virtual void Parse(XMLNode node)
    {
        //---------- Get Main Map Attributes
        int width = Convert.ToInt32(node.GetValue("map>0>@width"));
        int height = Convert.ToInt32(node.GetValue("map>0>@height"));
        int tileWidth = Convert.ToInt32(node.GetValue("map>0>@tilewidth"));
        int tileHeight = Convert.ToInt32(node.GetValue("map>0>@tileheight"));

        m_gridWidth = width;
        m_gridHeight = height;
        m_width = m_gridWidth * tileWidth;
        m_height = m_gridHeight * tileHeight;
        
        // A GameObject named "Global" carrying a GfxManager must exist, otherwise dereferencing
        // the lookup result throws.
        GameObject global = GameObject.Find("Global");
        GfxManager gfxManager = global.GetComponent<GfxManager>();
        float pixelScale = gfxManager.m_pixelScale;		

        ////---------- Parse Tileset
        foreach (XMLNode tilesetNode in node.GetNodeList("map>0>tileset"))
        {
            string tilesetName = tilesetNode.GetValue("@name");

            TiledTileset tileset = TiledTileset.Create();
            tileset.Parse(tilesetNode);

            // Dictionary.Add throws on a second tileset with the same name.
            tilesetMap.Add(tilesetName, tileset);

            Debug.Log("After tilesetMap.Add: " + tilesetName + " : " + Time.realtimeSinceStartup);            
        }

        ////---------- Parse Layers
        float MainZ = 0;
       // Blocks_Ebene is not built as a TiledLayer; block data comes from the blockslayer nodes
       // further down.
       foreach (XMLNode layerNode in node.GetNodeList("map>0>layer"))
        {
            string layerName = layerNode.GetValue("@name");

            if (layerName != "Blocks_Ebene")
            {
                TiledLayer layer = TiledLayer.Create(layerName);
                layer.Parse(layerNode);

                // An unrecognised name falls into the Layer_BG slot and keeps the MainZ of the
                // previous layer, because MainZ is not reset per iteration; a later layer mapped
                // to the same slot replaces the earlier one.
                int layerIdx = (int)LayerType.Layer_BG;
                if (layerName == "BG_Ebene")
                {
                    layerIdx = (int)LayerType.Layer_BG;
                    MainZ = 0;
                }
                else if (layerName == "GP_Ebene")
                {
                    layerIdx = (int)LayerType.Layer_GP;
                    MainZ = -0.1f;
                }
                else if (layerName == "Anim_Ebene")
                {
                    layerIdx = (int)LayerType.Layer_Anim;
                    MainZ = -0.12f;
                }
                else if (layerName == "FG_Ebene")
                {
                    layerIdx = (int)LayerType.Layer_FG;
                    MainZ = -0.3f;
                }

                // Correct position offset to make sure the top of the level is at (0, 0)
                float h = this.m_height * pixelScale;
                layer.transform.position = new Vector3(0, -h, MainZ);

                layer.transform.parent = this.transform;

                m_layers[layerIdx] = layer;
                Debug.Log("After m_layers[layerIdx]: " + layerIdx + " : " + Time.realtimeSinceStartup);
            }
        }

        // Collision queries use the GP layer, so this is null when the map has no GP_Ebene layer.
        m_collisionLayer = GetLayer(LayerType.Layer_GP);
        m_tileAnimLayer = GetLayer(LayerType.Layer_Anim);

        //---------- Parse ByteText Blocks
        XMLNodeList blocksLayerList = node.GetNodeList("map>0>blockslayer");
        // Each blockslayer replaces m_blocksMap and m_blocksLibrary and triggers SetupBlocksData
        // again; nodes without dataext text are skipped.
        if (blocksLayerList != null)
        {
            foreach (XMLNode blocksLayerNode in blocksLayerList)
            {
                string base64 = blocksLayerNode.GetValue("dataext>0>_text");

                if (base64 == null)
                {
                    continue;
                }

                byte[] bytes = System.Convert.FromBase64String(base64);

                // uncompress
                MemoryStream zOutStream = new MemoryStream();
                // ZOutputStream built on an output stream inflates whatever compressed bytes are
                // written to it, leaving the raw block data in zOutStream.
                ZOutputStream stream = new ZOutputStream(zOutStream);
                MemoryStream input = new MemoryStream(bytes);

                CopyStream(input, stream);

                Stream zipStream = new MemoryStream(zOutStream.GetBuffer());
                BinaryReader br = new BinaryReader(zipStream);

                // read the binary block data
                int dataSize = br.ReadInt32();
                ushort blocksWidth = br.ReadUInt16();
                ushort blocksHeight = br.ReadUInt16();

                m_blocksMap = new ushort[blocksWidth, blocksHeight];
                for (int j = 0; j < blocksHeight; j++)
                {
                    for (int i = 0; i < blocksWidth; i++)
                    {
                        m_blocksMap[i, j] = br.ReadUInt16();
                    }
                }

                dataSize = br.ReadInt32();

                ushort numberOfElements = br.ReadUInt16();

                m_blocksLibrary = new BlocksLibraryElement[numberOfElements];
                for (int i = 0; i < numberOfElements; i++)
                {
                    m_blocksLibrary[i].BlockType = br.ReadUInt16();
                    m_blocksLibrary[i].BlockParam = br.ReadUInt16();
                    m_blocksLibrary[i].x = br.ReadUInt16();
                    m_blocksLibrary[i].y = br.ReadUInt16();
                }

                // Called only after both the grid and the library are filled, so overrides can
                // read either.
                SetupBlocksData(blocksWidth, blocksHeight);
            }
        }
        Debug.Log("After Blocks: " + Time.realtimeSinceStartup);

        //---------- Parse Objects 
        XMLNodeList objectList = node.GetNodeList("map>0>objectgroup>0>object");

        if (objectList != null)
        {
            foreach (XMLNode objNode in objectList)
            {
                string objName = objNode.GetValue("@name");
                string objType = objNode.GetValue("@type");

                // The base version returns null, so objects appear only when a subclass overrides
                // it; any non-null result is parented under the level.
                GameObject newObject = CreateNewGameObject(objName, objType, objNode);

                if (newObject != null)
                {
                    newObject.transform.parent = this.transform;
                }
                Debug.Log("After CreateNewGameObject: " + objName + " : " + Time.realtimeSinceStartup);
            }
        }
        
    }

    public virtual void IncomingTouchEvent(TouchEvent touchEvent, Vector2 position, Vector2 lastPosition, int nTouchIndex)  
    { }
    
    protected virtual GameObject CreateNewGameObject(string name, string type, XMLNode objNode) 
    {
        return null;
    }

    public TiledTileset GetTileset(string name)
    {
        return tilesetMap[name];
    }


    /// <summary>
    /// className must name a TiledLevel subclass, or the cast throws; the new level replaces
    /// whatever TiledManager held before.
    /// </summary>
    public static TiledLevel Create(string levelName, string className)
    {
        GameObject go = new GameObject(levelName);

        TiledLevel level = (TiledLevel)go.AddComponent(className);

        TiledManager.Instance.Level = level;

        return level;
    }


    /// <summary>
    /// Reads the input with one Read call into a buffer one byte longer than the input, then writes
    /// it and flushes so a wrapping stream such as ZOutputStream pushes its output through.
    /// </summary>
    public static void CopyStream(Stream input, Stream output)
    {
        int bufferSize = (int)input.Length + 1;
        byte[] buffer = new byte[bufferSize];
        int read = input.Read(buffer, 0, bufferSize);
        output.Write(buffer, 0, read);
        output.Flush();
    }

    /// <summary>
    /// Hook called with the decoded grid size after m_blocksMap and m_blocksLibrary are set.
    /// </summary>
    public virtual void SetupBlocksData(int width, int height)
    { }
	
    /// <summary>
    /// Returns null for a slot that no layer filled.
    /// </summary>
    public TiledLayer GetLayer(LayerType layerType)
    {
        return m_layers[(int)layerType];
    }

    public TiledLayer GetCollisionLayer()
    {
        return m_collisionLayer;
    }

    public virtual void BulletHit(Bullet bullet, Bullet.HitTarget target)
    { }

}
