/*
 * Makes sure Settings.ini exists in the data folder, writing three default colour lines when it is
 * missing and calling ReadFile when it is present.
 */
using UnityEngine;
using System.IO;

public class Settings : MonoBehaviour
{
	private string path;

	void Start()
	{
		path = Application.dataPath + "/Settings.ini";
		if(!File.Exists(path))
		{
			CreateFile();
		}
		else
		{
			ReadFile();
		}
	}

	private void CreateFile()
	{
		using(StreamWriter sw = File.CreateText(path))
		{
			sw.WriteLine("Background: #f2d6a0");
			sw.WriteLine("Team1: #ff542c");
			sw.WriteLine("Team2: #2e9cff");
			sw.Close();
		}
	}

	private void ReadFile()
	{

	}
}
