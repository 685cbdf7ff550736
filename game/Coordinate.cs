/*
 * Converts board cells between a row-major index, column/row coordinates and a local position on a
 * hexagonal layout. World positions are centered on the origin. Columns are spaced at 0.75 of a
 * cell width, and odd columns sit half a cell higher than even ones.
 */
using UnityEngine;

public class Coordinate
{
    public int width = 9;
    public int height = 9;
    public float sizeX = 1f;
    public float sizeY = 0.8764f;
    public float tileScale = 1.69f;

    public bool Contains(Point point)
    {
        if (point.x < 0)
        {
            return false;
        }
        if (point.x >= width)
        {
            return false;
        }
        if (point.y < 0)
        {
            return false;
        }
        return point.y < height;
    }

    /// <summary>
    /// Inverse of PuzzleToIndex; with width 9, index 20 gives x 2, y 2.
    /// </summary>
    public Point IndexToPuzzle(int index)
    {
        var result = new Point();
        result.x = index % width;
        result.y = index / width;
        return result;
    }

    public int PuzzleToIndex(int x, int y)
    {
        return x + y * width;
    }

    public int PuzzleToIndex(Point point)
    {
        return this.PuzzleToIndex(point.x, point.y);
    }

    public Vector3 PuzzleToWorld(Point point)
    {
        return this.PuzzleToWorld(point.x, point.y);
    }

    public Vector3 PuzzleToWorld(int _x, int _y)
    {
        return this.PuzzleToWorld(_x, _y, this.width, this.height);
    }

    /// <summary>
    /// With the defaults, cellWidth is 1.69 and cellHeight is about 1.4811. For x 4 in width 9, (4
    /// - 4.5 + 0.5) gives 0, so the middle column sits at x 0.
    /// </summary>
    public Vector3 PuzzleToWorld(int _x, int _y, int _width, int _height)
    {
        var cellWidth = this.sizeX * this.tileScale;
        var cellHeight = this.sizeY * this.tileScale;
        var result = Vector3.zero;
        result.x = (_x - _width / 2f + 0.5f) * cellWidth * 0.75f;
        // Even columns use the base row offset, while odd columns add half a cell height.
        if (_x%2 == 0)
        {
            // For an even width, (_height + 0.5) / 2 moves every row down by an extra quarter of a
            // cell compared with an odd width.
            if (_width%2 == 0)
            {
                result.y = (_y - (_height + 0.5f)/ 2f + 0.5f) * cellHeight;                       
            }
            else
            {
                result.y = (_y - _height / 2f + 0.5f) * cellHeight;
            }
        }
        else
        {
            if (_width%2 == 0)
            {
                result.y = (_y - (_height + 0.5f)/ 2f + 0.5f) * cellHeight + cellHeight / 2;
            }
            else
            {
                result.y = (_y - _height / 2f + 0.5f) * cellHeight + cellHeight / 2;
            }
        }
        return result;
    }
}
