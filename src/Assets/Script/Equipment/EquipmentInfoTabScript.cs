/*
 * Holds inspector-assigned references for an equipment info tab: in and out positions, tween time
 * and curves, buttons, icons and text fields, plus a current-equipment field and an isIn flag.
 * Every method body, including the Unity Awake, Start and OnDestroy callbacks, has no statements,
 * so calling any of them changes nothing and no button is subscribed here.
 */
using UnityEngine;
using TMPro;

public class EquipmentInfoTabScript : MonoBehaviour
{
	public Vector3 infoTabIn;
	public Vector3 infoTabOut;
	public float tweenTime;
	public LeanTweenType inTween;
	public LeanTweenType outTween;

	public tk2dUIItem showButton;
	public tk2dUIItem lockButton;
	public tk2dUIItem closeButton;
	public tk2dUIItem equipButton;
	public tk2dUIItem feedButton;

	public tk2dSprite mainIcon;
	public tk2dSprite attributeIcon;
	public GameObject[] rarityIcon;
	public tk2dSprite checkMarkIcon;
	public tk2dSprite lockIcon;

	public TextMeshPro titleText;
	public TextMeshPro descriptionText;
	public TextMeshPro categoryText;
	public TextMeshPro attributeText;

	public TextMeshPro lockText;
	public TextMeshPro hideText;

	EquipmentInfo currentEquipment;

	bool isIn = false;
	
	void Awake()
	{

	}//Awake

	void Start ()
	{


	}//Start

	void OnDestroy()
	{

	}//OnDestroy

	public void MoveInfoTab(EquipmentInfo iEquipment)
	{

	}//MoveInfoTab

	void UpdateTab(EquipmentInfo iEquipment)
	{

	}//UpdateTab

	void BackpackChangedHandler (EquipmentAction iAction, EquipmentInfo iEquipment)
	{

	}//BackpackChangedHandler
	
	void SwitchedTab(Tab iTab)
	{

	}//SwitchedTab
	
	void ShowHandler()
	{

	}//ShowHandler
	
	void LockHandler()
	{

	}//LockHandler
	
	void CloseHandler()
	{

	}//CloseHandler
	
	void EquipHandler()
	{

	}//EquipHandler

	void FeedHandler()
	{

	}//FeedHandler
	
}//EquipmentInfoTabScript
