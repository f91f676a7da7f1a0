using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Called by PathFinder with the object that moves and the path it has found for it
/// </summary>
public delegate void MoveAbleAndPath(GameObject moveAble, List<NavPos> path);
