// Stand-in for the game engine: tile assets and the Tilemap. Cells are 1 unit with their origin at
// the tilemap's position; the sprite each cell would be drawn with is kept for GetSprite.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Tilemaps
{
    public struct TileData
    {
        public Sprite sprite;
    }

    public class TileBase : ScriptableObject
    {
        /// <summary>Has the tilemap ask GetTileData again for this cell.</summary>
        public virtual void RefreshTile(Vector3Int position, ITilemap tilemap) => tilemap.RefreshTile(position);

        public virtual void GetTileData(Vector3Int position, ITilemap tilemap, ref TileData tileData)
        {
        }
    }

    public class Tile : TileBase
    {
        public Sprite sprite;

        public override void GetTileData(Vector3Int position, ITilemap tilemap, ref TileData tileData) => tileData.sprite = sprite;
    }

    /// <summary>The tilemap as a tile sees it.</summary>
    public class ITilemap
    {
        readonly Tilemap tilemap;
        internal ITilemap(Tilemap tilemap) => this.tilemap = tilemap;

        public void RefreshTile(Vector3Int position)
        {
            var data = new TileData();
            tilemap.GetTile(position)?.GetTileData(position, this, ref data);
            tilemap.sprites[position] = data.sprite;
        }
    }

    public class Tilemap : Component
    {
        readonly Dictionary<Vector3Int, TileBase> tiles = new Dictionary<Vector3Int, TileBase>();
        internal readonly Dictionary<Vector3Int, Sprite> sprites = new Dictionary<Vector3Int, Sprite>();
        readonly ITilemap view;

        public Tilemap() => view = new ITilemap(this);

        public void SetTile(Vector3Int position, TileBase tile)
        {
            // Setting null stores a null entry, so HasTile stays true and cellBounds still counts
            // the cell, unlike Unity, where SetTile with null removes the tile.
            tiles[position] = tile;
            RefreshTile(position);
        }

        public bool HasTile(Vector3Int position) => tiles.ContainsKey(position);
        public TileBase GetTile(Vector3Int position) => tiles.GetValueOrDefault(position);
        public Sprite GetSprite(Vector3Int position) => sprites.GetValueOrDefault(position);

        public void RefreshTile(Vector3Int position) => GetTile(position)?.RefreshTile(position, view);

        public void RefreshAllTiles()
        {
            foreach (Vector3Int position in tiles.Keys.ToList())
                RefreshTile(position);
        }

        /// <summary>Nothing to do: tiles are never erased here, so cellBounds is always tight.</summary>
        public void CompressBounds()
        {
        }

        /// <summary>The painted cells.</summary>
        public BoundsInt cellBounds
        {
            get
            {
                if (tiles.Count == 0)
                    return new BoundsInt();
                var min = new Vector3Int(tiles.Keys.Min(p => p.x), tiles.Keys.Min(p => p.y), tiles.Keys.Min(p => p.z));
                var max = new Vector3Int(tiles.Keys.Max(p => p.x), tiles.Keys.Max(p => p.y), tiles.Keys.Max(p => p.z));
                return new BoundsInt { position = min, size = new Vector3Int(max.x - min.x + 1, max.y - min.y + 1, max.z - min.z + 1) };
            }
        }

        /// <summary>cellBounds in units, in the tilemap's own space.</summary>
        public Bounds localBounds
        {
            get
            {
                BoundsInt cells = cellBounds;
                return new Bounds
                {
                    min = new Vector3(cells.position.x, cells.position.y, 0),
                    max = new Vector3(cells.position.x + cells.size.x, cells.position.y + cells.size.y, 0)
                };
            }
        }

        /// <summary>x fastest, then y, then z.</summary>
        public TileBase[] GetTilesBlock(BoundsInt bounds)
        {
            var block = new TileBase[bounds.size.x * bounds.size.y * bounds.size.z];
            for (int z = 0; z < bounds.size.z; z++)
                for (int y = 0; y < bounds.size.y; y++)
                    for (int x = 0; x < bounds.size.x; x++)
                        block[x + bounds.size.x * (y + bounds.size.y * z)] = GetTile(bounds.position + new Vector3Int(x, y, z));
            return block;
        }

        /// <summary>
        /// Cells are fixed at one unit and the transform's rotation and scale are ignored, while
        /// Unity takes cell size and layout from the Grid.
        /// </summary>
        public Vector3 GetCellCenterWorld(Vector3Int position) =>
            new Vector3(transform.position.x + position.x + 0.5f, transform.position.y + position.y + 0.5f, transform.position.z);

        /// <summary>
        /// z of the result is always 0 here.
        /// </summary>
        public Vector3Int WorldToCell(Vector3 position) =>
            new Vector3Int((int)MathF.Floor(position.x - transform.position.x), (int)MathF.Floor(position.y - transform.position.y), 0);
    }
}
