/*
 * Shows a temporary label holding either a number or a localized string, placed five units along
 * negative z. GHTool then scales it from one to two times size and fades it from white to clear.
 * OnDestroy is passed to the fade as its callback.
 */
using UnityEngine;
using TMPro;

public class ClanDungeonStartTimeScript : MonoBehaviour
{
	TextMeshPro numberText;

	public void Init(int iNum)
	{
		transform.localPosition = Vector3.back * 5;

		numberText = GetComponent<TextMeshPro>();

		if (numberText)
		{
			numberText.text = iNum+string.Empty;
		}

		GHTool.Scale (gameObject, Vector3.one, Vector3.one*2, 1, 0);
		GHTool.Fade (gameObject, Color.white, Color.clear, 1, 0, false, null, OnDestroy);
	}

	public void Init(string iText)
	{
		transform.localPosition = Vector3.back * 5;
		
		numberText = GetComponent<TextMeshPro>();
		
		if (numberText)
		{
            Singleton<LocalizationModel>.instance.SetFont(numberText);

			numberText.text = LocalizationModel.GetLocalizedString(iText);
		}
		
		GHTool.Scale(gameObject, Vector3.one, Vector3.one*2, 1, 0);
		GHTool.Fade(gameObject, Color.white, Color.clear, 1, 0, false, null, OnDestroy);
	}

	/// <summary>
	/// Passed to GHTool.Fade by both Init overloads; it destroys the whole GameObject.
	/// </summary>
	public void OnDestroy()
	{
		Destroy(gameObject);
	}
}
