using System;

//Which levels the level menu lets the marble visit: they open in order, each once a cell of the level
//before it has been collected; a level's subspace opens once half of that level's cells are collected
public static class NewLevelMenu
{
    //In the order of IonInventory's levels, so a level number indexes both
    private static readonly string[] levels = { "splitcomplex", "dynamo", "forest", "belfry", "mountain", "datacenter", "cavern", "square", "orrery", "laboratory", "horosphere", "clocktower", "factory" };

    public static bool CanVisit(string sceneName, int levelNumber)
    {
        if (sceneName == "subspace")
        {
            return IonInventory.GetLevelScores()[levelNumber] * 2 >= IonInventory.GetLevelTotals()[levelNumber];
        }
        int index = Array.IndexOf(levels, sceneName);
        return index <= 0 || IonInventory.GetLevelScore(levels[index - 1]) > 0;
    }
}
