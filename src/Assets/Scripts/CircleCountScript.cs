/*
 * Holds a badge count clamped to 0–99 and shows it as text. Every change goes through UpdateText,
 * which clamps the stored value itself, so Increase(5) at 97 stores 99. ShowExclamation replaces
 * the text and leaves the count unchanged.
 */
using UnityEngine;

public class CircleCountScript : MonoBehaviour {
	public TMPro.TextMeshPro numberText;
	private int currentCount = 0;
	
	void Start () {
	}
	
	
	public int CurrentCount {
		get { return currentCount; }
	}
	
	public void ClearCount (){
		currentCount = 0;
		UpdateText ();
	}
	
	public void Increase ( int count = 1 ){
		currentCount += count;
		UpdateText ();
	}
	
	public void Decrease ( int count = 1 ){
		currentCount -= count;
		UpdateText ();
	}
	
	public void Set ( int num ){
		currentCount = num;
		UpdateText ();
	}
	
	public void ShowExclamation() {
		numberText.SetText("!");
	}
	
	public void UpdateText () { 
		if(currentCount < 0) { 
			currentCount = 0;
		}else if (currentCount > 99 ){
			currentCount = 99; 
		}
		numberText.text = ""+currentCount; 
	}
}
