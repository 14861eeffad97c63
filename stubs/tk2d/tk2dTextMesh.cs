// Stand-in for 2D Toolkit's tk2dTextMesh and tk2dFontData: a text component that keeps its text, font, colour
// and scale. Nothing is drawn.
using UnityEngine;

public class tk2dFontData : MonoBehaviour
{
}

[RequireComponent(typeof(MeshRenderer))]
public class tk2dTextMesh : MonoBehaviour
{
	[SerializeField]
	private string _text = string.Empty;

	[SerializeField]
	private tk2dFontData _font;

	[SerializeField]
	private Color _color = Color.white;

	[SerializeField]
	private Vector3 _scale = new Vector3(1f, 1f, 1f);

	public string text
	{
		get { return _text; }
		set { _text = value; }
	}

	public tk2dFontData font
	{
		get { return _font; }
		set { _font = value; }
	}

	public Color color
	{
		get { return _color; }
		set { _color = value; }
	}

	public Vector3 scale
	{
		get { return _scale; }
		set { _scale = value; }
	}
}
