/*
 * Holds the game's colours and team names for every scene, keeping its object alive across loads.
 * It fills built-in defaults, then overrides them from themes.xml in the data folder, or writes
 * that file from the defaults when it is missing. The file's show element names which theme id to
 * use, and any colour or name absent from that theme keeps its default. Other components read the
 * values through the getters, and the camera background is reapplied after each level load.
 */
using UnityEngine;
using System.Xml;
using System.IO;
using System;
using System.Globalization;


public class Themes : MonoBehaviour
{
	private string path;

	private Color backgroundColor;

	private Color bulletColor;

	/// <summary>
	/// Index 0 is team 1 and index 1 is team 2; the team getters subtract one from teamId.
	/// </summary>
	private Color[] teamColors = new Color[2];
	private string[] teamNames = new string[2];

	/// <summary>
	/// Holds eight colours, indexed 0 to 7 by GetPlayerColor; the file uses elements Player1 to
	/// Player8.
	/// </summary>
	private Color[] playerColors = new Color[8];

	void Start()
	{
		DontDestroyOnLoad(this.gameObject);

		// Defaults come first so any value missing from the file keeps them.
		InitColors();
		path = Application.dataPath + "/themes.xml";
		if(File.Exists(path))
		{
			ReadTheme();
		}
		else
		{
			CreateTheme();
		}

		Camera.main.backgroundColor = backgroundColor;
	}

	void OnLevelWasLoaded(int i)
	{
		Camera.main.backgroundColor = backgroundColor;
	}

	private void InitColors()
	{
		// Background
		backgroundColor = new Color(242f/255f, 214f/255f, 160f/255f);

		// Bullet
		bulletColor = new Color(255f/255f, 255f/255f, 255f/255f);

		// Team 1
		teamColors[0] = new Color(255f/255f, 84f/255f, 44f/255f);
		teamNames[0] = "Red";

		// Team 2
		teamColors[1] = new Color(46f/255f, 156f/255f, 255f/255f);
		teamNames[1] = "Blue";

		// Player color
		playerColors[0] = new Color(255f/255f, 242f/255f, 0f/255f);
		playerColors[1] = new Color(23f/255f, 255f/255f, 200f/255f);
		playerColors[2] = new Color(156f/255f, 255f/255f, 0f/255f);
		playerColors[3] = new Color(0f/255f, 85f/255f, 255f/255f);
		playerColors[4] = new Color(255f/255f, 153f/255f, 245f/255f);
		playerColors[5] = new Color(224f/255f, 10f/255f, 209f/255f);
		playerColors[6] = new Color(255f/255f, 145f/255f, 0f/255f);
		playerColors[7] = new Color(255f/255f, 21f/255f, 21f/255f);
	}

	private void ReadTheme()
	{
		XmlDocument doc = new XmlDocument();
		doc.XmlResolver = null;
		doc.Load(path);

		XmlNode show = doc.SelectSingleNode("themes/show");
		string showTheme = show.Attributes["theme"].Value;

		// Matches any element whose id attribute equals show's theme value. The file needs a
		// themes/show element with a theme attribute, or the lines above throw. If nothing
		// matches, theme is null and every null-conditional chain below keeps the defaults.
		XmlNode theme = doc.SelectSingleNode("//*[@id='" + showTheme + "']");

		backgroundColor = SetColor(backgroundColor, theme?["Background"]?.InnerText);
		bulletColor = SetColor(bulletColor, theme?["Bullet"]?.InnerText);
		teamColors[0] = SetColor(teamColors[0], theme?["Team1"]?.InnerText);
		// The name attribute is optional; without it the team name stays unchanged.
		teamNames[0] = SetString(teamNames[0], theme?["Team1"]?.Attributes["name"]?.Value);
		teamColors[1] = SetColor(teamColors[1], theme?["Team2"]?.InnerText);
		teamNames[1] = SetString(teamNames[1], theme?["Team2"]?.Attributes["name"]?.Value);

		for(int i = 0; i < playerColors.Length; i++)
		{
			playerColors[i] = SetColor(playerColors[i], theme?["Player" + (i+1)]?.InnerText);
		}
	}

	private Color SetColor(Color color, string hex)
	{
		// null means the element was absent, so the current colour passes through.
		if(hex != null)
		{
			color = hexToColor(hex);
		}

		return color;
	}

	private string SetString(string str, string value)
	{
		if(value != null)
		{
			str = value;
		}

		return str;
	}

	public void CreateTheme()
	{
		XmlWriterSettings settings = new XmlWriterSettings();
		settings.CloseOutput = true;
		settings.Indent = true;
		settings.IndentChars = ("\t");

		XmlWriter writer = XmlWriter.Create(path, settings);

		try
		{
			writer.WriteStartDocument();
			writer.WriteStartElement("themes");

			// Standard theme
			writer.WriteStartElement("show");
			// The written file selects theme 1 and fills it with the current defaults, so the next
			// ReadTheme yields the same values.
			writer.WriteAttributeString("theme", "1");
			writer.WriteEndElement();

			writer.WriteStartElement("theme");
			writer.WriteAttributeString("id", "1");

			writer.WriteStartElement("Background");
			writer.WriteValue(colorToHex(backgroundColor));
			writer.WriteEndElement();

			writer.WriteStartElement("Bullet");
			writer.WriteValue(colorToHex(bulletColor));
			writer.WriteEndElement();

			writer.WriteStartElement("Team1");
			writer.WriteAttributeString("name", teamNames[0]);
			writer.WriteValue(colorToHex(teamColors[0]));
			writer.WriteEndElement();

			writer.WriteStartElement("Team2");
			writer.WriteAttributeString("name", teamNames[1]);
			writer.WriteValue(colorToHex(teamColors[1]));
			writer.WriteEndElement();

			for(int i = 0; i < playerColors.Length; i++)
			{
				writer.WriteStartElement("Player" + (i+1));
				writer.WriteValue(colorToHex(playerColors[i]));
				writer.WriteEndElement();
			}

			writer.WriteEndElement();
		}
		catch(System.Exception e)
		{
			// Write errors are only logged; Flush and Close still run afterwards, and CloseOutput
			// makes Close release the file as well.
			Debug.LogError(e.ToString());
		}

		writer.Flush();
		writer.Close();
	}

	/*
	 *	For getters instead of public values(can't be overwritten)
	 */
	public Color GetBackgroundColor()
	{
		return backgroundColor;
	}

	public Color GetPlayerColor(int colorId)
	{
		return playerColors[colorId];
	}

	public Color GetTeamColor(int teamId)
	{
		// teamId is 1-based: team 1 reads index 0 and team 2 reads index 1; any other id falls
		// outside the array.
		return teamColors[teamId-1];
	}

	public string GetTeamName(int teamId)
	{
		return teamNames[teamId-1];
	}

	public Color GetBulletColor()
	{
		return bulletColor;
	}

	public static string colorToHex(Color32 color)
	{
    // The Color argument converts to Color32 bytes, and each byte is written as two uppercase hex
    // digits; alpha is dropped. For example, bytes 16, 32, 48 give "#102030".
    return "#" + color.r.ToString("X2") + color.g.ToString("X2") + color.b.ToString("X2");
	}

	public static Color hexToColor(string hex)
	{
    hex = hex.Replace ("0x", "");//in case the string is formatted 0xFFFFFF
    hex = hex.Replace ("#", "");//in case the string is formatted #FFFFFF
    byte a = 255;//assume fully visible unless specified in hex
    // The first three digit pairs are read as red, green and blue, so "#102030" gives 16, 32, 48
    // with alpha 255. An eight-digit string takes alpha from the fourth pair, and fewer than six
    // digits make Substring throw.
    byte r = byte.Parse(hex.Substring(0,2), NumberStyles.HexNumber);
    byte g = byte.Parse(hex.Substring(2,2), NumberStyles.HexNumber);
    byte b = byte.Parse(hex.Substring(4,2), NumberStyles.HexNumber);
    //Only use alpha if the string has enough characters
    if(hex.Length == 8){
    a = byte.Parse(hex.Substring(6,2), NumberStyles.HexNumber);
    }
    return new Color32(r,g,b,a);
	}
}
