/*
 * Stores a monster's look as an ordered list of pairs, each holding a body part name and a variant
 * index.
 */
using System.Collections.Generic;
public class DungeonMonsterParts
{
	public List<Tuple<string, int>> partsList = new List<Tuple<string,int>>();//part 이름, index

	/// <summary>
	/// Takes one variant index per body part and adds fourteen pairs in a fixed order. The sheet
	/// builder looks each name up with ClanDungeonModel.GetMonsterRef and loads its images from
	/// ClanMonster_&lt;index&gt;. For example, iHead 4 sends the Head images to ClanMonster_4.
	/// </summary>
	public DungeonMonsterParts(int iHandArmor, int iLowerArm, int iLowerArmArmor, int iUpperArm, int iUpperArmArmor, int iLowerBody, int iLowerBodyArmor, int iUpperBody, int iUpperBodyArmor, int iHead, int iHeadArmor, int iUpperLegs, int iLowerLegs, int iEyes)
	{
		partsList.Add(new Tuple<string, int>("Hand Armor", iHandArmor));
		partsList.Add(new Tuple<string, int>("Lower Arm", iLowerArm));
		partsList.Add(new Tuple<string, int>("Lower Arm Armor", iLowerArmArmor));
		partsList.Add(new Tuple<string, int>("Upper Arm", iUpperArm));
		partsList.Add(new Tuple<string, int>("Upper Arm Armor", iUpperArmArmor));
		partsList.Add(new Tuple<string, int>("Lower Body", iLowerBody));
		partsList.Add(new Tuple<string, int>("Lower Body Armor", iLowerBodyArmor));
		partsList.Add(new Tuple<string, int>("Upper Body", iUpperBody));
		partsList.Add(new Tuple<string, int>("Upper Body Armor", iUpperBodyArmor));
		partsList.Add(new Tuple<string, int>("Head", iHead));
		partsList.Add(new Tuple<string, int>("Head Armor", iHeadArmor));
		partsList.Add(new Tuple<string, int>("Upper Legs", iUpperLegs));
		partsList.Add(new Tuple<string, int>("Lower Legs", iLowerLegs));
		partsList.Add(new Tuple<string, int>("Eyes", iEyes));
	}
}
