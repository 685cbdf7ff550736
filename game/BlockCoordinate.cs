/*
 * Static grid settings: a 9-by-9 layout with cell sizes 1.0 and 0.866. initCoordinate stays null
 * here.
 */
using UnityEngine;

public static class BlockCoordinate
{
    public static Coordinate coordinate = null;
    public static Coordinate initCoordinate = null;

    static BlockCoordinate()
    {
        coordinate = new Coordinate();
        coordinate.width = 9;
        coordinate.height = 9;
        coordinate.sizeX = 1.0f;
        coordinate.sizeY = 0.866f;
    }
}
