// Stand-in for NGUI's UIAtlas and UIFont (NGUI 2.x), written from this game's calls; not NGUI's code.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A sprite atlas: its material, or the atlas it stands for (replacement).
/// </summary>
public class UIAtlas : MonoBehaviour
{
	public UIAtlas replacement;
	public Material spriteMaterial = new Material((Shader)null);
}

/// <summary>
/// A font, or the font it stands for (replacement). Every character is one unit wide.
/// </summary>
public class UIFont : MonoBehaviour
{
	public enum SymbolStyle
	{
		None,
	}

	public UIFont replacement;

	/// <summary>
	/// Breaks text at spaces into lines of at most maxWidth characters (below 1: no limit) and
	/// keeps the first maxLineCount lines (0: all).
	/// </summary>
	public string WrapText(string text, float maxWidth, int maxLineCount, bool encoding, SymbolStyle symbolStyle)
	{
		int width = maxWidth < 1f ? int.MaxValue : (int)maxWidth;
		List<string> lines = new List<string>();
		foreach (string paragraph in text.Split('\n'))
		{
			string line = null;
			foreach (string word in paragraph.Split(' '))
			{
				if (line == null)
				{
					line = word;
				}
				else if (line.Length + 1 + word.Length > width)
				{
					lines.Add(line);
					line = word;
				}
				else
				{
					line += " " + word;
				}
			}
			lines.Add(line);
		}
		if (maxLineCount > 0 && lines.Count > maxLineCount)
		{
			lines.RemoveRange(maxLineCount, lines.Count - maxLineCount);
		}
		return string.Join("\n", lines);
	}
}
