/*
 * Runs DrunkardsWalk.StartMapGeneration on a smaller scene without playing it, so no Awake or
 * Start runs, and checks the result. The checks cover floors inside the outer ring, wall tiles on
 * every other cell, wall objects beside floors and the start on a floor. They also cover the fill
 * for both counter types, an end to walks that can't reach their target, and spawns under chances
 * of one and zero. Map holds grid helpers and assertions that LevelGeneratorTests shares.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Tilemaps;
using Xunit;

// The engine's scene and Random are shared by every test.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class MapGenerationTests
{
    // The example's scene on a 40 by 30 map with a border of 4.
    private static Scene SmallScene()
    {
        Scene scene = new Scene();
        scene.miscMapInformation.levelWidth = 40;
        scene.miscMapInformation.levelHeight = 30;
        scene.miscMapInformation.mapBorderSize = 4;
        // Level 0 then aims for 0.4 × 40 × 30 = 480 ground cells, and level 1 for 300 floors.
        scene.levelSet[0].percentToFill = 0.4f;
        scene.levelSet[1].numFloorsToPlace = 300;
        return scene;
    }

    private static void Generate(Scene scene, LevelDefinition level)
    {
        scene.drunkardsWalk.StartMapGeneration(scene.mapTilesAndTileMaps, scene.miscMapInformation, level);
    }

    [Fact]
    public void FloorCount_CarvesFloorsWalledInAndPutsTheStartOnAFloor()
    {
        Scene scene = SmallScene();
        LevelDefinition level = scene.levelSet[1];
        Generate(scene, level);

        MiscMapInformation info = scene.miscMapInformation;
        MapGenerationTileInfo maps = scene.mapTilesAndTileMaps;
        TileSetDefinition.TileMapping tiles = level.tileSetDefinition.tileMapper;
        // Wall objects are matched to cells by position, so their positions are collected once.
        HashSet<Vector3> wallObjects = Map.Children(maps.wallTileMap.transform).Select(t => t.position).ToHashSet();
        foreach (Vector3Int cell in Map.Cells(scene))
        {
            int x = cell.x, y = cell.y;
            TileBase ground = maps.groundTileMap.GetTile(cell);
            if (ground != null)
            {
                Assert.Contains(ground as Tile, tiles.floors);
                // No floor may sit on the outermost row or column.
                Assert.False(x == 0 || y == 0 || x == info.levelWidth - 1 || y == info.levelHeight - 1, "floor on the outer ring");
                continue;
            }
            bool byFloor = false;
            // Scans the 3 by 3 block around the cell, diagonals included. The cell itself is not
            // ground here, and cells beyond the grid hold no tile.
            for (int nx = x - 1; nx <= x + 1; nx++)
                for (int ny = y - 1; ny <= y + 1; ny++)
                    byFloor |= maps.groundTileMap.GetTile(new Vector3Int(nx, ny, 0)) != null;
            // Every non-floor cell holds a wall tile: the random wall where a floor touches it,
            // and the basic wall elsewhere.
            Assert.Same(byFloor ? tiles.basicRandomWall : tiles.basicWall, maps.wallTileMap.GetTile(cell));
            // A wall object stands at the cell's centre exactly when the cell touches a floor, so
            // cell (3, 5) needs one at (3.5, 5.5).
            Assert.Equal(byFloor, wallObjects.Contains(new Vector3(x + 0.5f, y + 0.5f, 0)));
        }
        int floors = Map.GroundCells(scene);
        // The count may fall 4 short of the target, so with 300 floors asked, 296 pass.
        Assert.True(floors >= level.numFloorsToPlace - 4, floors + " floors");

        Vector3 start = info.levelStart.transform.position;
        Vector3Int startCell = Map.Cell(start);
        // The start sits at the centre of its cell, such as (10.5, 7.5) for cell (10, 7).
        Assert.Equal(new Vector3(startCell.x + 0.5f, startCell.y + 0.5f, 0), start);
        Assert.NotNull(maps.groundTileMap.GetTile(startCell));
    }

    [Fact]
    public void Percent_FillsThatShareOfTheGrid()
    {
        Scene scene = SmallScene();
        Generate(scene, scene.levelSet[0]);

        // 480 cells are asked, so at least 476 must be ground.
        Assert.True(Map.GroundCells(scene) >= 0.4f * 40 * 30 - 4);
    }

    [Fact]
    public void Percent_ThatTheBorderForbids_EndsAfterTheIterationSteps()
    {
        Scene scene = SmallScene();
        // A fill of 1 is out of reach with a border, so generation has to stop after the 50
        // iteration steps.
        scene.levelSet[0].percentToFill = 1f;
        scene.drunkardsWalk.iterationSteps = 50;
        Generate(scene, scene.levelSet[0]);

        // Checks only that some floors were carved and the grid is not full.
        Assert.InRange(Map.GroundCells(scene), 4, 40 * 30 - 1);
        Assert.NotNull(scene.mapTilesAndTileMaps.groundTileMap.GetTile(Map.Cell(scene.miscMapInformation.levelStart.transform.position)));
    }

    [Fact]
    public void EveryChanceOne_SpawnsTheMaxCountsOnFloorsAwayFromTheStart()
    {
        Scene scene = SmallScene();
        LevelDefinition level = scene.levelSet[1];
        // With every chance at 1, level 1 must spawn exactly 5 + 3 + 1 = 9 enemies and 2 + 2 + 1 +
        // 1 = 6 chests.
        Map.AlwaysSpawn(level);
        Generate(scene, level);

        Map.AssertSpawnedAll(scene, level);
        MiscMapInformation info = scene.miscMapInformation;
        foreach (Transform spawned in Map.Children(info.enemyParent.transform).Concat(Map.Children(info.chestParent.transform)))
        {
            Assert.True(spawned.gameObject.activeSelf);
            Assert.NotNull(scene.mapTilesAndTileMaps.groundTileMap.GetTile(Map.Cell(spawned.position)));
        }
        foreach (Transform enemy in Map.Children(info.enemyParent.transform))
        {
            // This is the straight-line distance from the start, which must be at least 8 units
            // here.
            Assert.True((enemy.position - info.levelStart.transform.position).magnitude >= level.enemies.enemySpawnDistanceFromPlayer);
        }
    }

    [Fact]
    public void EveryChanceZero_SpawnsNothing()
    {
        Scene scene = SmallScene();
        LevelDefinition level = scene.levelSet[1];
        // Default structs set every chance to 0.
        level.enemyChances = new LevelDefinition.EnemyChances();
        level.chestChances = new LevelDefinition.ChestChances();
        Generate(scene, level);

        Assert.Equal(0, scene.miscMapInformation.enemyParent.transform.childCount);
        Assert.Equal(0, scene.miscMapInformation.chestParent.transform.childCount);
    }

    [Fact]
    public void NoDetailTileMap_PaintsTheLevelWithoutDetailsOrShadows()
    {
        Scene scene = SmallScene();
        // Without a detail tilemap, generation must still finish and paint floors.
        scene.mapTilesAndTileMaps.detailTileMap = null;
        Generate(scene, scene.levelSet[1]);

        Assert.True(Map.GroundCells(scene) > 0);
    }

    [Fact]
    public void BorderOfOne_WallsInTheFloorsOnRowOne()
    {
        Scene scene = SmallScene();
        scene.miscMapInformation.mapBorderSize = 1;
        scene.levelSet[0].percentToFill = 1f;
        // A border of 1 leaves row 1 open, and 5000 steps toward a full fill give the walk time to
        // reach it.
        scene.drunkardsWalk.iterationSteps = 5000;
        Generate(scene, scene.levelSet[0]);

        Assert.Contains(Map.Cells(scene), cell => cell.y == 1 && scene.mapTilesAndTileMaps.groundTileMap.GetTile(cell) != null);
    }
}

internal static class Map
{
    public static Vector3Int Cell(Vector3 position)
    {
        // Each coordinate is floored, so (12.5, 7.5) gives cell (12, 7) and (-0.5, 0) gives (-1,
        // 0).
        return new Vector3Int(Mathf.FloorToInt(position.x), Mathf.FloorToInt(position.y), 0);
    }

    public static IEnumerable<Transform> Children(Transform parent)
    {
        // The sequence is lazy: children are read only when it is enumerated.
        return Enumerable.Range(0, parent.childCount).Select(parent.GetChild);
    }

    public static IEnumerable<Vector3Int> Cells(Scene scene)
    {
        MiscMapInformation info = scene.miscMapInformation;
        // Cells go column by column, with x outer and y inner; 40 × 30 gives 1200 cells.
        return Enumerable.Range(0, info.levelWidth).SelectMany(x => Enumerable.Range(0, info.levelHeight).Select(y => new Vector3Int(x, y, 0)));
    }

    public static int GroundCells(Scene scene)
    {
        return Cells(scene).Count(cell => scene.mapTilesAndTileMaps.groundTileMap.GetTile(cell) != null);
    }

    public static void AlwaysSpawn(LevelDefinition level)
    {
        level.enemyChances = new LevelDefinition.EnemyChances { sEnemyChance = 1, mEnemyChance = 1, lEnemyChance = 1 };
        level.chestChances = new LevelDefinition.ChestChances { ammoChestChance = 1, healthChestChance = 1, weaponChestChance = 1, largeWeaponChestChance = 1 };
    }

    public static void AssertSpawnedAll(Scene scene, LevelDefinition level)
    {
        LevelDefinition.EnemiesToSpawn enemies = level.enemies;
        LevelDefinition.MaxChestsToSpawn chests = level.maxChests;
        Assert.Equal(enemies.maxSmallEnemiesToSpawn + enemies.maxMediumEnemiesToSpawn + enemies.maxLargeEnemiesToSpawn,
            (uint)scene.miscMapInformation.enemyParent.transform.childCount);
        Assert.Equal(chests.maxAmmoChestsToSpawn + chests.maxHealthChestsToSpawn + chests.maxWeaponChestsToSpawn + chests.maxLargeWeaponChestsToSpawn,
            (uint)scene.miscMapInformation.chestParent.transform.childCount);
    }

    // Every tile on the three tilemaps is one of the level's, and one wall object stands by each wall beside a floor.
    public static void AssertMapOf(Scene scene, LevelDefinition level)
    {
        MapGenerationTileInfo maps = scene.mapTilesAndTileMaps;
        TileSetDefinition.TileMapping tiles = level.tileSetDefinition.tileMapper;
        // The map needs at least one floor, so an empty map can't pass.
        Assert.True(GroundCells(scene) > 0);
        int randomWalls = 0;
        foreach (Vector3Int cell in Cells(scene))
        {
            TileBase ground = maps.groundTileMap.GetTile(cell), wall = maps.wallTileMap.GetTile(cell), detail = maps.detailTileMap.GetTile(cell);
            // Contains compares tile objects by reference, so a tile from the other level fails
            // even where the map's shape fits.
            Assert.True(ground == null || tiles.floors.Contains(ground), ground?.name);
            Assert.True(wall == null || wall == tiles.basicWall || wall == tiles.basicRandomWall, wall?.name);
            Assert.True(detail == null || tiles.details.Contains(detail) || tiles.wallShadows.Contains(detail), detail?.name);
            randomWalls += wall == tiles.basicRandomWall ? 1 : 0;
        }
        // There must be one wall object for each random-wall cell, the walls that touch floors.
        Assert.Equal(randomWalls, maps.wallTileMap.transform.childCount);
    }
}
