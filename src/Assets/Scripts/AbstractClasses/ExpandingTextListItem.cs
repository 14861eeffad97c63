using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A scroll list item whose height grows with its text
/// </summary>
public class ExpandingTextListItem : MonoBehaviour
{
	public Text text;
	public LayoutElement layoutElement;

	public void SetText(string iText)
	{
		text.text = iText;
		layoutElement.minHeight = LayoutUtility.GetPreferredHeight(text.rectTransform);
	}
}
