using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;

// The game's own save file (TDPlayerPrefs), written by TDPlayerPrefsTimer after frames run,
// read back on the next start, and refused when its bytes were altered.
[Collection("Engine")]
public class SaveFileTests
{
	readonly string file;

	public SaveFileTests()
	{
		TestScene.Fresh("save");
		file = TDPlayerPrefs.filename;
		Restart();
	}

	// A new start of the program: TDPlayerPrefs' statics as they are before first use, so the next
	// access loads from the file again.
	static void Restart()
	{
		Type t = typeof(TDPlayerPrefs);
		const BindingFlags f = BindingFlags.Static | BindingFlags.NonPublic;
		t.GetField("hashAlgo", f).SetValue(null, null);
		t.GetField("lastUnsavedChange", f).SetValue(null, 0f);
		((IDictionary)t.GetField("keys", f).GetValue(null)).Clear();
		foreach (string list in new[] { "integers", "floats", "strings" }) ((IList)t.GetField(list, f).GetValue(null)).Clear();
	}

	void SaveThroughTimer()
	{
		EngineLoop.Step(1);
		TDPlayerPrefs.SetInt("coins", 1234);
		TDPlayerPrefs.SetFloat("best", 12.5f);
		TDPlayerPrefs.SetString("rider", "ace");
		Assert.True(TDPlayerPrefs.ContainsUnsavedChanges);
		EngineLoop.Step(20); // the timer saves once half a second has passed since the change
		Assert.False(TDPlayerPrefs.ContainsUnsavedChanges);
		Assert.True(File.Exists(file));
		Assert.True(File.Exists(file + ".bak"));
	}

	static void Alter(string path)
	{
		byte[] b = File.ReadAllBytes(path);
		b[b.Length - 2] ^= 0x5a;
		File.WriteAllBytes(path, b);
	}

	[Fact]
	public void ValuesAreSavedByTheTimerAndReadBackAfterRestart()
	{
		EngineLoop.Step(1);
		TDPlayerPrefs.SetInt("coins", 1234);
		EngineLoop.Step(5); // under half a second: not yet written
		Assert.False(File.Exists(file));
		SaveThroughTimer();

		Restart();
		Assert.Equal(1234, TDPlayerPrefs.GetInt("coins"));
		Assert.Equal(12.5f, TDPlayerPrefs.GetFloat("best"));
		Assert.Equal("ace", TDPlayerPrefs.GetString("rider"));
	}

	[Fact]
	public void AlteredFileIsRefusedAndTheBackupRestoresIt()
	{
		SaveThroughTimer();
		Alter(file);

		Restart();
		Assert.Equal(1234, TDPlayerPrefs.GetInt("coins"));
		Assert.Equal("ace", TDPlayerPrefs.GetString("rider"));
		Assert.Equal(File.ReadAllBytes(file + ".bak"), File.ReadAllBytes(file));
	}

	[Fact]
	public void AlteredFileAndBackupGiveDefaults()
	{
		SaveThroughTimer();
		Alter(file);
		Alter(file + ".bak");

		Restart();
		Assert.False(TDPlayerPrefs.HasKey("coins"));
		Assert.Equal(7, TDPlayerPrefs.GetInt("coins", 7));
		Assert.Equal("none", TDPlayerPrefs.GetString("rider", "none"));
	}
}
