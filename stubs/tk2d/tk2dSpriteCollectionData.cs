// Stand-in for 2D Toolkit's tk2dSpriteCollectionData and tk2dSpriteDefinition. There is no sprite atlas data:
// a collection knows a sprite by the name it is asked for, each sprite covering its whole (blank) texture.
using System.Collections.Generic;
using UnityEngine;

public class tk2dSpriteDefinition
{
	public string name;

	public Vector2[] uvs = new Vector2[] { new Vector2(0f, 0f), new Vector2(1f, 0f), new Vector2(0f, 1f), new Vector2(1f, 1f) };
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

	public tk2dSpriteDefinition GetSpriteDefinition(int spriteId)
	{
		if (spriteId < 0 || spriteId >= spriteDefinitions.Count)
		{
			return null;
		}
		return spriteDefinitions[spriteId];
	}
}
