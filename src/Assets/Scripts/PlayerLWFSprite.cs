/*
 * Paints player equipment onto the texture of the child mesh's shared material. For every layout
 * entry of a category, it loads a piece image from Resources, or the matching piece under the
 * Clear folder if none exists. It rotates the piece when the layout marks it rotated and copies
 * its pixels to the layout point. Both public setters build the folder path from the category and
 * a set name, then reassign the painted texture to the material.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerLWFSprite : LWFSprite<PlayerAnimations>
{
	public void SetEquipment(EquipmentInfo iEquipment)
	{
		SetEquipment(iEquipment.category, iEquipment.lookID);
	}

	public void SetEquipment(EquipmentCategory iCategory, EquipmentID iEquipment)
	{
		// GetPixels32 and SetPixels32 on this texture and on the loaded pieces need those textures
		// to be readable.
		Texture2D texture = GetComponentInChildren<MeshRenderer>().sharedMaterial.mainTexture as Texture2D;

		PlayerModel model = PlayerModel.instance;

		string setName = iEquipment.ToString();
		ApplySetToTexture("PlayerPNGs/" + iCategory + "/" + setName, model.GetPlayerLayout(iCategory), texture);

		texture.Apply();

		// make sure to set it back in case this player happens to not be instantiated(thus sharing a material with the default player)
		GetComponentInChildren<MeshRenderer>().sharedMaterial.SetTexture("_MainTex", texture);
	}

	public void SetDefaultEquipment(EquipmentCategory iCategory)
	{
		Texture2D texture = GetComponentInChildren<MeshRenderer>().sharedMaterial.mainTexture as Texture2D;

		PlayerModel model = PlayerModel.instance;

		// The default set name is the category name followed by "Default", for example
		// "HeadDefault" if a category prints as "Head".
		string setName = iCategory + "Default";
		ApplySetToTexture("PlayerPNGs/" + iCategory + "/" + setName, model.GetPlayerLayout(iCategory), texture);

		texture.Apply();

		// make sure to set it back in case this player happens to not be instantiated(thus sharing a material with the default player)
		GetComponentInChildren<MeshRenderer>().sharedMaterial.SetTexture("_MainTex", texture);
	}

	private void ApplySetToTexture(string iSetFolder, Dictionary<string, PlayerLayout> iSet, Texture2D iTexture)
	{
		foreach (KeyValuePair<string, PlayerLayout> pair in iSet)
		{

			Texture2D temp = Resources.Load(iSetFolder + "/" + pair.Key, typeof(Texture2D)) as Texture2D;

			// A piece missing from the set falls back to the piece of the same name under
			// PlayerPNGs/Clear.
			if (temp == null)
				temp = Resources.Load("PlayerPNGs/Clear/" + pair.Key, typeof(Texture2D)) as Texture2D;

			// Only the key is logged; if both loads failed, temp is still null for the lines
			// below.
			if (temp == null)
				Debug.LogError(pair.Key);

			if (pair.Value.rotated)
				RotateTexture(temp);

			Color32[] tempColors = temp.GetPixels32();
			// The piece is written at the layout point with the piece's own size, after any
			// rotation, so a rotated piece covers a block with width and height swapped.
			iTexture.SetPixels32((int)pair.Value.point.x, (int)pair.Value.point.y, temp.width, temp.height, tempColors);
			iTexture.Apply();

			// The loaded piece is released after its pixels have been copied, including any
			// in-place rotation done to it.
			Resources.UnloadAsset(temp);
		}
	}

	private void RotateTexture(Texture2D iTexture)
	{
		// Pixels are read before Resize, because the contents of a resized texture are not
		// preserved.
		Color32[] pixel = iTexture.GetPixels32();
		Color32[] newPixel = new Color32[pixel.Length];
		// Swaps the dimensions. From here on, w is the old height and h is the old width.
		iTexture.Resize(iTexture.height, iTexture.width);

		int w = iTexture.width;
		int h = iTexture.height;

		for (int i = 0; i < h; i++)
		{
			int offset = i * w;
			int offsetInvert = h - i - 1;
			for (int j = 0; j < w; j++)
			{
				// New row i, column j takes old row j, column h - i - 1. For an old texture 2 wide
				// and 3 tall, new row 0 is old column 1 read upward.
				newPixel[j + offset] = pixel[offsetInvert + j * h];
			}
		}

		iTexture.SetPixels32(newPixel);
	}
}
