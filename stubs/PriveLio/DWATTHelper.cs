// Stand-in for the DWATT analytics service: each event is printed instead of sent.
using System;

public static class DWATTHelper
{
    public static void startStageEvent(string stage) { Console.WriteLine("[log] startStage " + stage); }

    public static void endStageEvent(bool cleared) { Console.WriteLine("[log] endStage " + cleared); }

    public static void endStageEvent(bool cleared, int value) { Console.WriteLine("[log] endStage " + cleared + " " + value); }

    public static void logEvent(string name, string key, string value) { Console.WriteLine("[log] " + name + " " + key + " " + value); }

    public static void logEvent(string name, object[] values) { Console.WriteLine("[log] " + name + " " + string.Join(" ", values ?? new object[0])); }
}
