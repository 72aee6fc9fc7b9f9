/*
 * Builds strings for the game font by wrapping text in fixed open/close character pairs or by
 * putting a symbol before a run of non-breaking spaces. ParseMarkup turns inline |r| and |y| tags
 * into the same pairs that MakeRed and MakeYellow use.
 */
using UnityEngine;

// SUPER EVIL HACK TO PROVIDE DYSLEXIC CREDIT SYMBOLS
// The best fonts contain the most underused characters. So, what better solution than to patch those letters in for quite possibly no problems? 

public class SpecialChars
{
	/// <summary>
	/// Five non-breaking spaces that the coin helpers use as a fixed gap after the symbol.
	/// </summary>
	static string defaultSpacing = "\u00A0\u00A0\u00A0\u00A0\u00A0";
	public SpecialChars()
	{
	}
	
	public static string MakeRed(string text)
	{
		string result = (char)0x27E8 + text + (char)0x27E9;
		return result;
	}
	
	public static string MakeYellow(string text)
	{
		string result = (char)0x27EA + text + (char)0x27EB;
		return result;
	}
	
	public static string CoinDyslexic(bool supportMultipleCoins = false)
	{
		string result = defaultSpacing;
		if(supportMultipleCoins){
			result = (char)9918+result;
		}else{
			// Without the flag, a sixth non-breaking space stands in for the symbol.
			result = (char)0x00a0+result;
		}
		return result;
	}
	public static string Coin2Dyslexic()
	{
		string result = (char)9991+defaultSpacing;
		return result;
	}
	public static string CoinSoup()
	{
		string result = defaultSpacing;
		return result;
	}
	
	/// <summary>
	/// Each three-character tag |x| first closes any open pair, and |r| or |y| then opens a new one
	/// unless it repeats the last tag. An unknown tag only closes, and a pair still open at the end
	/// is closed. Example: "|r|ab|r|c" gives open, a, b, close, c.
	/// </summary>
	public static string ParseMarkup(string text)
	{
		string result = string.Empty;
		
		string addToEnd = string.Empty;
		char lastTag = '\0';
		for(int i = 0; i < text.Length; ++i)
		{
			if(text[i] == '|' && i + 2 < text.Length && text[i+2] == '|')
			{
				if(addToEnd.Length > 0)
				{
					result += addToEnd;
					addToEnd = string.Empty;
				}
				
				if(lastTag != text[i+1])
				{
					if(text[i+1] == 'r')
					{
						result += (char)0x27E8;
						addToEnd = ((char)0x27E9).ToString();
						lastTag = text[i+1];
					}
					else if(text[i+1] == 'y')
					{
						result += (char)0x27EA;
						addToEnd = ((char)0x27EB).ToString();
						lastTag = text[i+1];
					}
					else
					{
						lastTag = '\0';
					}
				}
				else
				{
					lastTag = '\0';
				}
				
				i += 2;
				continue;
			}
			result += text[i];
		}
		if(addToEnd.Length > 0)
		{
			result += addToEnd;
			addToEnd = string.Empty;
		}
		
		return result;
	}
}
