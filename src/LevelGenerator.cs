/*
 * Scene component that builds levels from an ordered list of definitions. Each build clears the
 * tilemaps and spawned objects, moves to the next definition, runs the walk generator, and then
 * rescans the pathfinding graph.
 */
using UnityEngine;
using UnityEngine.Tilemaps;
using Pathfinding;
using System;
using System.Collections.Generic;

public class LevelGenerator : MonoBehaviour
{
    [SerializeField]
    private List<LevelDefinition> levelSet = new List<LevelDefinition>();
    private LevelDefinition levelDefinition;
    /// <summary>
    /// A one-based index into levelSet.
    /// </summary>
    private int level = 1;

    [Space]
    [SerializeField]
    private MapGenerationTileInfo mapTilesAndTileMaps;

    [Space]
    [SerializeField]
    private MiscMapInformation miscMapInformation;

    [Space]
    [SerializeField]
    private DrunkardsWalk drunkardsWalk;


    void Start()
    {
        // Setting this to 0 makes the increment in SetLevel select the first definition.
        level = 0;
        CreateNewMap();

        GameObject.FindObjectOfType<MovePlayerOnAwake>().Move();
    }

    public void CreateNewMap()
    {
        ClearTileMaps();
        SetLevel();

        Debug.LogWarning("Loaded: " + levelDefinition.name);
        drunkardsWalk.StartMapGeneration(mapTilesAndTileMaps, miscMapInformation, levelDefinition);

        // The rescan runs after generation so that pathfinding sees the new walls.
        miscMapInformation.aStarPath.Scan();
    }

    public void ClearTileMaps()
    {
        if (mapTilesAndTileMaps.groundTileMap != null)
        {
            mapTilesAndTileMaps.groundTileMap.ClearAllTiles();
        }

        if (mapTilesAndTileMaps.wallTileMap != null)
        {
            mapTilesAndTileMaps.wallTileMap.ClearAllTiles();
        }

        if (mapTilesAndTileMaps.detailTileMap != null)
        {
            mapTilesAndTileMaps.detailTileMap.ClearAllTiles();
        }

        // Removes the wall prefabs that generation parents under the wall tilemap.
        Transform wallTransform = mapTilesAndTileMaps.wallTileMap.transform;
        DeleteChildren(wallTransform);

        Transform enemyTransform = miscMapInformation.enemyParent.transform;
        DeleteChildren(enemyTransform);

        Transform chestTransform = miscMapInformation.chestParent.transform;
        DeleteChildren(chestTransform);
    }

    private void DeleteChildren(Transform parent)
    {
        // Iterates backward because DestroyImmediate detaches a child at once, which would shift
        // the later indices.
        for (int i = parent.childCount - 1; i >= 0; --i)
        {
            if (Application.isEditor)
            {
                DestroyImmediate(parent.GetChild(i).gameObject);
            }
            else
            {
                Destroy(parent.GetChild(i).gameObject);
            }
        }
    }

    private void SetLevel()
    {
        ++level;

        // Wraps around: with 3 definitions, level 3 advances to 4 and resets to 1.
        if (level > levelSet.Count)
        {
            level = 1;
        }

        levelDefinition = levelSet[level - 1];
    }

    private void SetLevel(int levelNum)
    {
        level = levelNum;
        // levelNum is one-based, so 1 selects the first definition.
        levelDefinition = levelSet[levelNum - 1];
    }

    public void ResetLevel()
    {
        ClearTileMaps();
        SetLevel(1);
        Debug.LogWarning("Loaded: " + levelDefinition.name);

        drunkardsWalk.StartMapGeneration(mapTilesAndTileMaps, miscMapInformation, levelDefinition);

        miscMapInformation.aStarPath.Scan();
    }
}
