// Stand-in for TextMesh Pro (namespace TMPro): TMP_Text, TextMeshPro, TMP_FontAsset, TextContainer and
// TextAlignmentOptions. The text components keep the text, colour, alpha, font, size, line spacing and alignment
// set on them; nothing is drawn, and the rendered height is worked out from the number of lines and the font size.
using UnityEngine;

namespace TMPro
{
	public enum TextAlignmentOptions
	{
		TopLeft,
		Center,
		Right,
		Midline
	}

	public class TMP_FontAsset : ScriptableObject
	{
	}

	public class TextContainer
	{
		public Vector4 margins = Vector4.zero;

		public float width = 20f;
	}

	public class TMP_Text : MonoBehaviour
	{
		[SerializeField]
		protected string m_text = string.Empty;

		[SerializeField]
		protected TMP_FontAsset m_fontAsset;

		[SerializeField]
		protected Color m_fontColor = Color.white;

		[SerializeField]
		protected float m_fontSize = 36f;

		[SerializeField]
		protected float m_lineSpacing = 0f;

		[SerializeField]
		protected TextAlignmentOptions m_textAlignment = TextAlignmentOptions.TopLeft;

		public string text
		{
			get { return m_text; }
			set { m_text = value ?? string.Empty; }
		}

		public void SetText(string newText)
		{
			text = newText;
		}

		public TMP_FontAsset font
		{
			get { return m_fontAsset; }
			set { m_fontAsset = value; }
		}

		public Color color
		{
			get { return m_fontColor; }
			set { m_fontColor = value; }
		}

		public float alpha
		{
			get { return m_fontColor.a; }
			set { m_fontColor.a = value; }
		}

		public float fontSize
		{
			get { return m_fontSize; }
			set { m_fontSize = value; }
		}

		public float lineSpacing
		{
			get { return m_lineSpacing; }
			set { m_lineSpacing = value; }
		}

		public TextAlignmentOptions alignment
		{
			get { return m_textAlignment; }
			set { m_textAlignment = value; }
		}

		// World units: a line is a tenth of the font size high; line spacing is in hundredths of a line.
		public float renderedHeight
		{
			get
			{
				if (string.IsNullOrEmpty(m_text))
				{
					return 0f;
				}
				int lines = m_text.Split('\n').Length;
				float lineHeight = m_fontSize * 0.1f;
				return lines * lineHeight + (lines - 1) * lineHeight * m_lineSpacing * 0.01f;
			}
		}
	}

	public class TextMeshPro : TMP_Text
	{
		private TextContainer m_textContainer = new TextContainer();

		public TextContainer textContainer
		{
			get { return m_textContainer; }
		}
	}
}
