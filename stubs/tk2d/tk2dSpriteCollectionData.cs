// Stand-in for 2D Toolkit's tk2dSpriteCollectionData and tk2dSpriteDefinition. There is no sprite atlas data:
// a collection knows a sprite by the name it is asked for, each sprite covering its whole (blank) texture and
// being one unit square.
using System.Collections.Generic;
using UnityEngine;

public class tk2dSpriteDefinition
{
	public string name;

	public Vector2[] uvs = new Vector2[] { new Vector2(0f, 0f), new Vector2(1f, 0f), new Vector2(0f, 1f), new Vector2(1f, 1f) };

	internal Vector3 size = new Vector3(1f, 1f, 0f);
}

public class tk2dSpriteCollectionData : MonoBehaviour
{
	public float halfTargetHeight = 1f;

	private List<tk2dSpriteDefinition> spriteDefinitions = new List<tk2dSpriteDefinition>();

	public int GetSpriteIdByName(string spriteName)
	{
		int id = spriteDefinitions.FindIndex(def => def.name == spriteName);
		if (id < 0)
		{
			tk2dSpriteDefinition def = new tk2dSpriteDefinition();
			def.name = spriteName;
			spriteDefinitions.Add(def);
			id = spriteDefinitions.Count - 1;
		}
		return id;
	}

	// A sprite id not yet named (a sprite left at id 0) is a blank sprite too.
	public tk2dSpriteDefinition GetSpriteDefinition(int spriteId)
	{
		if (spriteId < 0)
		{
			return null;
		}
		while (spriteDefinitions.Count <= spriteId)
		{
			spriteDefinitions.Add(new tk2dSpriteDefinition());
		}
		return spriteDefinitions[spriteId];
	}
}
