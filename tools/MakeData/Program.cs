/*
 * Builds two GameData roots that differ in their difficulty weight tables, serializes each with
 * DataBuilder and writes it to its own file in the chosen folder. Main picks the folder, then
 * calls Make and Write once per set; Make always leaves the board list empty.
 */
using System;
using System.IO;

// Writes data sets A and B (GameData_<set>.bytes) into the folder given, default "../../game/Data".
// Difficulty rows: weights of BLOCK_DIFFICULTY L1..L5 (L1 1-2 tiles ... L4 3x3/T5_3, L5 long pieces)
// for levels 1-2, 3-15 and 16+. Scripted sets (A only): one group of three BLOCK_TYPE numbers per level.
static class Program
{
    static Data.Root Make(byte[][] easy, byte[][] normal, byte[][] hard, string[] blocks)
    {
        return new Data.Root { gameData = new Data.GameData {
            key = "hexa", difficulty_easy = easy, difficulty_normal = normal, difficulty_hard = hard,
            board = new string[0], blocks = blocks } };
    }

    static void Write(string dir, string set, Data.Root root)
    {
        string path = Path.Combine(dir, "GameData_" + set + ".bytes");
        // File.Create overwrites an existing file and throws if the folder does not exist; the
        // using block closes the stream before the path is printed.
        using (FileStream stream = File.Create(path)) new DataBuilder().Serialize(stream, root);
        Console.WriteLine("wrote " + Path.GetFullPath(path));
    }

    static void Main(string[] args)
    {
        // A relative folder is resolved against the current working directory.
        string dir = args.Length > 0 ? args[0] : "../../game/Data";
        // Each script entry is dash-separated six-digit groups of two-digit type numbers, so
        // "000103" gives types 0, 1 and 3.
        Write(dir, "A", Make(
            new[] { new byte[] { 45, 35, 12, 5, 3 }, new byte[] { 40, 35, 15, 6, 4 }, new byte[] { 35, 35, 16, 8, 6 } },
            new[] { new byte[] { 35, 35, 18, 7, 5 }, new byte[] { 30, 32, 20, 10, 8 }, new byte[] { 25, 30, 22, 12, 11 } },
            new[] { new byte[] { 25, 30, 25, 12, 8 }, new byte[] { 20, 28, 25, 15, 12 }, new byte[] { 15, 25, 27, 18, 15 } },
            new[] {
                "000103-030407-010815-051103-071416-020917-061015-041714",
                "020300-040501-070803-031115-081617-010914-050915-170603",
                "010200-060507-041103-150801-091614-031705-101504-071714",
                "000302-080706-111504-160201-140917-050811-171006-150314",
                "030100-050204-070603-111608-170115-091405-100417-160715",
                "020001-040306-080511-150307-141117-160902-151004-170806",
            }));
        // Set B passes an empty script list, so it has no scripted sets.
        Write(dir, "B", Make(
            new[] { new byte[] { 50, 30, 12, 5, 3 }, new byte[] { 42, 33, 15, 6, 4 }, new byte[] { 36, 34, 16, 8, 6 } },
            new[] { new byte[] { 35, 33, 18, 8, 6 }, new byte[] { 28, 32, 22, 10, 8 }, new byte[] { 24, 30, 22, 13, 11 } },
            new[] { new byte[] { 22, 30, 26, 13, 9 }, new byte[] { 18, 28, 26, 16, 12 }, new byte[] { 14, 24, 28, 18, 16 } },
            new string[0]));
    }
}
