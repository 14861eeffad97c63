// Stand-in for 2D Toolkit's tk2dBaseSprite, tk2dSprite and tk2dSlicedSprite: components that keep the sprite,
// collection, colour, scale and (sliced) dimensions set on them. Nothing is drawn.
using UnityEngine;

public abstract class tk2dBaseSprite : MonoBehaviour
{
	[SerializeField]
	private tk2dSpriteCollectionData collection;

	[SerializeField]
	private Color _color = Color.white;

	[SerializeField]
	private Vector3 _scale = new Vector3(1f, 1f, 1f);

	[SerializeField]
	private int _spriteId = 0;

	public tk2dSpriteCollectionData Collection
	{
		get
		{
			if (collection == null)
			{
				collection = new GameObject("tk2dSpriteCollectionData").AddComponent<tk2dSpriteCollectionData>();
			}
			return collection;
		}
		set { collection = value; }
	}

	public Color color
	{
		get { return _color; }
		set { _color = value; }
	}

	public Vector3 scale
	{
		get { return _scale; }
		set { _scale = value; }
	}

	public int spriteId
	{
		get { return _spriteId; }
		set { _spriteId = value; }
	}

	public void SetSprite(int newSpriteId)
	{
		spriteId = newSpriteId;
	}

	public bool SetSprite(string spriteName)
	{
		spriteId = Collection.GetSpriteIdByName(spriteName);
		return true;
	}

	public void SetSprite(tk2dSpriteCollectionData newCollection, int newSpriteId)
	{
		Collection = newCollection;
		spriteId = newSpriteId;
	}

	public bool SetSprite(tk2dSpriteCollectionData newCollection, string spriteName)
	{
		Collection = newCollection;
		return SetSprite(spriteName);
	}

	public tk2dSpriteDefinition GetCurrentSpriteDef()
	{
		return Collection.GetSpriteDefinition(spriteId);
	}

	// The local bounds of the current sprite at the sprite's scale.
	public Bounds GetBounds()
	{
		tk2dSpriteDefinition def = GetCurrentSpriteDef();
		Vector3 size = def != null ? def.size : Vector3.zero;
		return new Bounds(Vector3.zero, new Vector3(size.x * scale.x, size.y * scale.y, size.z * scale.z));
	}
}

// A sprite is drawn by the mesh renderer that the engine adds with it.
[RequireComponent(typeof(MeshRenderer))]
public class tk2dSprite : tk2dBaseSprite
{
}

[RequireComponent(typeof(MeshRenderer))]
public class tk2dSlicedSprite : tk2dBaseSprite
{
	[SerializeField]
	private Vector2 _dimensions = new Vector2(50f, 50f);

	public Vector2 dimensions
	{
		get { return _dimensions; }
		set { _dimensions = value; }
	}
}
