/*
 * Checks SaveSystem's file format and its save and load cycle, using a Note saveable. A Note saves
 * its text field and counts its Load calls. The file is read as lines: a line of => followed by an
 * identifier or a global key, then that entry's value. That is why the tests read the line after
 * each identifier. The tests cover reloading in a new scene and after a switch of save number,
 * values with several lines, skipped identifiers, a missing file, deletion to a backup name and a
 * Load that throws.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class SaveSystemTests : EngineTest
{
    private class Note : Saveable
    {
        public string text;
        public int loads;

        public override string Save()
        {
            return text;
        }

        public override void Load(string saveData)
        {
            // The count rises before the data is checked, so a Load that throws is still counted.
            loads++;
            if (saveData == "throw")
            {
                throw new InvalidOperationException("bad save data");
            }
            text = saveData;
        }
    }

    private static Note AddNote(string identifier, string text)
    {
        // The GameObject's name and the identifier are the same string.
        Note note = new GameObject(identifier).AddComponent<Note>();
        note.identifier = identifier;
        note.text = text;
        return note;
    }

    private static void NewLevel()
    {
        EngineHost.StartScene("level");
        EngineHost.Build(() => new GameObject("Save System").AddComponent<SaveSystem>());
    }

    [Fact]
    public void SaveWritesEachSaveableAndGlobalKeyAndLoadHandsTheTextsBack()
    {
        NewLevel();
        AddNote("door", "open");
        AddNote("lever", "pulled");
        // Keys that begin with : are written in the same => form as the saveables.
        SaveSystem.SetString(":CellCount_level", "12");
        SaveSystem.SaveGame();

        string[] lines = File.ReadAllLines(SaveFile());
        Assert.Contains("=> door", lines);
        Assert.Equal("open", lines[Array.IndexOf(lines, "=> door") + 1]);
        Assert.Contains("=> lever", lines);
        Assert.Equal("12", lines[Array.IndexOf(lines, "=> :CellCount_level") + 1]);

        // The new Notes are built with other texts in the same Build as the new save system, so
        // open and pulled can only have come from the file.
        SaveSystem.SetSaveNumber(0);
        Note door = null, lever = null;
        EngineHost.StartScene("level");
        EngineHost.Build(() =>
        {
            door = AddNote("door", "closed");
            lever = AddNote("lever", "up");
            new GameObject("Save System").AddComponent<SaveSystem>();
        });
        Assert.Equal("open", door.text);
        Assert.Equal("pulled", lever.text);
        Assert.Equal("12", SaveSystem.GetString(":CellCount_level"));
    }

    [Fact]
    public void ValuesOfSeveralLinesSurviveARoundTrip()
    {
        NewLevel();
        // The empty third line checks that a blank line inside a value is kept.
        Note note = AddNote("poem", "first line\nsecond line\n\nfourth");
        SaveSystem.SaveGame();
        // The text is cleared first, so the assert can only pass if LoadGame restores it.
        note.text = "";
        SaveSystem.LoadGame();
        Assert.Equal("first line\nsecond line\n\nfourth", note.text);
    }

    [Fact]
    public void EmptyAndBangIdentifiersAreNeitherSavedNorLoaded()
    {
        // The file already holds a !! entry. Neither Note may be loaded, and saving may write no
        // entry other than that one.
        File.WriteAllText(SaveFile(), "=> !!\nsaved\n");
        NewLevel();
        Note empty = AddNote("", "a");
        Note bang = AddNote("!!", "b");
        SaveSystem.LoadGame();
        SaveSystem.SaveGame();
        Assert.Equal(0, bang.loads);
        Assert.Equal(0, empty.loads);
        Assert.DoesNotContain("=> ", File.ReadAllText(SaveFile()).Replace("=> !!", ""));
    }

    [Fact]
    public void NoSaveFileMeansNoLoadCall()
    {
        NewLevel();
        Note note = AddNote("door", "closed");
        SaveSystem.LoadGame();
        // With no file, LoadGame neither creates one nor calls any Load.
        Assert.False(SaveSystem.SaveFileExists());
        Assert.Equal(0, note.loads);
    }

    [Fact]
    public void SetSaveNumberSwitchesToAnotherFileAndReloads()
    {
        // Files 0 and 2 differ in :Name. Switching to 2 reads its globals and loads the door, and
        // switching back to 0 leaves the default file in use for later tests.
        File.WriteAllText(SaveFile(0), "=> :Name\nfirst\n");
        File.WriteAllText(SaveFile(2), "=> :Name\nsecond\n=> door\nopen\n");
        NewLevel();
        Note door = AddNote("door", "closed");
        Assert.Equal("first", SaveSystem.GetString(":Name"));

        SaveSystem.SetSaveNumber(2);
        Assert.Equal("second", SaveSystem.GetString(":Name"));
        Assert.Equal("open", door.text);
        SaveSystem.SetSaveNumber(0);
    }

    [Fact]
    public void DeleteSaveFileMovesTheFileToABackupName()
    {
        File.WriteAllText(SaveFile(1), "=> :Name\nkept\n");
        // The original file must be gone, and exactly one saveData1_backup_ file must hold its
        // exact text.
        SaveSystem.DeleteSaveFile(1);
        Assert.False(File.Exists(SaveFile(1)));
        string[] backups = Directory.GetFiles(EngineHost.persistentDataPath, "saveData1_backup_*.dat");
        Assert.Single(backups);
        Assert.Equal("=> :Name\nkept\n", File.ReadAllText(backups[0]));
    }

    [Fact]
    public void ALoadThatThrowsIsLoggedAndTheOthersStillLoad()
    {
        // The broken entry comes first, so the door still loading shows that one throwing Load
        // does not stop the rest; the exception's message must appear in the log.
        File.WriteAllText(SaveFile(), "=> broken\nthrow\n=> door\nopen\n");
        NewLevel();
        Note broken = AddNote("broken", "x");
        Note door = AddNote("door", "closed");
        SaveSystem.LoadGame();
        Assert.Equal(1, broken.loads);
        Assert.Equal("open", door.text);
        Assert.Contains(EngineHost.log, line => line.Contains("bad save data"));
    }
}
