/*
 * Shows a helper as an LWF sprite whose look follows its evolve stage. Awake subscribes to helper
 * upgrade events; on a matching helper, SetLevel scales some helpers, pastes per-stage part images
 * onto the shared material texture, and reapplies it. Start begins a looping idle animation, and
 * whenever a clip finishes with nothing queued, the helper returns to idle.
 */
using UnityEngine;
using System.Collections.Generic;
using System;


public class HelperLWFSprite : LWFSprite
{
    public HelperID helperID;

    /// <summary>
    /// Starts at 0, so the first SetLevel call always proceeds.
    /// </summary>
    private int level;

    protected override void Awake()
    {
        base.Awake();

        HelperModel.instance.HelperUpgradeDelegate += HelperUpdatedHandler;
    }

    void Start()
    {
        animationCompleteDelegate += AnimationCompleteHandler;

        PlayAnimation( GetAnimString( HelperAnimation.Idle ), LWFAnimationClipType.Loop );
    }

    private void HelperUpdatedHandler(HelperInfo iHelper)
    {
        if (iHelper.ID == helperID)
        {
            // evolvedLevel runs from 0 to 2, so the sprite stages are 1 to 3.
            SetLevel(iHelper.evolvedLevel + 1);
        }
    }

    public void SetLevel(int iLevel)
    {
        if (level == iLevel)
        {
            return;
        }

        level = iLevel;

        // Set sizes
        if (helperID == HelperID.H05 ||
            helperID == HelperID.H10 ||
            helperID == HelperID.H22 ||
            helperID == HelperID.H36)
        {
            Vector3 extraScale = Vector3.one;

            switch (helperID)
            {
                case HelperID.H05:
                    extraScale *= 0.2f;
                    break;

                case HelperID.H10:
                    extraScale *= 0.1f;
                    break;

                case HelperID.H22:
                    extraScale *= 0.5f;
                    break;

                case HelperID.H36:
                    extraScale *= 0.5f;
                    break;

                default:
                    extraScale = Vector3.zero;
                    break;
            }

            // Scale grows by the extra factor for each stage above the first, e.g. H05 at stage 3
            // becomes 1 + 0.2·2 = 1.4.
            gameObject.transform.localScale = Vector3.one + extraScale * (iLevel - 1);

        }

        // The sharedMaterial texture is edited in place, so every renderer using that material
        // shows the change.
        Texture2D texture = GetComponentInChildren<MeshRenderer>(true).sharedMaterial.mainTexture as Texture2D;

        HelperModel helperModel = HelperModel.instance;

        ApplySetToTexture("HelpersPNGs/" + helperID + "/L" + iLevel, helperModel.GetHelperLayout(helperID), texture);

        texture.Apply();

        GetComponentInChildren<MeshRenderer>(true).sharedMaterial.SetTexture("_MainTex", texture);
    }

    private void ApplySetToTexture(string iSetFolder, System.Collections.Generic.Dictionary<string, HelperLayout> iSet, Texture2D iTexture)
    {
        foreach (KeyValuePair<string, HelperLayout> component in iSet)
        {
            // Parts load from HelpersPNGs/<id>/L<stage>/<key>, and each layout entry gives where
            // its part is pasted.
            Texture2D newComponent = Resources.Load(
                iSetFolder + "/" + component.Key, typeof(Texture2D)) as Texture2D;

            // A missing part is logged and skipped, and that region keeps its previous pixels.
            if (newComponent == null)
            {
                Debug.LogError(component.Key);
                continue;
            }

            if (component.Value.rotated)
            {
                RotateTexture(newComponent);
            }

            Color32[] colors = newComponent.GetPixels32();

            iTexture.SetPixels32((int)component.Value.point.x, (int)component.Value.point.y,
                newComponent.width, newComponent.height, colors);
            iTexture.Apply();

            // Each part is unloaded right after it is copied.
            Resources.UnloadAsset(newComponent);
        }
    }

    private void RotateTexture(Texture2D iTexture)
    {
        Color32[] colors = iTexture.GetPixels32();
        Color32[] rColors = new Color32[colors.Length];

        // Swaps width and height before remapping, so the rotated pixels match the layout's
        // unrotated size.
        iTexture.Resize(iTexture.height, iTexture.width);

        int width = iTexture.width;
        int height = iTexture.height;

        for (int h = 0; h < height; ++h)
        {
            int hW = (h * width);
            int hBackwards = (height - h - 1);

            for (int w = 0; w < width; ++w)
            {
                // Moves old pixel (height-1-h, w) to new (w, h), turning the image a quarter turn.
                rColors[w + hW] = colors[hBackwards + (w * height)];
            }
        }

        iTexture.SetPixels32(rColors);
    }

    public void PlayAnimation(HelperAnimation anim, bool looped = false)
    {
        LWFAnimationInfo info = GetLWFAnimationInfo( GetAnimString( anim ) );

        if( info == null )
        {
            Debug.LogError( "<" + helperID + " " + anim + "> animation info does not exist" );
            return;
        }

        if (looped)
        {
            PlayLoopedClip(info, 0);
        }
        else
        {
            PlayClipOnce(info, 0);
        }

        // Clears the queue after the clip starts, so earlier queued clips are dropped.
        ClearQueue();
    }

    public void QueueAnimation(HelperAnimation anim)
    {
        QueueAnimation( GetAnimString( anim ) );
    }

    protected void AnimationCompleteHandler(string iAnim)
    {
        if (animationQueue.Count <= 0)
        {
            // Returns to the looping idle clip only when nothing else is queued.
            PlayAnimation(HelperAnimation.Idle, true);
        }
    }

    public override LWFAnimationInfo GetLWFAnimationInfo(string anim)
    {
        LWFAnimationInfo animationInfo = null;

        string filePath = GetAnimationID();

        if (LWFSprite.allAnimations.ContainsKey(filePath))
        {
            // Animations are grouped by animation ID and then by clip name, and a missing entry
            // leaves the result null.
            LWFSprite.allAnimations[filePath].TryGetValue(anim.ToString(), out animationInfo);
        }

        // Lookup failures during loading stay silent; only failures after load are logged.
        if (animationInfo == null && GameController.isGameLoaded)
        {
            Debug.LogError( "<" + anim + "> animation info does not exist" );
        }

        return animationInfo;
    }

    public string GetAnimString( HelperAnimation anim )
    {
        // Clip names combine the helper ID, a fixed "E1_" part and the animation name.
        return helperID.GetEnumString() + "E1_" + anim.GetEnumString();
    }

}
