/// <summary>
/// The level's collision map in pixels, row 0 at the top. Each 32x32 cell shows one tile of the
/// collision image (laid out like the tileset) with flip bits; a per-cell override set by the level
/// code sits on top. Off the map everything reads 0.
/// </summary>
public class CollisionHandler
{
	public const int COLLISION_FLAG_NONE = 0;
	public const int COLLISION_FLAG_BLOCK = 0x40;			// CollisionType.Block: a level block
	public const int COLLISION_FLAG_WATER_SPLASH = 4;		// CollisionType.Deadly: water

	const int TILE_SIZE = 32;
	const int NO_TILE = -1;
	const int NO_OVERRIDE = -1;

	static CollisionHandler s_instance;

	int m_width;
	int m_height;
	int m_cellsX;
	int m_cellsY;
	int[] m_tiles;
	byte[] m_flips;
	int[] m_override;

	int[] m_data;
	int m_dataWidth;
	int m_dataHeight;

	public static CollisionHandler Instance
	{
		get
		{
			if (s_instance == null)
			{
				s_instance = new CollisionHandler();
			}
			return s_instance;
		}
	}

	/// <summary>
	/// New empty map of the level's size in pixels.
	/// </summary>
	public void Create(int width, int height)
	{
		m_width = width;
		m_height = height;
		m_cellsX = (width + TILE_SIZE - 1) / TILE_SIZE;
		m_cellsY = (height + TILE_SIZE - 1) / TILE_SIZE;
		int size = m_cellsX * m_cellsY;
		m_tiles = new int[size];
		m_flips = new byte[size];
		m_override = new int[size];
		for (int i = 0; i < size; i++)
		{
			m_tiles[i] = NO_TILE;
			m_override[i] = NO_OVERRIDE;
		}
		m_data = null;
		m_dataWidth = 0;
		m_dataHeight = 0;
	}

	public void CreateCollisionData(int width, int height)
	{
		m_dataWidth = width;
		m_dataHeight = height;
		m_data = new int[width * height];
	}

	/// <summary>
	/// One pixel of the collision image, row 0 at the top.
	/// </summary>
	public void SetCollisionData(int x, int y, int value)
	{
		m_data[x + y * m_dataWidth] = value;
	}

	public void SetCollisionTile(int col, int row, int tile)
	{
		m_tiles[col + row * m_cellsX] = tile;
	}

	/// <summary>
	/// Bit 0 mirrors x, bit 1 mirrors y inside the tile.
	/// </summary>
	public void SetCollisionTileFlip(int col, int row, byte flip)
	{
		m_flips[col + row * m_cellsX] = flip;
	}

	public int GetCollision(int x, int y)
	{
		if (x < 0 || y < 0 || x >= m_width || y >= m_height)
		{
			return 0;
		}
		int cell = x / TILE_SIZE + (y / TILE_SIZE) * m_cellsX;
		if (m_override[cell] != NO_OVERRIDE)
		{
			return m_override[cell];
		}
		int tile = m_tiles[cell];
		if (tile == NO_TILE || m_data == null)
		{
			return 0;
		}
		int tx = x % TILE_SIZE;
		int ty = y % TILE_SIZE;
		if ((m_flips[cell] & 1) != 0)
		{
			tx = TILE_SIZE - 1 - tx;
		}
		if ((m_flips[cell] & 2) != 0)
		{
			ty = TILE_SIZE - 1 - ty;
		}
		int tilesPerRow = m_dataWidth / TILE_SIZE;
		int ix = (tile % tilesPerRow) * TILE_SIZE + tx;
		int iy = (tile / tilesPerRow) * TILE_SIZE + ty;
		if (iy >= m_dataHeight)
		{
			return 0;
		}
		return m_data[ix + iy * m_dataWidth];
	}

	public bool HasCollisionFlag(int x, int y, CollisionType type)
	{
		return (GetCollision(x, y) & (int)type) == (int)type;
	}

	public int GetWidth()
	{
		return m_width;
	}

	public int GetHeight()
	{
		return m_height;
	}

	/// <summary>
	/// Sets the whole 32x32 cell that holds the pixel to one collision value.
	/// </summary>
	public void SetCollisionCollType32(int x, int y, int type)
	{
		if (x < 0 || y < 0 || x >= m_width || y >= m_height)
		{
			return;
		}
		m_override[x / TILE_SIZE + (y / TILE_SIZE) * m_cellsX] = type;
	}

	/// <summary>
	/// Takes the cell's collision away: it reads 0 afterwards, even over solid terrain.
	/// </summary>
	public void ClearCollision(int cellX, int cellY)
	{
		m_override[cellX + cellY * m_cellsX] = 0;
	}
}
