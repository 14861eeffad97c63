/*
 * Shows one clan icon choice: Initialize stores the ID, sets the sprite from its enum name,
 * reports that ID on click, and marks it when it is the current selection.
 */
using System;
using UnityEngine;

public class ClanChooseIconListItem : MonoBehaviour
{
	public ClanCreatePanel clanCreatePanel;
	public tk2dUIItem iconButton;
	public tk2dSprite clanIcon;
	public GameObject border;
	public GameObject checkMark;
	
	private ClanIconID clanIconID;
	
	public void Initialize ( ClanIconID ID, Action<ClanIconID> clanIconClickedAction,  bool isSelected)
	{
		clanIconID = ID;
		
		iconButton.OnClick += () => { clanIconClickedAction(clanIconID); };
		
		clanIcon.SetSprite(clanIconID.ToString());
		
		if(isSelected)
		{
			border.SetActive(true);
			checkMark.SetActive(true);
		}
	}
}
