// Stand-in for the pathfinding package's Seeker and Path. It can't be had here and no navigation
// graph is built: a path runs straight from start to end.
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding
{
    public class Path
    {
        public List<Vector3> vectorPath = new List<Vector3>();
        public bool error;
    }

    public delegate void OnPathDelegate(Path p);

    public class Seeker : MonoBehaviour
    {
        Path current;
        public Path StartPath(Vector3 start, Vector3 end, OnPathDelegate callback)
        {
            current = new Path { vectorPath = new List<Vector3> { start, end } };
            callback?.Invoke(current);
            return current;
        }
        public Path GetCurrentPath() => current;
    }
}
