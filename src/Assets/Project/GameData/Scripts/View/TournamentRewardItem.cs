/*
 * Fills a reward row of two labels and up to four reward texts, setting localized fonts on each. A
 * reward string may embed a tag containing "textSprites"; that tag is cut out and shown in the
 * matching sprite text, and the rest of the string goes to the reward text. Sprite or reward
 * fields that are not assigned are skipped.
 */
using UnityEngine;
using TMPro;

public class TournamentRewardItem : MonoBehaviour {
	public TextMeshPro label1;
	public TextMeshPro label2;

	public TextMeshPro reward1;
	public TextMeshPro reward2;
	public TextMeshPro reward3;
	public TextMeshPro reward4;

	public TextMeshPro sprite1;
	public TextMeshPro sprite2;
	public TextMeshPro sprite3;
	public TextMeshPro sprite4;

	public void SetTexts(string label1, string label2, PrizeInfo prizeInfo) {
		if (prizeInfo != null) {
			// Reads prizes at indices 0 to 3, so a PrizeInfo needs at least four entries; a null
			// PrizeInfo clears all four rewards.
			SetTexts (label1, label2, prizeInfo.prizes [0], prizeInfo.prizes [1], prizeInfo.prizes [2], prizeInfo.prizes [3]);
		} else {
			SetTexts (label1, label2, string.Empty, string.Empty, string.Empty, string.Empty);
		}
	}

	public void SetTexts(string label1 = "", string label2 = "", string reward1 = "", string reward2 = "", string reward3 = "", string reward4 = "")
	{
		Singleton<LocalizationModel>.instance.SetFontAndText(this.label1, LocalizationModel.currentLanguage, label1);
		Singleton<LocalizationModel>.instance.SetFontAndText(this.label2, LocalizationModel.currentLanguage, label2);

		Singleton<LocalizationModel>.instance.SetFont (this.reward1, LocalizationModel.currentLanguage);
		Singleton<LocalizationModel>.instance.SetFont (this.reward2, LocalizationModel.currentLanguage);
		Singleton<LocalizationModel>.instance.SetFont (this.reward3, LocalizationModel.currentLanguage);
		Singleton<LocalizationModel>.instance.SetFont (this.reward4, LocalizationModel.currentLanguage);

		// Nulls become empty strings so that ExtractTextSpriteString never calls Contains on null.
		if (reward1 == null) {
			reward1 = string.Empty;
		}

		if (reward2 == null) {
			reward2 = string.Empty;
		}

		if (reward3 == null) {
			reward3 = string.Empty;
		}

		if (reward4 == null) {
			reward4 = string.Empty;
		}

		// Extraction must run before the reward texts are assigned, because it strips the tag from
		// the ref string; when a sprite field is missing, the tag stays in that reward text.
		if (sprite1 != null) {
			sprite1.text = ExtractTextSpriteString (ref reward1);
		}

		if (sprite2 != null) {
			sprite2.text = ExtractTextSpriteString (ref reward2);
		}

		if (sprite3 != null) {
			sprite3.text = ExtractTextSpriteString (ref reward3);
		}

		if (sprite4 != null) {
			sprite4.text = ExtractTextSpriteString (ref reward4);
		}
			
		if (this.reward1 != null) {
			this.reward1.text = reward1;
		}

		if (this.reward2 != null) {
			this.reward2.text = reward2;
		}

		if (this.reward3 != null) {
			this.reward3.text = reward3;
		}

		if (this.reward4 != null) {
			this.reward4.text = reward4;
		}
	}

	/// <summary>
	/// Walks back from the first "textSprites" to the nearest '&lt;' and forward to the next
	/// '&gt;', then returns that whole tag and removes it from inputString, trimming the ends. For
	/// example, '&lt;sprite name="textSprites"&gt; 500' returns '&lt;sprite name="textSprites"&gt;'
	/// and leaves '500'.
	/// </summary>
	private string ExtractTextSpriteString(ref string inputString) {
		if (inputString.Contains ("textSprites")) {

			int index = -1;
			int count = -1;

			for (int i = inputString.IndexOf ("textSprites"); i >= 0; i--) {
				if (inputString [i] == '<') {
					index = i;
					break;
				}
			}

			for (int i = inputString.IndexOf ("textSprites"); i < inputString.Length; i++) {
				if (inputString [i] == '>') {
					// The count spans from '<' to '>' inclusive: '<' at 0 and '>' at 9 give 10.
					count = (i - index) + 1;
					break;
				}
			}

			// Unless there is both a '<' before and a '>' after, the string is left unchanged and
			// an empty sprite string is returned.
			if (index >= 0 && count > 0) {
				string returnValue = inputString.Substring (index, count);

				inputString = inputString.Remove (index, count);
				inputString = inputString.Trim ();

				return returnValue;
			}
		}

		return string.Empty;
	}
}
