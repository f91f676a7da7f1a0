/// <summary>
/// Can a cell of the NavGrid be walked through: NavGrid marks free cells walkable, PathFinder
/// walks the cells that all can walk, so both names mean the same cell
/// </summary>
public enum PassibilityPower
{
    notWalkable,
    walkable,
    allCanWalk = walkable
}
