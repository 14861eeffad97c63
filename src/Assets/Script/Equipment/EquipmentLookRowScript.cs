/*
 * Lists one look-grid row's icons, which EquipmentInfoPanel appends in order to its flat icon
 * list.
 */
using UnityEngine;
using System.Collections.Generic;

public class EquipmentLookRowScript : MonoBehaviour
{ 
	public List<EquipmentLookIconScript> iconList;
}//EquipmentLookRowScript
