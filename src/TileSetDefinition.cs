/*
 * Asset listing the tiles drawn per cell kind: random floors and details, a wall shadow, and plain
 * and edge wall tiles.
 */
using UnityEngine;
using UnityEngine.Tilemaps;

[CreateAssetMenu]
public class TileSetDefinition : ScriptableObject
{
    public TileMapping tileMapper;

    [System.Serializable]
    public struct TileMapping
    {
        public Tile[] floors;
        public Tile[] wallShadows;
        public Tile[] details;
        public Tile basicWall;
        public RandomTile basicRandomWall;
    }
}
