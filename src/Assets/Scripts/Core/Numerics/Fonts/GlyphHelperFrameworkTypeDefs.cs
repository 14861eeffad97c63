/*
 * Glyph font families for localized text rendering.
 */
using UnityEngine;

public enum GHFont
{
	OpenSans,
	Yuanti,
	KoreanAdobeGothic,
	RoWArialBlack,
}
