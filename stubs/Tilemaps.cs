// Stand-in for Unity's UnityEngine.Tilemaps: a Tilemap keeps one tile per cell, and nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine.Tilemaps
{
    public class TileBase : ScriptableObject { }

    public class Tile : TileBase { }

    public class RandomTile : Tile { }

    public class Tilemap : Component
    {
        private readonly Dictionary<Vector3Int, TileBase> tiles = new Dictionary<Vector3Int, TileBase>();

        public void SetTile(Vector3Int position, TileBase tile)
        {
            tiles[position] = tile;
        }

        public TileBase GetTile(Vector3Int position)
        {
            return tiles.GetValueOrDefault(position);
        }

        public void ClearAllTiles()
        {
            tiles.Clear();
        }
    }
}
