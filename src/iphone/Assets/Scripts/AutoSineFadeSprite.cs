using UnityEngine;

/// <summary>
/// Fades the sprite of its object in and out along a sine wave
/// </summary>
public class AutoSineFadeSprite : MonoBehaviour
{
    public float cyclesPerSecond = 1f;
    public float minAlpha = 0f;
    public float maxAlpha = 1f;

    tk2dSprite sprite;
    float timer;

    void Awake()
    {
        sprite = GetComponent<tk2dSprite>();
    }

    public void Reset()
    {
        timer = 0;
        SetAlpha();
    }

    void Update()
    {
        timer += Time.deltaTime;
        SetAlpha();
    }

    void SetAlpha()
    {
        float wave = (Mathf.Cos(timer * cyclesPerSecond * 2f * Mathf.PI) + 1f) * 0.5f;
        Color color = sprite.color;
        color.a = Mathf.Lerp(minAlpha, maxAlpha, wave);
        sprite.color = color;
    }
}
