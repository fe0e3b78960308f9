// Stand-in for the A* Pathfinding Project's AstarPath: Scan builds no graph, it only says that it ran.
using System;
using UnityEngine;

namespace Pathfinding
{
    public class AstarPath : MonoBehaviour
    {
        public void Scan()
        {
            // A test matches this exact text.
            Console.WriteLine("A* stand-in: graphs scanned");
        }
    }
}
