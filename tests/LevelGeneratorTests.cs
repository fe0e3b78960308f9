/*
 * Builds and plays the example scene, then checks LevelGenerator's public calls. Start lays out
 * level one and brings the player to its start, and CreateNewMap advances through the level set
 * and wraps to the first. ResetLevel returns to level one and rescans A*, and ClearTileMaps
 * empties the tilemaps, walls, enemies and chests. Map.AssertMapOf tells levels apart by their
 * tile objects.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class LevelGeneratorTests
{
    [Fact]
    public void Start_GeneratesLevelOneAndMovesThePlayerToTheLevelStart()
    {
        Scene scene = new Scene();
        scene.Play();

        Map.AssertMapOf(scene, scene.levelSet[0]);
        Vector3 start = scene.miscMapInformation.levelStart.transform.position;
        Assert.Equal(start, scene.player.transform.position);
        Assert.NotNull(scene.mapTilesAndTileMaps.groundTileMap.GetTile(Map.Cell(start)));
    }

    [Fact]
    public void CreateNewMap_LoadsTheNextLevelInPlaceOfTheLastAndWraps()
    {
        Scene scene = new Scene();
        // Chances of 1 make each spawn count reach its maximum, so AssertSpawnedAll can demand
        // exact totals.
        Map.AlwaysSpawn(scene.levelSet[0]);
        Map.AlwaysSpawn(scene.levelSet[1]);
        scene.Play();

        scene.levelGenerator.CreateNewMap();
        Map.AssertMapOf(scene, scene.levelSet[1]);
        Map.AssertSpawnedAll(scene, scene.levelSet[1]);

        scene.levelGenerator.CreateNewMap();
        Map.AssertMapOf(scene, scene.levelSet[0]);
        Map.AssertSpawnedAll(scene, scene.levelSet[0]);
    }

    [Fact]
    public void ResetLevel_LoadsLevelOneAndTheNextMapIsLevelTwo()
    {
        Scene scene = new Scene();
        scene.Play();
        scene.levelGenerator.CreateNewMap();

        // The A* stub reports a scan only by printing, so the console is swapped for a
        // StringWriter around ResetLevel.
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        scene.levelGenerator.ResetLevel();
        Console.SetOut(console);
        Map.AssertMapOf(scene, scene.levelSet[0]);
        Assert.Contains("A* stand-in: graphs scanned", output.ToString());

        // After a reset the next map is level two again, so ResetLevel also restarts the level
        // order.
        scene.levelGenerator.CreateNewMap();
        Map.AssertMapOf(scene, scene.levelSet[1]);
    }

    [Fact]
    public void ClearTileMaps_LeavesNoTilesWallsEnemiesOrChests()
    {
        Scene scene = new Scene();
        scene.Play();

        scene.levelGenerator.ClearTileMaps();

        MapGenerationTileInfo maps = scene.mapTilesAndTileMaps;
        foreach (Vector3Int cell in Map.Cells(scene))
        {
            Assert.Null(maps.groundTileMap.GetTile(cell));
            Assert.Null(maps.wallTileMap.GetTile(cell));
            Assert.Null(maps.detailTileMap.GetTile(cell));
        }
        Assert.Equal(0, maps.wallTileMap.transform.childCount);
        Assert.Equal(0, scene.miscMapInformation.enemyParent.transform.childCount);
        Assert.Equal(0, scene.miscMapInformation.chestParent.transform.childCount);
    }
}
