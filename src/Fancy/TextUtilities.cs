using UnityEngine;
using UnityEngine.UI;

namespace Fancy 
{
	// Text related functions
	public static class TextUtilities 
	{
		public static void AdjustTransformHeightToFitText(Text txt)
		{
			RectTransform rtCtrl = txt.GetComponent (typeof (RectTransform)) as RectTransform;

			// Get some necessary values
			int textViewWidth = (int)rtCtrl.rect.width;
			int charSize = txt.fontSize;
			int charCountInOneLine = CountOfCharactersInOneLine (textViewWidth, charSize);
			string [] paragraphs = GetParagraphsFromString(txt.text);
			int paragraphCount = paragraphs.Length;
			// Remove the last one if it's empty (due to that the text may end with '\n')
			if (string.IsNullOrEmpty (paragraphs [paragraphCount - 1])) {
				paragraphCount--;
			}
			// Count lines
			int totalLineCount = 0;
			for (int i = 0; i < paragraphCount; i++) {
				int oneLineCount = LineCountOfParagraph (paragraphs [i], charCountInOneLine);
				totalLineCount += oneLineCount;
			}

			// Refresh the rect transform
			float newHeight = (charSize + 5) * totalLineCount + charSize * 0.6f;
			rtCtrl.sizeDelta = new Vector2 (rtCtrl.sizeDelta.x, newHeight);
		}

		public static string [] GetParagraphsFromString(string text)
		{
			return text.Split (new char[] {'\n'});
		}

		public static int CountOfCharactersInOneLine(float viewWidth, int fontSize)
		{
			return (int)viewWidth / fontSize + 1;
		}

		public static int LineCountOfParagraph(string paragraph, int charCountInLine)
		{
			// One empty line is also a line
			return paragraph.Length / charCountInLine + 1;
		}
	}
}
