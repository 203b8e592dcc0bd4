/*
 * Splits a string into lines no wider than a pixel limit, measuring each character with
 * GlFont.GetCharWidth. A break falls after the last word delimiter seen. The delimiter sets are
 * dictionaries of which only the keys are used. Reset restores the defaults: space, '-' and '@'
 * are break points, a space is dropped at a line end, and '\n' forces a break.
 */
using System.Collections.Generic;
	
/// <summary>
/// Simple text wrapper for 2d texts.
/// </summary>
public class WrappedText
{
	Dictionary<char, int> m_wordDelimiters;
	Dictionary<char, int> m_wordEndLineDelimiters;
	Dictionary<char, int> m_wordIgnoredDelimiters;
	
	public WrappedText()
	{
		Reset ();
	}
	
	public void Reset()
	{
		m_wordDelimiters = new Dictionary<char, int>();
		m_wordDelimiters.Add(' ', 0);
		m_wordDelimiters.Add('-', 0);
		m_wordDelimiters.Add('@', 0);
		
		m_wordIgnoredDelimiters = new Dictionary<char, int>();
		m_wordIgnoredDelimiters.Add(' ', 0);
		
		m_wordEndLineDelimiters = new Dictionary<char, int>();
		m_wordEndLineDelimiters.Add('\n', 0);
	}
	
	public void SetWordDelimiters(Dictionary<char, int> wordDelimiters)
	{
		m_wordDelimiters = wordDelimiters;
	}
	
	public void SetEndLineDelimiters(Dictionary<char, int> endLineDelimiters)
	{
		m_wordEndLineDelimiters = endLineDelimiters;
	}
	
	public List<string> WrapText(string text, GlFont font, int maxLineWidth)
	{
		// Empty text gives null, not an empty list.
		if (text.Length == 0)
		{
			return null;			
		}
		 
		List<string> result = new List<string>();
		
		// currentChar indexes the remaining text, which shrinks after each emitted line.
		int currentChar = 0;
		int currentStringWidth = 0;
		int lastDelimPos = -1;
		bool lastCharProcessed = false;
		
		do
		{
			char c = text[currentChar];
			currentStringWidth += font.GetCharWidth(c);
			lastCharProcessed = (currentChar == (text.Length - 1));
			
			if (m_wordEndLineDelimiters.ContainsKey(c) || (lastCharProcessed && (currentStringWidth <= maxLineWidth || lastDelimPos == -1)))
			{
				lastDelimPos = currentChar;
				// Forcing the width past the limit makes a newline, or the end of the text, always
				// emit a line. An end of text that overflows breaks at the earlier delimiter first.
				currentStringWidth = maxLineWidth + 1;
			}
			
			// With no delimiter seen yet, an overflowing word keeps growing until a delimiter or
			// the end of the text gives a break point.
			if (currentStringWidth > maxLineWidth && lastDelimPos > -1)
			{
				// An overflowing space does not break at once; it is recorded as the delimiter
				// below, and the next character breaks there, dropping the space.
				if (m_wordIgnoredDelimiters.ContainsKey(c) == false || lastCharProcessed == true)
				{
					// Example: "ab cd", each character 10 wide, limit 30: the space at index 2 is
					// the delimiter and "c" reaches 40, so the length is 3, minus 1 for the space,
					// giving "ab". Then "cd" ends within the limit and is emitted whole.
					int newLength = lastDelimPos + 1;
					if (	m_wordIgnoredDelimiters.ContainsKey(text[lastDelimPos]) || 
							m_wordEndLineDelimiters.ContainsKey(text[lastDelimPos])
					) {
						// A trailing ignored or end-of-line delimiter is not copied into the line.
						newLength--;
					}
					
					result.Add (text.Substring (0, newLength));
					// Scanning restarts at index 0 of the remainder with the width reset; continue
					// jumps to the loop test.
					text = text.Substring(lastDelimPos + 1);
					// The loop ends only after a line has consumed the whole text.
					lastCharProcessed = text.Length == 0;
					
					currentStringWidth = 0;
					lastDelimPos = -1;
					currentChar = 0;					
					continue;
				}
			}
			
			// Recorded after the overflow test, so a delimiter that itself overflows becomes the
			// break point for the next character.
			if (m_wordDelimiters.ContainsKey(c))
			{
				lastDelimPos = currentChar;
			}
			
			currentChar++;
		}
		while (!lastCharProcessed);
		
		return result;
	}
};
