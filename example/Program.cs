// Loads and plays the scene, then prints level 1's map, one character a cell, top row first:
// '#' wall, '.' floor, 'S' level start, 'E' enemy, 'C' chest.
using System;
using System.Text;
using UnityEngine;

public static class Program
{
    public static void Main()
    {
        Scene scene = new Scene();
        scene.Play();

        MiscMapInformation mapInfo = scene.miscMapInformation;
        MapGenerationTileInfo tiles = scene.mapTilesAndTileMaps;
        // The grid is indexed [x, y], so columns come first; x runs from 0 to levelWidth - 1 and y
        // from 0 to levelHeight - 1.
        char[,] map = new char[mapInfo.levelWidth, mapInfo.levelHeight];
        for (int x = 0; x < mapInfo.levelWidth; x++)
        {
            for (int y = 0; y < mapInfo.levelHeight; y++)
            {
                Vector3Int cell = new Vector3Int(x, y, 0);
                // Walls are tested first, so a cell holding both a wall and a ground tile prints
                // '#'. A cell with neither prints a space.
                map[x, y] = tiles.wallTileMap.GetTile(cell) != null ? '#' : tiles.groundTileMap.GetTile(cell) != null ? '.' : ' ';
            }
        }

        // Markers overwrite tiles and are drawn in this order, so a chest on the start cell shows
        // 'C'.
        Mark(map, mapInfo.levelStart.transform, 'S');
        for (int i = 0; i < mapInfo.enemyParent.transform.childCount; i++)
        {
            Mark(map, mapInfo.enemyParent.transform.GetChild(i), 'E');
        }
        for (int i = 0; i < mapInfo.chestParent.transform.childCount; i++)
        {
            Mark(map, mapInfo.chestParent.transform.GetChild(i), 'C');
        }

        StringBuilder text = new StringBuilder();
        // y counts down because higher y is further up the map, so row levelHeight - 1 prints
        // first.
        for (int y = mapInfo.levelHeight - 1; y >= 0; y--)
        {
            for (int x = 0; x < mapInfo.levelWidth; x++)
            {
                text.Append(map[x, y]);
            }
            text.AppendLine();
        }
        Console.Write(text);

        Console.WriteLine("Player at " + scene.player.transform.position);
        Console.WriteLine("Wall objects: " + tiles.wallTileMap.transform.childCount);
        Console.WriteLine("Enemies: " + mapInfo.enemyParent.transform.childCount);
        Console.WriteLine("Chests: " + mapInfo.chestParent.transform.childCount);
    }

    private static void Mark(char[,] map, Transform transform, char mark)
    {
        // Each coordinate is floored to find the cell: a position of (12.5, 7.5) marks map[12, 7],
        // and a position off the grid throws IndexOutOfRangeException.
        map[Mathf.FloorToInt(transform.position.x), Mathf.FloorToInt(transform.position.y)] = mark;
    }
}
