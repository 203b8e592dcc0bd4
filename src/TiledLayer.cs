/*
 * Builds one tile layer of a Tiled map from its XML node. Parse reads the size and the tileset,
 * and can fill the CollisionHandler singleton from a colour-coded texture. It then decodes the
 * base64 tile words (optionally zlib-streamed) into a bottom-up grid and calls CreateTileGroups.
 * CreateTileGroups splits that grid into meshes of at most 30x30 tiles, each wrapped in a
 * TileLayerGroup that Update ticks every frame. SetTile and GetTile take top-origin rows. SetTile
 * re-finds a tile's quad by walking the group in the same column-then-row order that CreateGroup
 * used to build it.
 */
using UnityEngine;
using System.IO;
using ComponentAce.Compression.Libs.zlib;
using System;
using System.Collections.Generic;
using System.Collections;


public class TiledLayer : MonoBehaviour {

	/// <summary>
	/// Flag values tested against the upper 16 bits of each tile word after Parse shifts them down:
	/// bit 16 of the raw word becomes FLIP_HORIZONTAL and bit 17 becomes FLIP_VERTICAL.
	/// </summary>
	private const int FLIP_NONE = 0;
	private const int FLIP_HORIZONTAL = 1;
	private const int FLIP_VERTICAL = 2;

	int m_tilesx;
	int m_tilesy;
	int mLayerSizeX;
	int mLayerSizeY;
	/// <summary>
	/// Tile index per cell, relative to the tileset's first gid, or -1 when empty; row 0 is the
	/// bottom row, the reverse of the file order.
	/// </summary>
	int[] mTiles;
	int[] mTileFlags;
	/// <summary>
	/// Tiles per mesh along x and y; groups at the right or top edge may be smaller.
	/// </summary>
	Vector2 mGroupSize = new Vector2(30, 30);
	Material mLayerMat;
	int mTileWidth;
	int mTileHeight;
	int mWidth;
	int mHeight;
	/// <summary>
	/// Padding in pixels around each tile in the texture; it is zero here, so the UV maths reduces
	/// to plain tile-sized cells.
	/// </summary>
	Vector2 mBorderSize = new Vector2(0, 0);
	TiledTileset mTileset;
	int mTextureWidth;
	int mTextureHeight;
	List<TileLayerGroup> m_tiledLayerGroups = new List<TileLayerGroup>();

	protected virtual void Awake() {
	}

	/// <summary>
	/// The group meshes and the material were created at runtime with new, so Unity does not remove
	/// them with the GameObject; they are destroyed here explicitly.
	/// </summary>
	void OnDestroy()
	{
		for(int i = 0; i < m_tiledLayerGroups.Count; i++)
		{
			UnityEngine.Object.Destroy(m_tiledLayerGroups[i].GetMesh());
		}
		UnityEngine.Object.Destroy(mLayerMat);
	}

	/// <summary>
	/// Must run before Update, GetTile or SetTile, because it allocates mTiles, mTileFlags and the
	/// groups those methods read.
	/// </summary>
	public void Parse(XMLNode node) {
		int width = Convert.ToInt32(node.GetValue("@width"));
		int height = Convert.ToInt32(node.GetValue("@height"));
		mLayerSizeX = width;
		mLayerSizeY = height;

		TiledTileset tileset = GetTileset(node);
		// A null result means the layer has no "collision" property, and every collision step
		// below is skipped.
		string collisionSheet = GetCollisionChar(node);

		mTileset = tileset;
		int first_gid = tileset.firstGidId;
		int tile_width = tileset.tileWidth;
		int tile_height = tileset.tileHeight;
		mTileWidth = tile_width;
		mTileHeight = tile_height;

		mWidth = width * tile_width;
		mHeight = height * tile_height;
		if(collisionSheet != null) {
			CollisionHandler.Instance.Create(width * tile_width, height * tile_height);

			string strColFilename = "levels/";
			strColFilename += collisionSheet;

			Texture2D textureCol = (Texture2D)Resources.Load(strColFilename);
			int texture_col_height = textureCol.height;
			int texture_col_width = textureCol.width;

			CollisionHandler.Instance.CreateCollisionData(texture_col_width, texture_col_height);

			// Unity's GetPixel counts y from the bottom, so the flipped read makes collision row 0
			// the texture's top row. Only exact pure red, green or blue pixels set data; any other
			// colour leaves the cell as CreateCollisionData left it.
			for(int y = 0; y < texture_col_height; y++) {
				for(int x = 0; x < texture_col_width; x++) {
					Color color = textureCol.GetPixel(x, texture_col_height - 1 - y);

					if(color == Color.red) {
						CollisionHandler.Instance.SetCollisionData(x, y, (int)BaseCollisionData.COLLISION.COLLISION_BLOCK);
					} else if(color == Color.green) {
						CollisionHandler.Instance.SetCollisionData(x, y, (int)BaseCollisionData.COLLISION.COLLISION_GROUND);
					} else if(color == Color.blue) {
						CollisionHandler.Instance.SetCollisionData(x, y, (int)BaseCollisionData.COLLISION.COLLISION_TRIGGER);
					}
				}
			}
		}

		// Resources.Load takes a path without extension under a Resources folder, hence the
		// directory and extensionless name joined under "levels/".
		Material mat = new Material(Shader.Find("2D Art for iPhone"));
		string strFilename = "levels/" + System.IO.Path.GetDirectoryName(tileset.textureName) + "/" + System.IO.Path.GetFileNameWithoutExtension(tileset.textureName);
		mat.mainTexture = Resources.Load(strFilename) as Texture;
		mLayerMat = mat;

		int texture_width = mat.mainTexture.width;
		int texture_height = mat.mainTexture.height;
		mTextureWidth = texture_width;
		mTextureHeight = texture_height;
		// Texture size in whole tiles, by integer division; only SetIndex uses these counts.
		m_tilesx = texture_width / tile_width;
		m_tilesy = texture_height / tile_height;

		int width_in_tiles = Convert.ToInt32(node.GetValue("@width"));
		string compression = node.GetValue("data>0>@compression");
		int[] tiles;
		string data = node.GetValue("data>0>_text");
		byte[] binaryData = System.Convert.FromBase64String(data);

		// The decoded bytes are written through a ZOutputStream into bw. GetBuffer returns bw's
		// whole internal buffer, which can be longer than the bytes written; the tile loop reads
		// only mLayerSizeX*mLayerSizeY words, so any extra length is never read.
		if (compression == "zlib") {
			MemoryStream bw = new MemoryStream();
			ZOutputStream compressionStream = new ZOutputStream(bw);
			MemoryStream br = new MemoryStream(binaryData);
			CopyStream(br, compressionStream);
			binaryData = bw.GetBuffer();
			br.Close();
			bw.Close();
			compressionStream.Close();
		}

		int size = mLayerSizeX * mLayerSizeY;
		tiles = new int[size];
		mTiles = new int[size];
		mTileFlags = new int[size];
		// Each tile is a little-endian 32-bit word. For example, bytes 07 00 01 00 give
		// 0x00010007. A cell whose four bytes lie past the end of the data stays 0, which the next
		// loop treats as empty.
		for (int i = 0; i < size; i++) {
			tiles[i] = 0;
			if ((i + 1) * 4 <= binaryData.Length) {
				tiles[i] |= binaryData[i * 4 + 3] & 0xFF;
				tiles[i] <<= 8;
				tiles[i] |= binaryData[i * 4 + 2] & 0xFF;
				tiles[i] <<= 8;
				tiles[i] |= binaryData[i * 4 + 1] & 0xFF;
				tiles[i] <<= 8;
				tiles[i] |= binaryData[i * 4] & 0xFF;
			}
		}

		int index = 0;
		foreach (int tile in tiles) {
			// Continuing 0x00010007: tile_real is 7 and flip_flags becomes 1, which marks a
			// horizontal flip.
			int tile_real = tile & 0xFFFF;
			int flip_flags = (int)(tile & 0xFFFF0000);
			flip_flags >>= 16;

			int curr_row = index / width_in_tiles;
			int col = (index - curr_row * width_in_tiles);
			// The file lists the top row first. With a height of 20, file row 0 is stored at row
			// 19, so mTiles is bottom-up while collision calls keep the file row.
			int inverted_row = mLayerSizeY - curr_row - 1;
			int target_index = col + inverted_row * mLayerSizeX;
			mTiles[target_index] = -1;
			mTileFlags[target_index] = flip_flags;
			// Gid 0 means no tile. The -1 test excludes an all-ones word, whose low half 0xFFFF
			// would otherwise pass.
			if (tile_real > 0 && tile != -1) {
				mTiles[target_index] = tile_real - first_gid;
				if(collisionSheet != null) {
					// Only the two flip bits are passed on as a byte.
					CollisionHandler.Instance.SetCollisionTile(col, curr_row, (tile_real - first_gid));
					CollisionHandler.Instance.SetCollisionTileFlip(col, curr_row, (byte)(flip_flags & 3));
				}
			}
			index++;
		}

		CreateTileGroups();

		// The layer sits at the origin and is scaled by the pixel scale of the GfxManager on the
		// "Global" object, so one tile pixel maps to that many world units.
		transform.position = new Vector3(0, 0, 0);
		GameObject go = GameObject.Find("Global");
		GfxManager gm = go.GetComponent<GfxManager>();
		float pixel_scale = gm.m_pixelScale;
		transform.localScale = new Vector3(pixel_scale, pixel_scale, pixel_scale);
	}

	void CreateTileGroups() {
		float groups_x = mLayerSizeX / mGroupSize.x;
		float groups_y = mLayerSizeY / mGroupSize.y;
		// A partial group is rounded up. A layer 65 tiles wide gives 65/30 = 2.17, so 3 columns of
		// groups, and the last covers columns 60 to 64.
		int ngroups_x = Mathf.CeilToInt(groups_x);
		int ngroups_y = Mathf.CeilToInt(groups_y);

		for(int row = 0; row < ngroups_y; row++) {
			for(int col = 0; col < ngroups_x; col++) {
				CreateGroup(col, row);
			}
		}
	}

	public void Update()
	{
		for(int i = 0; i < m_tiledLayerGroups.Count; i++)
		{
			m_tiledLayerGroups[i].Update();
		}
	}

	/// <summary>
	/// Builds one mesh for group (groupX, groupY), with one quad per non-empty cell. The quads are
	/// ordered column by column and bottom to top within each column; SetTile depends on exactly
	/// this order to find a quad's index.
	/// </summary>
	void CreateGroup(int groupX, int groupY) {
		GameObject go = new GameObject("group_" + groupX + "_" + groupY);
		Transform tr = go.transform;
		tr.transform.parent = this.transform;
		tr.localPosition = new Vector3((float)groupX * mTileWidth * mGroupSize.x, (float)groupY * mTileHeight * mGroupSize.y);
		tr.localScale = new Vector3(1, 1.001f, 1);
		Quaternion axis_rot = tr.localRotation;
		axis_rot.eulerAngles = new Vector3(0, 0, 0);
		tr.localRotation = axis_rot;

		MeshRenderer mr = go.AddComponent<MeshRenderer>();
		MeshFilter mf = go.AddComponent<MeshFilter>();
		Mesh mesh = mf.sharedMesh = new Mesh();
		mr.sharedMaterial = mLayerMat;

		ArrayList valid_tiles = new ArrayList();
		// The column loop is outer and the row loop inner, and the bounds are clipped to the layer
		// size for edge groups.
		for(int col = groupX * (int)mGroupSize.x; col < Mathf.Min(mLayerSizeX, groupX * (int)mGroupSize.x + mGroupSize.x); col++) {
			for(int row = groupY * (int)mGroupSize.y; row < Mathf.Min(mLayerSizeY, groupY * (int)mGroupSize.y + mGroupSize.y); row++) {
				if (mTiles[col + row * mLayerSizeX] != -1) {
					Hashtable vt = new Hashtable();
					vt["x"] = col;
					vt["y"] = row;
					vt["tile"] = mTiles[col + row * mLayerSizeX];
					valid_tiles.Add(vt);
				}
			}
		}

		// A group with no tiles gets no mesh and is not added to the list, so later SetTile calls
		// in that area return without change.
		if(valid_tiles.Count == 0) {
			UnityEngine.Object.DestroyImmediate(mesh);
			UnityEngine.Object.DestroyImmediate(go);
			return;
		}

		TileLayerGroup tileLayerGroup = new TileLayerGroup();
		Vector3[] verts = new Vector3[4 * valid_tiles.Count];
		int[] tris = new int[6 * valid_tiles.Count];
		Vector2[] uv = new Vector2[4 * valid_tiles.Count];

		for(int i  = 0; i < valid_tiles.Count; i++) {
			Hashtable vt = valid_tiles[i] as Hashtable;
			// Pixel offset of the tile from the group's origin, which is the position set on the
			// group's transform above.
			int x_off = (int)vt["x"] * mTileWidth - (int)(groupX * mTileWidth * mGroupSize.x);
			int y_off = (int)vt["y"] * mTileHeight - (int)(groupY * mTileHeight * mGroupSize.y);


			// The four vertices are top-left, top-right, bottom-left and bottom-right, in tile
			// pixels.
			verts[i * 4] = new Vector3(0 + x_off, mTileHeight + y_off + 0, 0);
			verts[i * 4 + 1] = new Vector3(mTileWidth + x_off, mTileHeight + y_off + 0, 0);
			verts[i * 4 + 2] = new Vector3(0 + x_off, 0 + y_off + 0, 0);
			verts[i * 4 + 3] = new Vector3(mTileWidth + x_off, 0 + y_off + 0, 0);

			// There are two triangles per quad, (0,1,2) and (1,3,2).
			tris[i * 6 + 0] = i * 4 + 0;
			tris[i * 6 + 1] = i * 4 + 1;
			tris[i * 6 + 2] = i * 4 + 2;
			tris[i * 6 + 3] = i * 4 + 1;
			tris[i * 6 + 4] = i * 4 + 3;
			tris[i * 6 + 5] = i * 4 + 2;

			//uv stuff, takes care of border parsing
			int tiles_per_row = (int)(mLayerMat.mainTexture.width / (mTileWidth + mBorderSize.x * 2));
			// Tile cell in the atlas, row-major from the top-left. For a 256-pixel texture with
			// 32-pixel tiles there are 8 per row, so tile 10 sits at column 2, row 1, giving
			// x_panel1 = 64 and y_panel1 = 32.
			float x_panel1 = Mathf.Floor((int)vt["tile"] % tiles_per_row) * (mTileWidth + mBorderSize.x * 2) + mBorderSize.x;
			float y_panel1 = Mathf.Floor((int)vt["tile"] / tiles_per_row) * (mTileHeight + mBorderSize.y * 2) + mBorderSize.y;
			float x_panel2 = x_panel1 + mTileWidth;
			float y_panel2 = y_panel1 + mTileHeight;

			// The rectangle is inset by 0.125 pixel on the low side and 0.25 pixel on the high
			// side, keeping samples inside the tile's own pixels.
			float TEXTURE_SAFE_CLAMP_X = 3.0f / 24.0f;
			float TEXTURE_SAFE_CLAMP_Y = 3.0f / 24.0f;
			x_panel1 += TEXTURE_SAFE_CLAMP_X;
			y_panel1 += TEXTURE_SAFE_CLAMP_Y;

			x_panel2 -= TEXTURE_SAFE_CLAMP_X * 2;
			y_panel2 -= TEXTURE_SAFE_CLAMP_Y * 2;

			int tileIndex = (int)vt["tile"];
			// Animated tiles are registered with their quad index i in this group, the same index
			// SetTile later passes to UpdateAnimTile.
			if(mTileset.IsAnimatedTile(tileIndex))
			{
				AnimTile animTile = new AnimTile((int)vt["x"], (int)vt["y"], groupX, groupY, i);
				animTile.m_Mesh = mesh;
				TileProperties properties = mTileset.GetTileProperties(tileIndex);
				int frames = properties.mFrames;
				int offset = properties.mOffset;
				int duration = properties.mDuration;
				int anim_mode = properties.mAnimMode;
				animTile.SetupFrames(tileIndex, frames, offset, duration, anim_mode);
				tileLayerGroup.AddAnimTile(animTile);
			}

			// V is 1 minus the pixel y over the height, since atlas rows are counted from the top.
			// In the example, y_panel1 = 32.125 on a 256-high texture gives v = 0.8745.
			uv[i * 4] = new Vector2(x_panel1 / mLayerMat.mainTexture.width, 1 - y_panel1 / mLayerMat.mainTexture.height);
			uv[i * 4 + 1] = new Vector2(x_panel2 / mLayerMat.mainTexture.width, 1 - y_panel1 / mLayerMat.mainTexture.height);
			uv[i * 4 + 2] = new Vector2(x_panel1 / mLayerMat.mainTexture.width, 1 - y_panel2 / mLayerMat.mainTexture.height);
			uv[i * 4 + 3] = new Vector2(x_panel2 / mLayerMat.mainTexture.width, 1 - y_panel2 / mLayerMat.mainTexture.height);

			int flipFlags = mTileFlags[(int)vt["x"] + (int)vt["y"] * mLayerSizeX];
			// A vertical flip swaps the top and bottom v values, and the horizontal flip below
			// swaps the left and right u values; both can apply to one tile.
			if((flipFlags & FLIP_VERTICAL) == FLIP_VERTICAL)
			{
				uv[i * 4].y = 1 - y_panel2 / mLayerMat.mainTexture.height;
				uv[i * 4 + 1].y = 1 - y_panel2 / mLayerMat.mainTexture.height;
				uv[i * 4 + 2].y = 1 - y_panel1 / mLayerMat.mainTexture.height;
				uv[i * 4 + 3].y = 1 - y_panel1 / mLayerMat.mainTexture.height;
			}

			if((flipFlags & FLIP_HORIZONTAL) == FLIP_HORIZONTAL)
			{
				uv[i * 4].x = x_panel2 / mLayerMat.mainTexture.width;
				uv[i * 4 + 1].x = x_panel1 / mLayerMat.mainTexture.width;
				uv[i * 4 + 2].x = x_panel2 / mLayerMat.mainTexture.width;
				uv[i * 4 + 3].x = x_panel1 / mLayerMat.mainTexture.width;
			}
		}

		mesh.vertices = verts;
		mesh.triangles = tris;
		mesh.uv = uv;
		mesh.RecalculateNormals();

		// The group keeps the texture size, the tile size, the border and this uv array for its
		// own updates.
		tileLayerGroup.Init(groupX, groupY, mLayerMat.mainTexture.width, mLayerMat.mainTexture.height, mTileWidth, mTileHeight,
			mBorderSize);
		tileLayerGroup.SetMesh(mesh);
		tileLayerGroup.SetTileset(mTileset);

		tileLayerGroup.SetUVBuffer(uv);
		
		m_tiledLayerGroups.Add(tileLayerGroup);
	}

	/// <summary>
	/// Returns the value of the first "collision" property, or null if there is none.
	/// </summary>
	string GetCollisionChar(XMLNode node) {
		foreach(XMLNode n in node.GetNodeList("properties>0>property")) {
			string curr = n.GetValue("@name");
			if(curr == "collision") {
				return n.GetValue("@value");
			}
		}
		return null;
	}

	/// <summary>
	/// Returns null when the layer has no "tileset" property; otherwise the lookup goes by name
	/// through TiledManager.
	/// </summary>
	TiledTileset GetTileset(XMLNode node) {
		string sTilesetName = null;
		foreach(XMLNode n in node.GetNodeList("properties>0>property")) {
			string curr = n.GetValue("@name");
			if(curr == "tileset") {
				sTilesetName = n.GetValue("@value");
				break;
			}
		}

		if(sTilesetName == null)
		{
			return null;
		}

		return TiledManager.Instance.GetTileset(sTilesetName);
	}

	// nIndex starts at upper-left. -1 if it's not currently looking at a valid tile
	void SetIndex(Sprite tileSprite, int nIndex) {
		// This uses the texture grid from Parse and a fixed 32-pixel tile, not mTileWidth.
		int nTilesPerRow = m_tilesx;
		int nTilesPerCol = m_tilesy;
		int nTiles = nTilesPerRow * nTilesPerCol;
		if ((nIndex >= 0) && (nIndex < nTiles) // If it's within the index of our array
		) {
			// Get our upper left Y point
			int nUpperLeft_y = nIndex / nTilesPerRow;
			// Get our upper left X point
			int nUpperLeft_x = nIndex - (nUpperLeft_y * nTilesPerRow);
	     	// Change it to indices into texture space
	     	Vector2 upperLeftIndices = new Vector2(nUpperLeft_x * 32f, nUpperLeft_y * 32f + 32f);
	     	tileSprite.SetLowerLeftPixel(upperLeftIndices);
		}
	}

	/// <summary>
	/// Makes a new GameObject with the given name and attaches a fresh layer component; Parse must
	/// still be called on it.
	/// </summary>
	public static TiledLayer Create(string name) {
		GameObject go = new GameObject(name);
		return (TiledLayer) go.AddComponent(typeof(TiledLayer));
	}

	/// <summary>
	/// Copies the input with a single Read into a buffer one byte longer than the input, and writes
	/// only the bytes that Read returned.
	/// </summary>
	static public void CopyStream(Stream input, Stream output)
	{
		int len = (int)input.Length + 1;
		Byte[] buffer = new Byte[len];
		int bytesRead = input.Read(buffer, 0, len);
		output.Write(buffer, 0, bytesRead);
		output.Flush();
	}

	public int GetWidth() {
		return mWidth;
	}

	public int GetHeight() {
		return mHeight;
	}

	public int GetGridWidth() {
		return mLayerSizeX;
	}

	public int GetGridHeight() {
		return mLayerSizeY;
	}

	/// <summary>
	/// y counts from the top, as in the map file. The result is -1 for an empty cell, and x or y
	/// outside the grid throw.
	/// </summary>
	public int GetTile(int x, int y) {
		y = mLayerSizeY - 1 - y;
		return mTiles[x + y * mLayerSizeX];
	}

	/// <summary>
	/// Replaces the texture of an already non-empty cell in place. An empty cell (-1) is never
	/// matched by the search below, so nothing changes for it.
	/// </summary>
	public void SetTile(int x, int y, int tile) {
		y = mLayerSizeY - 1 - y;

		// Group coordinates come from the bottom-up row. For example, x = 45 and a converted y of
		// 10 give group (1, 0).
		int groupX = (int)Mathf.Floor(x / mGroupSize.x);
		int groupY = (int)Mathf.Floor(y / mGroupSize.y);

		TileLayerGroup group = null;
		for(int i = 0; i < m_tiledLayerGroups.Count; i++)
		{
			if(m_tiledLayerGroups[i].IsOfGroup(groupX, groupY))
			{
				group = m_tiledLayerGroups[i];
				break;
			}
		}

		// There is no group here, because CreateGroup discarded every group that had no tiles.
		if(group == null)
		{
			return;
		}

		// group_index counts only non-empty cells in CreateGroup's column-then-row order, so it
		// equals that cell's quad index in the mesh.
		int group_index = 0;
		for(int col = groupX * (int)mGroupSize.x; col < Mathf.Min(mLayerSizeX, groupX * (int)mGroupSize.x + mGroupSize.x); col++) {
			for(int row = groupY * (int)mGroupSize.y; row < Mathf.Min(mLayerSizeY, groupY * (int)mGroupSize.y + mGroupSize.y); row++) {
				if (mTiles[col + row * mLayerSizeX] != -1) {
					if(col == x && row == y)
					{
						int tiles_per_row = (int)(mLayerMat.mainTexture.width / (mTileWidth + mBorderSize.x * 2));
						float x_panel1 = Mathf.Floor(tile % tiles_per_row) * (mTileWidth + mBorderSize.x * 2) + mBorderSize.x;
						float y_panel1 = Mathf.Floor(tile / tiles_per_row) * (mTileHeight + mBorderSize.y * 2) + mBorderSize.y;
						float x_panel2 = x_panel1 + mTileWidth;
						float y_panel2 = y_panel1 + mTileHeight;

						float TEXTURE_SAFE_CLAMP_X = 3.0f / 24.0f;
						float TEXTURE_SAFE_CLAMP_Y = 3.0f / 24.0f;
						x_panel1 += TEXTURE_SAFE_CLAMP_X;
						y_panel1 += TEXTURE_SAFE_CLAMP_Y;


						x_panel2 -= TEXTURE_SAFE_CLAMP_X * 2;
						y_panel2 -= TEXTURE_SAFE_CLAMP_Y * 2;

						group.m_uv[group_index * 4] = new Vector2(x_panel1 / mLayerMat.mainTexture.width, 1 - y_panel1 / mLayerMat.mainTexture.height);
						group.m_uv[group_index * 4 + 1] = new Vector2(x_panel2 / mLayerMat.mainTexture.width, 1 - y_panel1 / mLayerMat.mainTexture.height);
						group.m_uv[group_index * 4 + 2] = new Vector2(x_panel1 / mLayerMat.mainTexture.width, 1 - y_panel2 / mLayerMat.mainTexture.height);
						group.m_uv[group_index * 4 + 3] = new Vector2(x_panel2 / mLayerMat.mainTexture.width, 1 - y_panel2 / mLayerMat.mainTexture.height);

						group.GetMesh().uv = group.m_uv;
						// The uv array is assigned back to the mesh as a whole so that Unity picks
						// up the change. The anim tile at the same quad index is updated before
						// mTiles records the new tile.
						UpdateAnimTile(groupX, groupY, group_index, tile);
						mTiles[col + row * mLayerSizeX] = tile;
						return;
					}
					group_index++;
				}
			}
		}
	}

	/// <summary>
	/// Forwards the new tile to the matching group. vertexId is the quad index within that group,
	/// not a raw vertex number.
	/// </summary>
	void UpdateAnimTile(int groupX, int groupY, int vertexId, int tile)
	{
		for(int i = 0; i < m_tiledLayerGroups.Count; i++)
		{
			if(m_tiledLayerGroups[i].IsOfGroup(groupX, groupY))
			{
				m_tiledLayerGroups[i].UpdateAnimTile(vertexId, tile);
			}
		}
	}

	public int GetTextureWidth() {
		return mTextureWidth;
	}

	public int GetTextureHeight() {
		return mTextureHeight;
	}
}
