/*
 * Fades a renderer's material alpha in or out after an optional delay, then either loads level 1
 * or stops itself. While idleTime is positive it counts down, and when it reaches zero alpha is
 * set to startingAlpha and the renderer is shown. After that, each frame moves alpha toward 1 or 0
 * at fadeSpeed per second, returning early until that end is reached or passed.
 */
using System;
using UnityEngine;

[Serializable]
public class TitleAnimation : MonoBehaviour
{
    public float idleTime;
    /// <summary>
    /// True fades in toward alpha 1; false fades out toward 0.
    /// </summary>
    public bool fadeType;
    public float startingAlpha = 1;
    public float fadeSpeed = 1;
    public bool loadSandbox;
    public bool destroyMe;
    public Renderer myRenderer;

    /// <summary>
    /// Cuts the fade short: the wait ends and alpha jumps to the fade's end value, so the next
    /// Update finishes as a completed fade does.
    /// </summary>
    public void cancel()
    {
        idleTime = 0;
        Color renderColor = myRenderer.material.color;
        renderColor.a = fadeType ? 1 : 0;
        myRenderer.material.color = renderColor;
        myRenderer.enabled = true;
    }

    void Update()
    {
        if (idleTime > 0)
        {
            idleTime -= Time.deltaTime;
            
            if (idleTime <= 0)
            {
                // Alpha is reset only when a wait expires, so with idleTime zero at start the fade
                // begins from the material's current alpha.
                float changeAlpha = startingAlpha;
                Color renderColor = myRenderer.material.color;
                    renderColor.a = changeAlpha;
                    myRenderer.material.color = renderColor;
                myRenderer.enabled = true;
            }
        }
        else
        {
            if (fadeType == true)
            {
                if (myRenderer.material.color.a < 1)
                {
                    float changeAlpha = myRenderer.material.color.a + Time.deltaTime * fadeSpeed;
                    Color renderColor = myRenderer.material.color;
                        renderColor.a = changeAlpha;
                        myRenderer.material.color = renderColor;
                    return;
                }
            }
            if (fadeType == false)
            {
                if (myRenderer.material.color.a > 0)
                {
                    float changeAlpha = myRenderer.material.color.a - Time.deltaTime * fadeSpeed;
                    Color renderColor = myRenderer.material.color;
                        renderColor.a = changeAlpha;
                        myRenderer.material.color = renderColor;
                    return;
                }
            }
            if (loadSandbox == true)
            {
                Application.LoadLevel(1);
            }
            else
            {
                // Disabling stops further Updates; a faded-out renderer is also hidden unless the
                // whole object is destroyed.
                this.enabled = false;
                if (destroyMe == true)
                {
                    Destroy(this.gameObject);
                }
                else if (fadeType == false)
                {
                    myRenderer.enabled = false;
                }
            }
        }
    }
}
