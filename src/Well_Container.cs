/*
 * Keeps the container's dose count against a capacity set by the minigame and animates a liquid
 * clip on the parent object to match. The clip stays frozen at speed 0. Add and Remove call Fill,
 * which runs it forward or backward for a time proportional to the dose, and Update then freezes
 * it at the exact fill level. Reset rewinds it to empty.
 */
using UnityEngine;

public class Well_Container : MonoBehaviour
{
    private int iCapacity = 0;
    private int iQuantity = 0;

    private AnimationState animationState;
    private float timeBeforePause;
    private float startTime;

    void Start()
    {
        // The liquid clip starts at speed 0 on its own layer so it holds a fill level instead of
        // playing through; the failure clips use higher layers.
        animationState = transform.parent.gameObject.animation["Unity_Liquide"];
        animationState.speed = 0f;
        animationState.layer = 5;

        transform.parent.gameObject.animation.Play("Unity_Liquide");

        transform.parent.gameObject.animation["Unity_Failed"].layer = 6;
        transform.parent.gameObject.animation["Max_Failed"].layer = 7;
    }

    void Update()
    {
        if (timeBeforePause > 0f && Time.time - startTime >= timeBeforePause)
        {
            animationState.speed = 0f;
            // Snaps to the level given by the quantity; a 2 s clip with capacity 10 and quantity 3
            // lands at 0.6 s.
            animationState.time = animationState.length * iQuantity / iCapacity;
            transform.parent.gameObject.SampleAnimation(animationState.clip, animationState.time);
            timeBeforePause = 0f;
        }
        if (timeBeforePause == 0f)
        {
            animationState.speed = 0f;
        }
    }

    private void Fill(float fSpeed, int quantity)
    {
        animationState.speed = fSpeed;
        if (timeBeforePause == 0f)
        {
            // The timer restarts only when no run is pending, so a dose added mid-run extends that
            // run.
            startTime = Time.time;
        }
        if (animationState.time < 0f)
        {
            animationState.time = 0f;
        }
        if (animationState.time > animationState.length)
        {
            animationState.time = animationState.length;
        }

        if (!transform.parent.gameObject.animation.IsPlaying("Unity_Liquide"))
        {
            transform.parent.gameObject.animation.Play("Unity_Liquide");
        }

        // Adds run time for this dose; with a 2 s clip, capacity 10 and a dose of 3 at speed 1,
        // that is 0.6 s.
        timeBeforePause += (1f / Mathf.Abs(fSpeed)) * animationState.length * quantity / iCapacity;
    }

    public bool Add(int quantity)
    {
        // Rejects a dose that would overflow; with 8 of 10 in, a dose of 3 fails and the quantity
        // is unchanged.
        if (IsFull() || (quantity + iQuantity) > iCapacity)
        {
            return false;
        }
        iQuantity += quantity;
       Fill(1f, quantity);

        return true;
    }

    public bool Remove(int quantity)
    {
        // Fails only when already empty; a dose larger than what remains clamps the quantity to
        // zero.
        if (iQuantity <= 0)
        {
            return false;
        }
        iQuantity -= quantity;
        if (iQuantity < 0)
        {
            iQuantity = 0;
        }
        Fill(-1f, quantity);
        return true;
    }

    public void SetCapacity(int i)
    {
        iCapacity = i;
    }

    public bool IsFull()
    {
        return (iQuantity >= iCapacity);
    }

    public bool IsEmpty()
    {
        return (iQuantity <= 0);
    }

    public void Reset()
    {
        transform.parent.gameObject.SampleAnimation(animationState.clip, 0f);
        animationState.time = 0f;
        animationState.speed = 0f;
        timeBeforePause = 0f;
        iQuantity = 0;
    }
    public void ShowError()
    {
        transform.parent.gameObject.animation.Play("Unity_Failed");
        transform.parent.gameObject.animation.Play("Max_Failed");
    }
}
