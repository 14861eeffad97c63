/*
 * Fakes a spinning 3D coin with flat sprites by driving their horizontal scale and offset from a
 * timer each frame. t advances by spinSpeed radians per second, so one full turn takes 2π /
 * spinSpeed seconds.
 */
using UnityEngine;


public class MegaCoinSpinScript : MonoBehaviour
{
    public tk2dSprite mainSprite;
    public tk2dSprite thicknessSprite;
    public tk2dSprite thickness2Sprite;

    public float spinSpeed = 1f;

    Vector3 curPosSprite = new Vector3(0f, 0f, 0f);
    Vector3 curScale = new Vector3(2f,2f,1f);

    Vector3 curPosThickness2 = new Vector3(2f, 2f, 1f);
    Vector3 curScaleThickness2 = new Vector3(2f,2f,1f);

    Vector3 curScaleThickness = new Vector3(1f,2f,1f);

    Vector3 curCoinPos = new Vector3(0f, 0f, 0f);
    Vector3 curCoinScale = new Vector3(1f, 1f, 1f);

    float coinTimer;

    void Update()
    {
        coinTimer += Time.deltaTime * spinSpeed;

        float t = coinTimer;

        float sinRadians = Mathf.Sin(t);
        float cosRadians = Mathf.Cos(t);

        float cos2 = Mathf.Cos(t % Mathf.PI);

        // A negative scale mirrors the sprite, showing the back face for half of each turn; at t =
        // π/2 the face is 2 wide, at t = π it is edge-on.
        curScale.x = sinRadians * 2f;
        // t % π restarts the offset every half turn, so it moves from +1/8 down to -1/8 and then
        // jumps back.
        curPosSprite.x = cos2 / 8f;

        curPosThickness2.x = cosRadians * 2f;
        curScaleThickness2.x = (Mathf.Sin(t - 0.2f) * 2f);

        // The edge sprite ranges from width 1, when the face is full on, to width 2, when it is
        // edge-on.
        curScaleThickness.x = Mathf.Abs(cosRadians) + 1f;

        mainSprite.scale = curScale;
        mainSprite.transform.localPosition = curPosSprite;

        thicknessSprite.scale = curScaleThickness;

        thickness2Sprite.scale = curScale;
        // The second layer copies the main scale, sits at the mirrored offset and is moved 0.1
        // further along forward.
        thickness2Sprite.transform.localPosition = -curPosSprite - (-Vector3.forward * 0.1f);
    }
}
