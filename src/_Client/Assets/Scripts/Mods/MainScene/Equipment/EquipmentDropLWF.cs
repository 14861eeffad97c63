/// <summary>
/// LWFSprite bound to the EquipmentDropAnimations clip set, adding no members.
/// </summary>
public class EquipmentDropLWF : LWFSprite<EquipmentDropAnimations>
{	
}
