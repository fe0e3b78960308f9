/*
 * Holds the wall prefab and the three tilemaps that generation draws into and clears.
 */
using UnityEngine;
using UnityEngine.Tilemaps;


[System.Serializable]
public class MapGenerationTileInfo
{
    public GameObject basicWallPrefab;

    [Header("Tilemaps")]
    public Tilemap groundTileMap;
    public Tilemap wallTileMap;
    public Tilemap detailTileMap;

}
