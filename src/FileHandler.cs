/*
 * Keeps the top ten scores and the player settings as BinaryFormatter files in
 * Application.persistentDataPath. prepare must run first: it sets the static path and loads both
 * files, and it creates and saves default settings when none can be read. writeScoreList inserts a
 * qualifying score, keeps the list sorted highest first and rewrites scores.dat, while
 * updateScoreTexts draws that list into GM's text fields. Reads go through SaveDataBinder, so a
 * file holding any other type fails to load and falls back to defaults.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using TMPro;



[System.Serializable]
public class Score
{
	internal string tag;
	internal int score;

	public Score(string tag, int score)
	{
		this.tag = tag;
		this.score = score;
	}
}
[System.Serializable]
public class Settings
{
	internal bool soundMute;
  internal bool tutorialShown;

	public Settings(bool soundMute,bool tutorialShown)
	{
		this.soundMute = soundMute;
    this.tutorialShown = tutorialShown;
	}
}

public class FileHandler {
  static string path; 

  static List<Score> scoreList;
	internal static Settings settings;


  public FileHandler()
  {

  }
	public static void prepare()
	{
		path = Application.persistentDataPath + "/";
    scoreList = readFromFile<List<Score>>("scores.dat");

    if (scoreList == null)
    {
      // Capacity 10 is what checkScoreFit treats as a full board.
      scoreList = new List<Score>(10);
    }
    settings = readFromFile<Settings>("settings.dat");
		if (settings == null)
		{
			settings = new Settings(false,false);
			writeSettings();
		}
	}
  public static void updateScoreTexts()
  {
    for (int i = 0; i < GM.instance.scoreLists.Length; i++)
    {
      // The TextMeshPro monospace tag keeps the digits evenly spaced.
      string text = "<mspace=3.2em>";
      // Slots past the saved scores throw on the index and show "EMPTY". A saved score equal to
      // GM's current score gets the rainbow material in both of its text fields.
      try {
        text += scoreList[i].score;
        if (scoreList[i].score == GM.instance.score)
        {
          GM.instance.scoreLists[i].fontSharedMaterial = Resources.Load("good_times_rainbow", typeof(Material)) as Material;
          GM.instance.scorePlaces[i].fontSharedMaterial = Resources.Load("good_times_rainbow", typeof(Material)) as Material;
        }
        else
        {
          GM.instance.scoreLists[i].fontSharedMaterial = Resources.Load("good_times_regular", typeof(Material)) as Material;
          GM.instance.scorePlaces[i].fontSharedMaterial = Resources.Load("good_times_regular", typeof(Material)) as Material;
        }
      }
      catch{
        text += "EMPTY";
      }
      GM.instance.scoreLists[i].SetText(text);
    }
  }
  private static bool checkScoreFit(int score)
  {
      
    if (scoreList.Count == scoreList.Capacity)
      {   
        // The list is sorted highest first, so the last entry is the lowest; a score equal to it
        // still fits.
        if(score < scoreList[scoreList.Count - 1].score)
        {
          return false;
        }
        return true;
      }
      return true;
  }
	public static void writeSettings()
	{
		writeToFile<Settings>("settings.dat", settings);
	}
  public static void writeScoreList(int score)
  {
    // With ten scores whose lowest is 50, a score of 40 is dropped, while 60 removes the 50 and
    // takes its sorted place; zero or negative scores are never stored.
    if (score > 0 && checkScoreFit(score))
    {
      if (scoreList.Count == 10)
      {
        scoreList.RemoveAt(9);
      }  
      scoreList.Add(new Score("tag",score));
      scoreList.Sort(new ScoreComparer());
      writeToFile<List<Score>>("scores.dat", scoreList);
    }
  }
 
  static T readFromFile<T>(string filename) where T : class
  {
    T target = null;
    if (File.Exists(path + filename))
    {
      FileStream reader = null;
      BinaryFormatter b = new BinaryFormatter();
      b.Binder = new SaveDataBinder();
      try
      {
        reader = File.Open(path + filename, FileMode.Open);
        // Any failure, including a type refused by SaveDataBinder, yields null, which prepare
        // replaces with defaults.
        target = (T)b.Deserialize(reader);
        reader.Dispose();
      }
      catch (Exception e)
      {
        target = null;
        Debug.Log("Reading file " + filename + " failed with exception: " + e);
        if (reader != null)
        {
          reader.Dispose();
        }
      }
    }

    return target;
  }

  static void writeToFile<T>(string filename, T target) where T : class
  {


    FileStream file = null;
    BinaryFormatter b = new BinaryFormatter();
    try
    {
      // Create truncates an existing file; write failures are swallowed once the stream is closed.
      file = File.Open(path + filename, FileMode.Create);
      b.Serialize(file, target);
      file.Dispose();
    }
    catch
    {
      if (file != null)
      {
        file.Dispose();
      }
    }
  }
  class SaveDataBinder : SerializationBinder
  {
    static readonly Type[] allowedTypes = { typeof(Score), typeof(Settings), typeof(List<Score>), typeof(Score[]) };

    public override Type BindToType(string assemblyName, string typeName)
    {
      // Only the four listed types are returned; anything else throws, and readFromFile catches
      // it.
      Type type = Type.GetType(typeName + ", " + assemblyName);
      if (type != null && Array.IndexOf(allowedTypes, type) >= 0)
      {
        return type;
      }
      throw new SerializationException("Unexpected type in save file: " + typeName);
    }
  }
  public class ScoreComparer : IComparer<Score>
  {
    public int Compare(Score x, Score y)
    {
      // Higher scores sort first.
      if (x.score > y.score)
      {
        return -1;
      }
      else if (x.score < y.score)
      {
        return 1;
      }

      return 0;
    }
  }

}
