/*
 * Pairs a tile count with an index list that starts empty, not null.
 */
using System.Collections.Generic;

public class MatchLine
{
    private List<int> indices = new List<int>();

    public int TileCount{ get; set; }
    public List<int> Indices{ get { return indices; } set { indices = value; } }
}
