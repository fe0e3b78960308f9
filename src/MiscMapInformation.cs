/*
 * Holds grid size, border margin and scene objects used in generation: the start marker, the
 * parents for enemies and chests, and the pathfinder.
 */
using UnityEngine;
using Pathfinding;

[System.Serializable]
public class MiscMapInformation
{
    public int levelWidth = 128;
    public int levelHeight = 128;
    public int mapBorderSize = 20;

    [Header("Level Settings")]
    public GameObject levelStart;
    public GameObject levelExit;

    [Header("Enemies")]
    public GameObject enemyParent;

    [Header("Chests")]
    public GameObject chestParent;

    [Header("Pathfinding")]
    public AstarPath aStarPath;
}
