/*
 * Holds the language a button selects and the background recolored when that language is current.
 */
using TMPro;
using UnityEngine;

public class LanguageButtonUIItem : tk2dUIItem {
	public Language language;
	public tk2dSprite background;
}
