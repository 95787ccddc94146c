/*
 * A pooled food pellet with a random rotation and sprite. Setup pops it in over TIME seconds when
 * the camera is zoomed in and shows it at full size otherwise. DestroyBy shrinks it while sliding
 * it 3 units toward the eater, then returns it to Spawner. Setup disables the collider, and
 * OnBecameVisible turns it back on unless low physics is set.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class Food : MonoBehaviour
{
    /// <summary>
    /// Seconds taken by both the scale and the eat animations.
    /// </summary>
    public const float TIME = 0.3f;

    public int FoodId;
    public static System.Random rnd = new System.Random();
    public MeshRenderer mesh;
    public Collider2D coll;
    public Sprite[] foodSprites;
    private void Awake()
    {
        // The int overload of Random.Range excludes its maximum, so rotations are whole degrees
        // from 0 to 299.
        transform.rotation = Quaternion.Euler(0, 0, UnityEngine.Random.Range(0, 300));
        // System.Random.Next excludes its upper bound, so any index into foodSprites can be
        // picked.
        GetComponent<SpriteRenderer>().sprite = foodSprites[rnd.Next(0, foodSprites.Length)];
    }

    public void SetMaterial(Material mat)
    {
        mesh.material = mat;
        if (!SettingsManager.lowPhysics)
            coll.enabled = false;
    }

    //food coming from server = full scale
    public void Setup()
    {
         // Above an orthographic size of 100 the pop-in animation is skipped.
         if (SettingsManager.lowPhysics || GameBoardBase.Instance.battleCamera.orthographicSize > 100)
        {
            coll.enabled = false;
            transform.localScale = Vector3.one;
            return;
        }
        else
        {
            coll.enabled = false;
            transform.localScale = Vector3.zero;
            // Stopping earlier coroutines keeps a running eat or scale from fighting the new
            // pop-in.
            StopAllCoroutines();
            StartCoroutine(Scale(Vector3.one));
        }
    }
    private void OnBecameVisible()
    {
        if (!SettingsManager.lowPhysics)
            coll.enabled = true;
    }
    //food eaten by player
    public void DestroyBy(Vector3 pos)
    {
        DestroyBy(pos, false);
    }



    public void DestroyBy(Vector3 pos, bool fast)
    {
        coll.enabled = false;
        // Target is 3 units from the food toward pos; if pos equals the food's position, Normalize
        // gives zero and the food does not move.
        Vector3 dir = pos - transform.position;
        dir.Normalize();
        dir *= 3;
        // Instant removal when asked, in low-physics mode, or when zoomed out past an orthographic
        // size of 150.
        if (fast || SettingsManager.lowPhysics || GameBoardBase.Instance.battleCamera.orthographicSize > 150)
        {
            OnComplete();
        }
        else
        {
            StopAllCoroutines();
            StartCoroutine(Scale(Vector3.zero));
            // Both coroutines run together over the same TIME, and the move coroutine returns the
            // object to the pool when it ends.
            StartCoroutine(EatCoroutine(transform.position + dir));
        }
    }

    IEnumerator Scale(Vector3 toScale)
    {
        float time = 0;
        Vector3 origscale = transform.localScale;
        Vector3 scale = origscale;
        // Overshoot easing is used only when growing to full size, and sine easing when shrinking.
        bool outBack = toScale == Vector3.one;
        while (time <= Food.TIME)
        {
            yield return new WaitForEndOfFrame();
            time += Time.deltaTime;
            float percent = Mathf.Clamp01((time / Food.TIME));
            scale.x = outBack ? this.easeOutBack(origscale.x, toScale.x, percent) : easeOutSine(origscale.x, toScale.x, percent);
            scale.y = outBack ? this.easeOutBack(origscale.y, toScale.y, percent) : easeOutSine(origscale.y, toScale.y, percent);
            transform.localScale = scale;
        }
    }

    IEnumerator EatCoroutine(Vector3 toPos)
    {
        float time = 0;
        Vector3 origpos = transform.position;
        Vector3 pos = origpos;
        while (time <= Food.TIME)
        {
            yield return new WaitForEndOfFrame();
            time += Time.deltaTime;
            float percent = Mathf.Clamp01((time / Food.TIME));
            pos.x = easeOutSine(origpos.x, toPos.x, percent);
            pos.y = easeOutSine(origpos.y, toPos.y, percent);
            transform.position = pos;
        }
        OnComplete();
    }

    /// <summary>
    /// Eases out: at value 0.5 the result is sin(π/4) ≈ 0.707 of the way from start to end.
    /// </summary>
    private static float easeOutSine(float start, float end, float value)
    {
        end -= start;
        return end * Mathf.Sin(value * Mathf.PI * .5f) + start;
    }

    /// <summary>
    /// Overshoots and settles back, e.g. from 0 to 1 at value 0.8 it returns about 1.046.
    /// </summary>
    private float easeOutBack(float start, float end, float value)
    {
        float s = 1.70158f;
        end -= start;
        value = (value) - 1;
        return end * ((value) * value * ((s + 1) * value + s) + 1) + start;
    }

    public void OnComplete()
    {
        Spawner.Return(Spawner.Type.Food, gameObject);
    }
}
