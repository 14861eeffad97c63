/*
 * Fills one update-history row with version and change text. One frame later, it sets the row's
 * layout height and box collider from the rendered height of the change text.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UpdateHistoryItemScript : MonoBehaviour
{
	public TMPro.TextMeshPro versionText;
	public TMPro.TextMeshPro changeText;
	
	private UnityEngine.UI.LayoutElement layoutElementScript;
	
	public void Init(string iVersion, string iChange)
	{
		layoutElementScript = gameObject.GetComponent<UnityEngine.UI.LayoutElement>();
		versionText.text = iVersion;
		changeText.text = iChange;
		StartCoroutine("SetTextPart2");
	}
	
	private IEnumerator SetTextPart2()
	{
		// Waits one frame so the new text is laid out before its renderedHeight is read. The
		// height is padded by 1 and kept at least 1; for example, 3.2 becomes 4.2.
		yield return null;
		
		layoutElementScript.minHeight = Mathf.Clamp(changeText.renderedHeight+1, 1, 9999999f);
		
		GetComponent<BoxCollider>().size = new Vector3(9, layoutElementScript.minHeight, 0.1f);
	}
}
