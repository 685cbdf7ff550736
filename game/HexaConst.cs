using UnityEngine;

public class HexaConst
{
    public enum BOARD_TYPE
    {
        NONE = 0,
        BASIC,
        DISABLE,
        EMPTY
    }

    // The numbers are saved (tray state, scripted block sets), so they must not change.
    public enum BLOCK_TYPE
    {
        NONE = -1,
        T1_1 = 0,
        T2_1,
        T2_2,
        T3_1,
        T3_2,
        T3_3,
        T3_4,
        T4_1,
        T4_2,
        T4_3,
        T4_4,
        T4_5,
        T4_6,
        T4_7,
        T5_1,
        T5_2,
        T5_3,
        T9_1
    }

    public enum BLOCK_DIFFICULTY
    {
        L1 = 0,
        L2,
        L3,
        L4,
        L5,
        COUNT
    }

    // Eight tiles span 8 * 1.3 = 10.4 of the 11.25 units the camera shows across.
    public const float TILE_GAP = 1.3f;
    public const float TILE_SCALE = 1f;

    // Tray scale: a five-tile line is then 3.2 units long, within a seat (seats are 3.4 apart).
    public static readonly Vector3 BLOCK_GEN_SIZE = new Vector3(0.5f, 0.5f, 1f);

    // Shapes by BLOCK_TYPE, [row, column] with row 0 the bottom row, 1 = tile.
    public static readonly int[][,] BLOCK_SHAPES = new int[][,]
    {
        new int[,] { { 1 } },                                       // T1_1 single
        new int[,] { { 1, 1 } },                                    // T2_1 line, across
        new int[,] { { 1 }, { 1 } },                                // T2_2 line, upright
        new int[,] { { 1, 1, 1 } },                                 // T3_1 line, across
        new int[,] { { 1 }, { 1 }, { 1 } },                         // T3_2 line, upright
        new int[,] { { 1, 1 }, { 1, 0 } },                          // T3_3 corner
        new int[,] { { 1, 1 }, { 0, 1 } },                          // T3_4 corner
        new int[,] { { 1, 1, 1, 1 } },                              // T4_1 line
        new int[,] { { 1, 1 }, { 1, 1 } },                          // T4_2 square
        new int[,] { { 1, 1 }, { 1, 0 }, { 1, 0 } },                // T4_3 L
        new int[,] { { 1, 1 }, { 0, 1 }, { 0, 1 } },                // T4_4 J
        new int[,] { { 1, 1, 1 }, { 0, 1, 0 } },                    // T4_5 T
        new int[,] { { 1, 1, 0 }, { 0, 1, 1 } },                    // T4_6 S
        new int[,] { { 0, 1, 1 }, { 1, 1, 0 } },                    // T4_7 Z
        new int[,] { { 1, 1, 1, 1, 1 } },                           // T5_1 line
        new int[,] { { 1, 1, 1 }, { 1, 0, 0 }, { 1, 0, 0 } },       // T5_2 big L
        new int[,] { { 0, 0, 1 }, { 0, 0, 1 }, { 1, 1, 1 } },       // T5_3 big L, turned
        new int[,] { { 1, 1, 1 }, { 1, 1, 1 }, { 1, 1, 1 } }        // T9_1 square
    };

    // The one cell of each shape where a star may be.
    public static readonly int[][,] BLOCK_STAR = new int[][,]
    {
        new int[,] { { 1 } },
        new int[,] { { 1, 0 } },
        new int[,] { { 0 }, { 1 } },
        new int[,] { { 0, 1, 0 } },
        new int[,] { { 0 }, { 1 }, { 0 } },
        new int[,] { { 0, 0 }, { 1, 0 } },
        new int[,] { { 0, 0 }, { 0, 1 } },
        new int[,] { { 0, 1, 0, 0 } },
        new int[,] { { 0, 0 }, { 0, 1 } },
        new int[,] { { 0, 1 }, { 0, 0 }, { 0, 0 } },
        new int[,] { { 1, 0 }, { 0, 0 }, { 0, 0 } },
        new int[,] { { 0, 0, 0 }, { 0, 1, 0 } },
        new int[,] { { 0, 0, 0 }, { 0, 1, 0 } },
        new int[,] { { 0, 1, 0 }, { 0, 0, 0 } },
        new int[,] { { 0, 0, 1, 0, 0 } },
        new int[,] { { 0, 0, 0 }, { 0, 0, 0 }, { 1, 0, 0 } },
        new int[,] { { 0, 0, 0 }, { 0, 0, 0 }, { 0, 1, 0 } },
        new int[,] { { 0, 0, 0 }, { 0, 1, 0 }, { 0, 0, 0 } }
    };

    // Colour name by BLOCK_TYPE (and by board tile colour index): sprites block_<c>, star_<c>.
    public static readonly string[] COLOR = new string[]
    {
        "purple",   // T1_1
        "yellow",   // T2_1
        "yellow",   // T2_2
        "orange",   // T3_1
        "orange",   // T3_2
        "green",    // T3_3
        "green",    // T3_4
        "blue",     // T4_1
        "red",      // T4_2
        "pink",     // T4_3
        "pink",     // T4_4
        "purple",   // T4_5
        "yellow",   // T4_6
        "yellow",   // T4_7
        "blue",     // T5_1
        "orange",   // T5_2
        "orange",   // T5_3
        "red"       // T9_1
    };
}
