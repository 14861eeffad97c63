/*
 * Starts the linked monster sprite in its Idle animation on Start.
 */
using UnityEngine;

public class DungeonMonsterSprite : MonoBehaviour
{
	public DungeonMonsterLWFSprite dungeonMonsterLWFSprite;

	void Start()
	{
		dungeonMonsterLWFSprite.PlayAnimation(DungeonMonsterAnimations.Idle);
	}
}
