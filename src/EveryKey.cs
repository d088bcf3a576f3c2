/*
 * Builds, once per process, one shared list of 469 input entries in a fixed order: 118 keyboard
 * keys, 7 mouse buttons, 20 buttons for each of 16 joysticks, then 6 axes for each of 4 joysticks.
 * Each entry is a KeycodeInfo holding the string used to read that input, a label for display, and
 * a flag that separates axes from on/off buttons. The static constructor fills the list the first
 * time anything touches the class. Nothing here adds, removes or reorders entries afterwards, so
 * every position stays where the constructor put it unless outside code edits the list.
 */
using System.Collections.Generic;

/// <summary>
/// The class is static, so it is never instantiated and all access goes through keyList. It offers
/// no lookup method, dictionary or index by name. Finding an entry by internalName or humanName
/// therefore means walking the list, up to 469 comparisons when the entry sits at the end or is not
/// present. The file imports only the generic collections namespace because the data is plain
/// strings and booleans.
/// </summary>
public static class EveryKey{
	/// <summary>
	/// Every reader gets the same List instance. The field is public and not readonly, so any code
	/// can reassign it or call Add, Remove, Insert or Sort on it, and every other reader sees the
	/// result at once. The index formulas given in the comments below hold only while the list
	/// keeps the order and count the constructor leaves. List&lt;T&gt; does not lock around
	/// changes, so edits made while another thread enumerates the list are not coordinated here.
	/// </summary>
	public static List<KeycodeInfo> keyList;
	/// <summary>
	/// The runtime runs this static constructor at most once, just before the first access to
	/// keyList. A second thread touching the class during that run waits until it finishes, so no
	/// reader can see a partly filled list. If the constructor ever threw, every later access to
	/// the class would raise TypeInitializationException for the rest of the process. The
	/// constructor body is only allocations and constant assignments.
	/// </summary>
	static EveryKey(){
		// A fresh empty list is assigned first, so after the constructor the catalogue holds
		// exactly the entries added below, in the order of the Add calls. Index 0 is the first Add
		// (backspace) and index 468 is the last (J4A6). No entry is read from a file or from the
		// engine, so the contents are the same on every run and every platform.
		keyList = new List<KeycodeInfo>();
		// The keyboard block fills indices 0 to 117. Each entry uses an object initializer: the
		// parameterless constructor runs, then the three fields are set. Each Add therefore stores
		// a separate new object, and no two slots share an instance. For most keys in this block
		// humanName repeats internalName word for word. The labels differ only for the numpad
		// keys, the punctuation keys and, later, the mouse buttons.
		keyList.Add(new KeycodeInfo { internalName = "backspace", humanName = "backspace", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "delete", humanName = "delete", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "tab", humanName = "tab", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "clear", humanName = "clear", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "return", humanName = "return", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "pause", humanName = "pause", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "space", humanName = "space", isAxis = false });
		// Numpad digits wrap the digit in square brackets, so "[5]" is numpad 5 while a bare "5"
		// (index 53) is the top-row 5. Matching has to compare the whole string exactly. A
		// Contains or StartsWith test for "[" would match all ten numpad digits and the five
		// bracketed numpad operators, as well as the left bracket key at index 60.
		keyList.Add(new KeycodeInfo { internalName = "[0]", humanName = "numpad 0", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "[1]", humanName = "numpad 1", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "[2]", humanName = "numpad 2", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "[3]", humanName = "numpad 3", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "[4]", humanName = "numpad 4", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "[5]", humanName = "numpad 5", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "[6]", humanName = "numpad 6", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "[7]", humanName = "numpad 7", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "[8]", humanName = "numpad 8", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "[9]", humanName = "numpad 9", isAxis = false });
		// The numpad operators keep the bracket form: "[.]" at index 17, then "[/]", "[*]", "[-]"
		// and "[+]" at 18 to 21. Each is a different string from the main-keyboard "." (index 67),
		// "/" (index 68) and "-" (index 58), so the two sets of keys stay separate entries in the
		// catalogue.
		keyList.Add(new KeycodeInfo { internalName = "[.]", humanName = "numpad decimal", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "[/]", humanName = "numpad divide", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "[*]", humanName = "numpad multiply", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "[-]", humanName = "numpad subtract", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "[+]", humanName = "numpad add", isAxis = false });
		// The internalName "equals" belongs to the numpad equals key at index 22. The label
		// "equals" belongs to a different entry, the main-keyboard "=" at index 59. The same word
		// is the internal name of one key and the display label of another. A search on
		// internalName for "equals" lands here, while a search on humanName for "equals" lands on
		// the "=" entry.
		keyList.Add(new KeycodeInfo { internalName = "equals", humanName = "numpad equals", isAxis = false });
		// "enter" (index 23) and "return" (index 4) are two separate entries with
		// identical-looking labels. A menu that lists the whole catalogue shows both, and a
		// binding stored under one internal name never matches the other.
		keyList.Add(new KeycodeInfo { internalName = "enter", humanName = "enter", isAxis = false });
		// The arrow keys occupy indices 24 to 27 in the order up, down, right, left. The
		// navigation cluster, insert, home, end, page up and page down, follows at 28 to 32. Names
		// such as "page up" keep their inner space in internalName, so code that splits an
		// internal name on spaces, or trims it, would turn these into strings that no entry holds.
		keyList.Add(new KeycodeInfo { internalName = "up", humanName = "up", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "down", humanName = "down", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "right", humanName = "right", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "left", humanName = "left", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "insert", humanName = "insert", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "home", humanName = "home", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "end", humanName = "end", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "page up", humanName = "page up", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "page down", humanName = "page down", isAxis = false });
		// The function keys f1 to f15 sit at indices 33 to 47, so fN is at index 32 + N. For
		// example, f10 is at 32 + 10 = 42. Both fields hold the same lowercase text, and nothing
		// beyond f15 is listed.
		keyList.Add(new KeycodeInfo { internalName = "f1", humanName = "f1", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "f2", humanName = "f2", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "f3", humanName = "f3", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "f4", humanName = "f4", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "f5", humanName = "f5", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "f6", humanName = "f6", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "f7", humanName = "f7", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "f8", humanName = "f8", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "f9", humanName = "f9", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "f10", humanName = "f10", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "f11", humanName = "f11", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "f12", humanName = "f12", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "f13", humanName = "f13", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "f14", humanName = "f14", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "f15", humanName = "f15", isAxis = false });
		// The top-row digits are at indices 48 to 57, so digit d is at 48 + d; for example, "7" is
		// at 55. Their internalName is the bare digit with no brackets or prefix. These ten are
		// the only keyboard entries whose internal name parses as an integer, because the numpad
		// digits carry brackets.
		keyList.Add(new KeycodeInfo { internalName = "0", humanName = "0", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "1", humanName = "1", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "2", humanName = "2", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "3", humanName = "3", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "4", humanName = "4", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "5", humanName = "5", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "6", humanName = "6", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "7", humanName = "7", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "8", humanName = "8", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "9", humanName = "9", isAxis = false });
		// The punctuation keys fill indices 58 to 68. Here humanName stops repeating internalName
		// and gives a word for each symbol, so a menu never has to display a lone character. For
		// example, internalName "-" is shown as "minus" and "/" as "slash". Code that turns a
		// label back into a key has to go through the entry, not through the label text.
		keyList.Add(new KeycodeInfo { internalName = "-", humanName = "minus", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "=", humanName = "equals", isAxis = false });
		// "[" (index 60) and "]" (index 61) are each one character long. That is what separates
		// them, under exact comparison, from the three-character numpad names such as "[0]". They
		// are labelled "left bracket" and "right bracket".
		keyList.Add(new KeycodeInfo { internalName = "[", humanName = "left bracket", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "]", humanName = "right bracket", isAxis = false });
		// The grave key's internal name is the single backtick character at index 62. It is
		// labelled "grave", so the character itself only ever appears in internalName.
		keyList.Add(new KeycodeInfo { internalName = "`", humanName = "grave", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = ";", humanName = "semicolon", isAxis = false });
		// A single quote inside a double-quoted C# literal needs no escape, so this internalName
		// is exactly one apostrophe character, length 1. It is labelled "apostrophe" at index 64.
		keyList.Add(new KeycodeInfo { internalName = "'", humanName = "apostrophe", isAxis = false });
		// In a regular C# string literal, "\\" is an escape that yields a single backslash, so the
		// stored internalName has length 1. Text written outside C#, such as a saved binding or a
		// comparison string typed into a data file, must hold one backslash to match this entry at
		// index 65.
		keyList.Add(new KeycodeInfo { internalName = "\\", humanName = "backslash", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = ",", humanName = "comma", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = ".", humanName = "period", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "/", humanName = "slash", isAxis = false });
		// The letters a to z occupy indices 69 to 94 in alphabetical order, so a letter's index is
		// 69 plus its distance from 'a'. For example, 'm' is 12 past 'a' and sits at 69 + 12 = 81.
		// All letter names are lowercase, and the labels repeat them unchanged.
		keyList.Add(new KeycodeInfo { internalName = "a", humanName = "a", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "b", humanName = "b", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "c", humanName = "c", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "d", humanName = "d", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "e", humanName = "e", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "f", humanName = "f", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "g", humanName = "g", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "h", humanName = "h", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "i", humanName = "i", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "j", humanName = "j", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "k", humanName = "k", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "l", humanName = "l", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "m", humanName = "m", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "n", humanName = "n", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "o", humanName = "o", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "p", humanName = "p", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "q", humanName = "q", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "r", humanName = "r", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "s", humanName = "s", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "t", humanName = "t", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "u", humanName = "u", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "v", humanName = "v", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "w", humanName = "w", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "x", humanName = "x", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "y", humanName = "y", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "z", humanName = "z", isAxis = false });
		// The lock keys sit at indices 95 to 97. "numlock" is written as one word, while "caps
		// lock" and "scroll lock" contain a space. An exact comparison has to keep that
		// difference; "num lock" with a space matches no entry.
		keyList.Add(new KeycodeInfo { internalName = "numlock", humanName = "numlock", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "caps lock", humanName = "caps lock", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "scroll lock", humanName = "scroll lock", isAxis = false });
		// The modifier keys fill indices 98 to 107, with every side listed as its own entry and
		// the right-hand key always added before the left-hand one. Binding "left shift" therefore
		// does not cover "right shift"; a caller that wants either side has to hold both entries.
		keyList.Add(new KeycodeInfo { internalName = "right shift", humanName = "right shift", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "left shift", humanName = "left shift", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "right ctrl", humanName = "right ctrl", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "left ctrl", humanName = "left ctrl", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "right alt", humanName = "right alt", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "left alt", humanName = "left alt", isAxis = false });
		// The cmd and super pairs (indices 104 to 107) are added on every platform, alongside ctrl
		// and alt. The constructor has no conditions, so the catalogue always offers them,
		// whatever keyboard is attached.
		keyList.Add(new KeycodeInfo { internalName = "right cmd", humanName = "right cmd", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "left cmd", humanName = "left cmd", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "right super", humanName = "right super", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "left super", humanName = "left super", isAxis = false });
		// The last keyboard entries run from "alt gr" at index 108 to "undo" at index 117, which
		// closes the keyboard block. Each of these labels repeats its internal name, so only the
		// spacing inside names such as "alt gr" and "sys req" needs care when matching.
		keyList.Add(new KeycodeInfo { internalName = "alt gr", humanName = "alt gr", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "compose", humanName = "compose", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "help", humanName = "help", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "print screen", humanName = "print screen", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "sys req", humanName = "sys req", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "break", humanName = "break", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "menu", humanName = "menu", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "power", humanName = "power", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "euro", humanName = "euro", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "undo", humanName = "undo", isAxis = false });
		// The mouse block fills indices 118 to 124 and lists only buttons; every entry has isAxis
		// false and there is no pointer movement entry. Internal mouse numbers start at 0, and the
		// first three get words for labels: mouse 0 is "left click", mouse 1 is "right click" and
		// mouse 2 is "middle click".
		keyList.Add(new KeycodeInfo { internalName = "mouse 0", humanName = "left click", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "mouse 1", humanName = "right click", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "mouse 2", humanName = "middle click", isAxis = false });
		// From mouse 3 onward the label is a typed ordinal one above the internal number. Mouse n
		// shows as the (n + 1)th click, so "mouse 4" reads "5th click" and "mouse 6" reads "7th
		// click". The suffixes are literal text rather than computed, so adding a higher button
		// means writing its label by hand.
		keyList.Add(new KeycodeInfo { internalName = "mouse 3", humanName = "4th click", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "mouse 4", humanName = "5th click", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "mouse 5", humanName = "6th click", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "mouse 6", humanName = "7th click", isAxis = false });
		// The joystick button block fills indices 125 to 444: 16 joysticks with 20 buttons each,
		// 320 entries. Joysticks count from 1 and buttons from 0. Joystick n, button b sits at 125
		// + (n - 1) * 20 + b, so joystick 3 button 5 is at 125 + 40 + 5 = 170. Labels repeat the
		// internal names exactly.
		keyList.Add(new KeycodeInfo { internalName = "joystick 1 button 0", humanName = "joystick 1 button 0", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 1 button 1", humanName = "joystick 1 button 1", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 1 button 2", humanName = "joystick 1 button 2", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 1 button 3", humanName = "joystick 1 button 3", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 1 button 4", humanName = "joystick 1 button 4", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 1 button 5", humanName = "joystick 1 button 5", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 1 button 6", humanName = "joystick 1 button 6", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 1 button 7", humanName = "joystick 1 button 7", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 1 button 8", humanName = "joystick 1 button 8", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 1 button 9", humanName = "joystick 1 button 9", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 1 button 10", humanName = "joystick 1 button 10", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 1 button 11", humanName = "joystick 1 button 11", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 1 button 12", humanName = "joystick 1 button 12", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 1 button 13", humanName = "joystick 1 button 13", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 1 button 14", humanName = "joystick 1 button 14", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 1 button 15", humanName = "joystick 1 button 15", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 1 button 16", humanName = "joystick 1 button 16", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 1 button 17", humanName = "joystick 1 button 17", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 1 button 18", humanName = "joystick 1 button 18", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 1 button 19", humanName = "joystick 1 button 19", isAxis = false });
		// Joystick 2 starts at index 125 + 20 = 145. Each later joystick starts 20 places after
		// the previous one, so joystick 16 starts at 125 + 15 * 20 = 425.
		keyList.Add(new KeycodeInfo { internalName = "joystick 2 button 0", humanName = "joystick 2 button 0", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 2 button 1", humanName = "joystick 2 button 1", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 2 button 2", humanName = "joystick 2 button 2", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 2 button 3", humanName = "joystick 2 button 3", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 2 button 4", humanName = "joystick 2 button 4", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 2 button 5", humanName = "joystick 2 button 5", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 2 button 6", humanName = "joystick 2 button 6", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 2 button 7", humanName = "joystick 2 button 7", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 2 button 8", humanName = "joystick 2 button 8", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 2 button 9", humanName = "joystick 2 button 9", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 2 button 10", humanName = "joystick 2 button 10", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 2 button 11", humanName = "joystick 2 button 11", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 2 button 12", humanName = "joystick 2 button 12", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 2 button 13", humanName = "joystick 2 button 13", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 2 button 14", humanName = "joystick 2 button 14", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 2 button 15", humanName = "joystick 2 button 15", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 2 button 16", humanName = "joystick 2 button 16", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 2 button 17", humanName = "joystick 2 button 17", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 2 button 18", humanName = "joystick 2 button 18", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 2 button 19", humanName = "joystick 2 button 19", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 3 button 0", humanName = "joystick 3 button 0", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 3 button 1", humanName = "joystick 3 button 1", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 3 button 2", humanName = "joystick 3 button 2", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 3 button 3", humanName = "joystick 3 button 3", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 3 button 4", humanName = "joystick 3 button 4", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 3 button 5", humanName = "joystick 3 button 5", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 3 button 6", humanName = "joystick 3 button 6", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 3 button 7", humanName = "joystick 3 button 7", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 3 button 8", humanName = "joystick 3 button 8", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 3 button 9", humanName = "joystick 3 button 9", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 3 button 10", humanName = "joystick 3 button 10", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 3 button 11", humanName = "joystick 3 button 11", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 3 button 12", humanName = "joystick 3 button 12", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 3 button 13", humanName = "joystick 3 button 13", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 3 button 14", humanName = "joystick 3 button 14", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 3 button 15", humanName = "joystick 3 button 15", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 3 button 16", humanName = "joystick 3 button 16", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 3 button 17", humanName = "joystick 3 button 17", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 3 button 18", humanName = "joystick 3 button 18", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 3 button 19", humanName = "joystick 3 button 19", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 4 button 0", humanName = "joystick 4 button 0", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 4 button 1", humanName = "joystick 4 button 1", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 4 button 2", humanName = "joystick 4 button 2", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 4 button 3", humanName = "joystick 4 button 3", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 4 button 4", humanName = "joystick 4 button 4", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 4 button 5", humanName = "joystick 4 button 5", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 4 button 6", humanName = "joystick 4 button 6", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 4 button 7", humanName = "joystick 4 button 7", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 4 button 8", humanName = "joystick 4 button 8", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 4 button 9", humanName = "joystick 4 button 9", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 4 button 10", humanName = "joystick 4 button 10", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 4 button 11", humanName = "joystick 4 button 11", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 4 button 12", humanName = "joystick 4 button 12", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 4 button 13", humanName = "joystick 4 button 13", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 4 button 14", humanName = "joystick 4 button 14", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 4 button 15", humanName = "joystick 4 button 15", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 4 button 16", humanName = "joystick 4 button 16", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 4 button 17", humanName = "joystick 4 button 17", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 4 button 18", humanName = "joystick 4 button 18", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 4 button 19", humanName = "joystick 4 button 19", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 5 button 0", humanName = "joystick 5 button 0", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 5 button 1", humanName = "joystick 5 button 1", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 5 button 2", humanName = "joystick 5 button 2", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 5 button 3", humanName = "joystick 5 button 3", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 5 button 4", humanName = "joystick 5 button 4", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 5 button 5", humanName = "joystick 5 button 5", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 5 button 6", humanName = "joystick 5 button 6", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 5 button 7", humanName = "joystick 5 button 7", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 5 button 8", humanName = "joystick 5 button 8", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 5 button 9", humanName = "joystick 5 button 9", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 5 button 10", humanName = "joystick 5 button 10", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 5 button 11", humanName = "joystick 5 button 11", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 5 button 12", humanName = "joystick 5 button 12", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 5 button 13", humanName = "joystick 5 button 13", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 5 button 14", humanName = "joystick 5 button 14", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 5 button 15", humanName = "joystick 5 button 15", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 5 button 16", humanName = "joystick 5 button 16", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 5 button 17", humanName = "joystick 5 button 17", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 5 button 18", humanName = "joystick 5 button 18", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 5 button 19", humanName = "joystick 5 button 19", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 6 button 0", humanName = "joystick 6 button 0", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 6 button 1", humanName = "joystick 6 button 1", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 6 button 2", humanName = "joystick 6 button 2", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 6 button 3", humanName = "joystick 6 button 3", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 6 button 4", humanName = "joystick 6 button 4", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 6 button 5", humanName = "joystick 6 button 5", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 6 button 6", humanName = "joystick 6 button 6", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 6 button 7", humanName = "joystick 6 button 7", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 6 button 8", humanName = "joystick 6 button 8", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 6 button 9", humanName = "joystick 6 button 9", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 6 button 10", humanName = "joystick 6 button 10", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 6 button 11", humanName = "joystick 6 button 11", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 6 button 12", humanName = "joystick 6 button 12", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 6 button 13", humanName = "joystick 6 button 13", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 6 button 14", humanName = "joystick 6 button 14", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 6 button 15", humanName = "joystick 6 button 15", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 6 button 16", humanName = "joystick 6 button 16", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 6 button 17", humanName = "joystick 6 button 17", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 6 button 18", humanName = "joystick 6 button 18", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 6 button 19", humanName = "joystick 6 button 19", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 7 button 0", humanName = "joystick 7 button 0", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 7 button 1", humanName = "joystick 7 button 1", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 7 button 2", humanName = "joystick 7 button 2", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 7 button 3", humanName = "joystick 7 button 3", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 7 button 4", humanName = "joystick 7 button 4", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 7 button 5", humanName = "joystick 7 button 5", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 7 button 6", humanName = "joystick 7 button 6", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 7 button 7", humanName = "joystick 7 button 7", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 7 button 8", humanName = "joystick 7 button 8", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 7 button 9", humanName = "joystick 7 button 9", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 7 button 10", humanName = "joystick 7 button 10", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 7 button 11", humanName = "joystick 7 button 11", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 7 button 12", humanName = "joystick 7 button 12", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 7 button 13", humanName = "joystick 7 button 13", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 7 button 14", humanName = "joystick 7 button 14", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 7 button 15", humanName = "joystick 7 button 15", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 7 button 16", humanName = "joystick 7 button 16", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 7 button 17", humanName = "joystick 7 button 17", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 7 button 18", humanName = "joystick 7 button 18", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 7 button 19", humanName = "joystick 7 button 19", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 8 button 0", humanName = "joystick 8 button 0", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 8 button 1", humanName = "joystick 8 button 1", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 8 button 2", humanName = "joystick 8 button 2", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 8 button 3", humanName = "joystick 8 button 3", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 8 button 4", humanName = "joystick 8 button 4", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 8 button 5", humanName = "joystick 8 button 5", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 8 button 6", humanName = "joystick 8 button 6", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 8 button 7", humanName = "joystick 8 button 7", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 8 button 8", humanName = "joystick 8 button 8", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 8 button 9", humanName = "joystick 8 button 9", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 8 button 10", humanName = "joystick 8 button 10", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 8 button 11", humanName = "joystick 8 button 11", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 8 button 12", humanName = "joystick 8 button 12", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 8 button 13", humanName = "joystick 8 button 13", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 8 button 14", humanName = "joystick 8 button 14", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 8 button 15", humanName = "joystick 8 button 15", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 8 button 16", humanName = "joystick 8 button 16", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 8 button 17", humanName = "joystick 8 button 17", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 8 button 18", humanName = "joystick 8 button 18", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 8 button 19", humanName = "joystick 8 button 19", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 9 button 0", humanName = "joystick 9 button 0", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 9 button 1", humanName = "joystick 9 button 1", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 9 button 2", humanName = "joystick 9 button 2", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 9 button 3", humanName = "joystick 9 button 3", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 9 button 4", humanName = "joystick 9 button 4", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 9 button 5", humanName = "joystick 9 button 5", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 9 button 6", humanName = "joystick 9 button 6", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 9 button 7", humanName = "joystick 9 button 7", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 9 button 8", humanName = "joystick 9 button 8", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 9 button 9", humanName = "joystick 9 button 9", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 9 button 10", humanName = "joystick 9 button 10", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 9 button 11", humanName = "joystick 9 button 11", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 9 button 12", humanName = "joystick 9 button 12", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 9 button 13", humanName = "joystick 9 button 13", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 9 button 14", humanName = "joystick 9 button 14", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 9 button 15", humanName = "joystick 9 button 15", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 9 button 16", humanName = "joystick 9 button 16", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 9 button 17", humanName = "joystick 9 button 17", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 9 button 18", humanName = "joystick 9 button 18", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 9 button 19", humanName = "joystick 9 button 19", isAxis = false });
		// Joystick 10 starts at index 125 + 9 * 20 = 305. Its names begin with the text "joystick
		// 1", as do those of joysticks 11 to 16. A StartsWith or Contains test for "joystick 1"
		// therefore matches 140 entries, not 20; only a whole-string comparison, or a test that
		// includes the following space, singles out joystick 1.
		keyList.Add(new KeycodeInfo { internalName = "joystick 10 button 0", humanName = "joystick 10 button 0", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 10 button 1", humanName = "joystick 10 button 1", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 10 button 2", humanName = "joystick 10 button 2", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 10 button 3", humanName = "joystick 10 button 3", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 10 button 4", humanName = "joystick 10 button 4", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 10 button 5", humanName = "joystick 10 button 5", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 10 button 6", humanName = "joystick 10 button 6", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 10 button 7", humanName = "joystick 10 button 7", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 10 button 8", humanName = "joystick 10 button 8", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 10 button 9", humanName = "joystick 10 button 9", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 10 button 10", humanName = "joystick 10 button 10", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 10 button 11", humanName = "joystick 10 button 11", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 10 button 12", humanName = "joystick 10 button 12", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 10 button 13", humanName = "joystick 10 button 13", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 10 button 14", humanName = "joystick 10 button 14", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 10 button 15", humanName = "joystick 10 button 15", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 10 button 16", humanName = "joystick 10 button 16", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 10 button 17", humanName = "joystick 10 button 17", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 10 button 18", humanName = "joystick 10 button 18", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 10 button 19", humanName = "joystick 10 button 19", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 11 button 0", humanName = "joystick 11 button 0", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 11 button 1", humanName = "joystick 11 button 1", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 11 button 2", humanName = "joystick 11 button 2", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 11 button 3", humanName = "joystick 11 button 3", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 11 button 4", humanName = "joystick 11 button 4", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 11 button 5", humanName = "joystick 11 button 5", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 11 button 6", humanName = "joystick 11 button 6", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 11 button 7", humanName = "joystick 11 button 7", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 11 button 8", humanName = "joystick 11 button 8", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 11 button 9", humanName = "joystick 11 button 9", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 11 button 10", humanName = "joystick 11 button 10", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 11 button 11", humanName = "joystick 11 button 11", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 11 button 12", humanName = "joystick 11 button 12", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 11 button 13", humanName = "joystick 11 button 13", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 11 button 14", humanName = "joystick 11 button 14", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 11 button 15", humanName = "joystick 11 button 15", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 11 button 16", humanName = "joystick 11 button 16", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 11 button 17", humanName = "joystick 11 button 17", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 11 button 18", humanName = "joystick 11 button 18", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 11 button 19", humanName = "joystick 11 button 19", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 12 button 0", humanName = "joystick 12 button 0", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 12 button 1", humanName = "joystick 12 button 1", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 12 button 2", humanName = "joystick 12 button 2", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 12 button 3", humanName = "joystick 12 button 3", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 12 button 4", humanName = "joystick 12 button 4", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 12 button 5", humanName = "joystick 12 button 5", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 12 button 6", humanName = "joystick 12 button 6", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 12 button 7", humanName = "joystick 12 button 7", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 12 button 8", humanName = "joystick 12 button 8", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 12 button 9", humanName = "joystick 12 button 9", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 12 button 10", humanName = "joystick 12 button 10", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 12 button 11", humanName = "joystick 12 button 11", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 12 button 12", humanName = "joystick 12 button 12", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 12 button 13", humanName = "joystick 12 button 13", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 12 button 14", humanName = "joystick 12 button 14", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 12 button 15", humanName = "joystick 12 button 15", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 12 button 16", humanName = "joystick 12 button 16", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 12 button 17", humanName = "joystick 12 button 17", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 12 button 18", humanName = "joystick 12 button 18", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 12 button 19", humanName = "joystick 12 button 19", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 13 button 0", humanName = "joystick 13 button 0", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 13 button 1", humanName = "joystick 13 button 1", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 13 button 2", humanName = "joystick 13 button 2", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 13 button 3", humanName = "joystick 13 button 3", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 13 button 4", humanName = "joystick 13 button 4", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 13 button 5", humanName = "joystick 13 button 5", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 13 button 6", humanName = "joystick 13 button 6", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 13 button 7", humanName = "joystick 13 button 7", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 13 button 8", humanName = "joystick 13 button 8", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 13 button 9", humanName = "joystick 13 button 9", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 13 button 10", humanName = "joystick 13 button 10", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 13 button 11", humanName = "joystick 13 button 11", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 13 button 12", humanName = "joystick 13 button 12", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 13 button 13", humanName = "joystick 13 button 13", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 13 button 14", humanName = "joystick 13 button 14", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 13 button 15", humanName = "joystick 13 button 15", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 13 button 16", humanName = "joystick 13 button 16", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 13 button 17", humanName = "joystick 13 button 17", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 13 button 18", humanName = "joystick 13 button 18", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 13 button 19", humanName = "joystick 13 button 19", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 14 button 0", humanName = "joystick 14 button 0", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 14 button 1", humanName = "joystick 14 button 1", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 14 button 2", humanName = "joystick 14 button 2", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 14 button 3", humanName = "joystick 14 button 3", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 14 button 4", humanName = "joystick 14 button 4", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 14 button 5", humanName = "joystick 14 button 5", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 14 button 6", humanName = "joystick 14 button 6", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 14 button 7", humanName = "joystick 14 button 7", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 14 button 8", humanName = "joystick 14 button 8", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 14 button 9", humanName = "joystick 14 button 9", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 14 button 10", humanName = "joystick 14 button 10", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 14 button 11", humanName = "joystick 14 button 11", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 14 button 12", humanName = "joystick 14 button 12", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 14 button 13", humanName = "joystick 14 button 13", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 14 button 14", humanName = "joystick 14 button 14", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 14 button 15", humanName = "joystick 14 button 15", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 14 button 16", humanName = "joystick 14 button 16", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 14 button 17", humanName = "joystick 14 button 17", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 14 button 18", humanName = "joystick 14 button 18", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 14 button 19", humanName = "joystick 14 button 19", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 15 button 0", humanName = "joystick 15 button 0", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 15 button 1", humanName = "joystick 15 button 1", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 15 button 2", humanName = "joystick 15 button 2", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 15 button 3", humanName = "joystick 15 button 3", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 15 button 4", humanName = "joystick 15 button 4", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 15 button 5", humanName = "joystick 15 button 5", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 15 button 6", humanName = "joystick 15 button 6", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 15 button 7", humanName = "joystick 15 button 7", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 15 button 8", humanName = "joystick 15 button 8", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 15 button 9", humanName = "joystick 15 button 9", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 15 button 10", humanName = "joystick 15 button 10", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 15 button 11", humanName = "joystick 15 button 11", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 15 button 12", humanName = "joystick 15 button 12", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 15 button 13", humanName = "joystick 15 button 13", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 15 button 14", humanName = "joystick 15 button 14", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 15 button 15", humanName = "joystick 15 button 15", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 15 button 16", humanName = "joystick 15 button 16", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 15 button 17", humanName = "joystick 15 button 17", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 15 button 18", humanName = "joystick 15 button 18", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 15 button 19", humanName = "joystick 15 button 19", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 16 button 0", humanName = "joystick 16 button 0", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 16 button 1", humanName = "joystick 16 button 1", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 16 button 2", humanName = "joystick 16 button 2", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 16 button 3", humanName = "joystick 16 button 3", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 16 button 4", humanName = "joystick 16 button 4", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 16 button 5", humanName = "joystick 16 button 5", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 16 button 6", humanName = "joystick 16 button 6", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 16 button 7", humanName = "joystick 16 button 7", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 16 button 8", humanName = "joystick 16 button 8", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 16 button 9", humanName = "joystick 16 button 9", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 16 button 10", humanName = "joystick 16 button 10", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 16 button 11", humanName = "joystick 16 button 11", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 16 button 12", humanName = "joystick 16 button 12", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 16 button 13", humanName = "joystick 16 button 13", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 16 button 14", humanName = "joystick 16 button 14", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 16 button 15", humanName = "joystick 16 button 15", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 16 button 16", humanName = "joystick 16 button 16", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 16 button 17", humanName = "joystick 16 button 17", isAxis = false });
		keyList.Add(new KeycodeInfo { internalName = "joystick 16 button 18", humanName = "joystick 16 button 18", isAxis = false });
		// The last button entry is joystick 16 button 19 at index 125 + 15 * 20 + 19 = 444. The
		// buttons cover numbers 0 to 19 only; nothing here lists button 20 or a seventeenth
		// joystick.
		keyList.Add(new KeycodeInfo { internalName = "joystick 16 button 19", humanName = "joystick 16 button 19", isAxis = false });
		// The axis block fills indices 445 to 468: 4 joysticks with 6 axes each. Here both the
		// joystick and the axis count from 1, unlike the buttons, which start at 0. Joystick n,
		// axis k sits at 445 + (n - 1) * 6 + (k - 1), so J3A4 is at 445 + 12 + 3 = 460. These are
		// the only entries with isAxis true.
		keyList.Add(new KeycodeInfo { internalName = "J1A1", humanName = "joystick 1 axis 1", isAxis = true });
		keyList.Add(new KeycodeInfo { internalName = "J1A2", humanName = "joystick 1 axis 2", isAxis = true });
		keyList.Add(new KeycodeInfo { internalName = "J1A3", humanName = "joystick 1 axis 3", isAxis = true });
		keyList.Add(new KeycodeInfo { internalName = "J1A4", humanName = "joystick 1 axis 4", isAxis = true });
		keyList.Add(new KeycodeInfo { internalName = "J1A5", humanName = "joystick 1 axis 5", isAxis = true });
		keyList.Add(new KeycodeInfo { internalName = "J1A6", humanName = "joystick 1 axis 6", isAxis = true });
		// Axis internal names are compact codes with capital J and A and no spaces, unlike every
		// other entry, while the labels spell them out in lowercase. The C# == operator and
		// string.Equals compare ordinally and case-sensitively by default, so "j2a1" does not
		// match "J2A1" unless the caller asks for a case-insensitive comparison.
		keyList.Add(new KeycodeInfo { internalName = "J2A1", humanName = "joystick 2 axis 1", isAxis = true });
		keyList.Add(new KeycodeInfo { internalName = "J2A2", humanName = "joystick 2 axis 2", isAxis = true });
		keyList.Add(new KeycodeInfo { internalName = "J2A3", humanName = "joystick 2 axis 3", isAxis = true });
		keyList.Add(new KeycodeInfo { internalName = "J2A4", humanName = "joystick 2 axis 4", isAxis = true });
		keyList.Add(new KeycodeInfo { internalName = "J2A5", humanName = "joystick 2 axis 5", isAxis = true });
		keyList.Add(new KeycodeInfo { internalName = "J2A6", humanName = "joystick 2 axis 6", isAxis = true });
		keyList.Add(new KeycodeInfo { internalName = "J3A1", humanName = "joystick 3 axis 1", isAxis = true });
		keyList.Add(new KeycodeInfo { internalName = "J3A2", humanName = "joystick 3 axis 2", isAxis = true });
		keyList.Add(new KeycodeInfo { internalName = "J3A3", humanName = "joystick 3 axis 3", isAxis = true });
		keyList.Add(new KeycodeInfo { internalName = "J3A4", humanName = "joystick 3 axis 4", isAxis = true });
		keyList.Add(new KeycodeInfo { internalName = "J3A5", humanName = "joystick 3 axis 5", isAxis = true });
		keyList.Add(new KeycodeInfo { internalName = "J3A6", humanName = "joystick 3 axis 6", isAxis = true });
		// Axes are listed only for joysticks 1 to 4, while buttons go up to joystick 16. For
		// example, joystick 5 has 20 button entries but no axis entry, so anything built from this
		// list offers no axis choice for joysticks 5 to 16.
		keyList.Add(new KeycodeInfo { internalName = "J4A1", humanName = "joystick 4 axis 1", isAxis = true });
		keyList.Add(new KeycodeInfo { internalName = "J4A2", humanName = "joystick 4 axis 2", isAxis = true });
		keyList.Add(new KeycodeInfo { internalName = "J4A3", humanName = "joystick 4 axis 3", isAxis = true });
		keyList.Add(new KeycodeInfo { internalName = "J4A4", humanName = "joystick 4 axis 4", isAxis = true });
		keyList.Add(new KeycodeInfo { internalName = "J4A5", humanName = "joystick 4 axis 5", isAxis = true });
		// J4A6 is the final Add at index 445 + 18 + 5 = 468. The constructor ends here, so
		// keyList.Count is 469 once the class is initialised, and stays so until outside code
		// edits the list.
		keyList.Add(new KeycodeInfo { internalName = "J4A6", humanName = "joystick 4 axis 6", isAxis = true });
	}
	/// <summary>
	/// KeycodeInfo is a class nested inside EveryKey, so code outside writes it as
	/// EveryKey.KeycodeInfo. Being a class rather than a struct, each list slot holds a reference.
	/// Taking an entry from keyList and changing one of its fields changes the shared catalogue for
	/// every reader. It has no constructor of its own, so an instance created without an
	/// initializer starts with null strings and isAxis false.
	/// </summary>
	public class KeycodeInfo{
		/// <summary>
		/// internalName is the exact text that identifies the input, with its spaces, brackets,
		/// case and punctuation as written. Each value appears only once in the list. It is the
		/// field to compare when turning stored text back into an entry; matching has to be exact,
		/// because several names are prefixes or substrings of others.
		/// </summary>
		public string internalName;
		/// <summary>
		/// humanName is the label for display. Every label in the list differs from every other, so
		/// a label still leads back to exactly one entry. But a label can equal another entry's
		/// internalName, as "equals" shows, so the two fields should not be searched as one pool of
		/// names.
		/// </summary>
		public string humanName;
		/// <summary>
		/// isAxis is true for only the 24 J?A? entries and false for all 445 keys and buttons.
		/// false is also the default for a bool, so the explicit false on every button entry gives
		/// the same value the field would have without it.
		/// </summary>
		public bool isAxis;
	}
}
