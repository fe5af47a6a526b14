/*
 * Animates a sprite's color, scale and rotation through up to three independent coroutines. Each
 * eases between two values over its own curve and restarts itself as once, loop or ping-pong.
 * initState, run from Start, applies the starting values and launches the enabled ones. The couple
 * value picks the sprite and shifts the first scale and rotation cycle forward by a quarter per
 * step, so objects with different couples run out of phase.
 */
using UnityEngine;
using System.Collections;

public class TP_particle : MonoBehaviour
{
    public enum TPtype
    {
        tp, // 4 couple
        tpDir, // a fleche donc que sur 1
    }

    public enum TPcouple
    {
        spriral, // 1 > 1 
        tripleSpiral, // 2 > 2
        soleil, // 3 > 3
        helice, // 4 > 4
    }

    public TPtype type;
    public TPcouple couple;

    public enum TypeAnim
    {
        once,
        loop,
        pingPong
    }

    SpriteRenderer sr;


    [Header("Color")]
    public bool lerpColor = false;
    public Color fromC;
    /// <summary>
    /// initC, initS and initR hold the starting from-values, letting each coroutine tell an
    /// outbound leg from a swapped ping-pong return.
    /// </summary>
    Color initC;
    public Color toC;
    public float delayC;
    public float timeC;
    public TypeAnim animC;
    public AnimationCurve curveC = AnimationCurve.Linear(0f, 0f, 1f, 1f);

    [Header("Scale")]
    public bool scale = false;

    bool isFirstS = true; // tres handicapant

    public Vector3 fromS;
    Vector3 initS;
    public Vector3 toS;
    public float delayS;
    public float timeS;
    public TypeAnim animS;
    public AnimationCurve curveS = AnimationCurve.Linear(0f, 0f, 1f, 1f);

    [Header("Rotate")]
    public bool rotate = false;

    bool isFirstR = true; // tres handicapant

    public Vector3 fromR;
    Vector3 initR;
    public Vector3 toR;
    public float delayR;
    public float timeR;
    public TypeAnim animR;
    public AnimationCurve curveR = AnimationCurve.Linear(0f, 0f, 1f, 1f);

    [Header("Sprites")]
    public Sprite[] sprites;

    void Start()
    {
        initState();
    }

    void Update()
    {

    }

    IEnumerator goAnimC(float delay = 0f)
    {
        bool canReplay = true;
        // Only legs that start from the original color wait delayC; after a ping-pong swap fromC
        // differs, so the return leg starts at once.
        if (fromC != initC)
        {
            delay = 0f;
        }

        yield return new WaitForSeconds(delay);

        float startTime = Time.time;

        float lerp = 0;

        // Ends on elapsed time, not on lerp. The end value is not written after the loop, so a
        // once or ping-pong leg keeps the last frame's value.
        while (Time.time - startTime < timeC)
        {
            lerp += 1f / timeC * Time.deltaTime;
            lerp = Mathf.Clamp01(lerp);

            sr.color = fromC + (toC - fromC) * curveC.Evaluate(lerp);

            yield return 0;
        }

        switch (animC)
        {
            case TypeAnim.once:
                canReplay = false;
                break;
            case TypeAnim.pingPong:
                Color lastFromC = fromC;
                fromC = toC;
                toC = lastFromC;
                break;
            // Loop snaps back to fromC, so every cycle runs in the same direction.
            case TypeAnim.loop:
                sr.color = fromC;
                break;
        }

        if (canReplay)
        {
            // Restarting from inside the coroutine keeps the chain going until a once run ends it.
            StartCoroutine(goAnimC(delayC));
        }
    }

    IEnumerator goAnimS(float delay = 0f)
    {
        bool canReplay = true;
        // The first run never waits for delayS.
        if (fromS != initS || isFirstS)
        {
            delay = 0f;
        }

        yield return new WaitForSeconds(delay);

        float startTime = Time.time;

        float lerp = 0;

        if (isFirstS)
        {
            // The first cycle starts part-way: with couple soleil (2) and timeS = 2, lerp starts
            // at 0.5 and the loop lasts 2 - 25*2*2/100 = 1 second, the remaining half.
            float percentStartDelay = timeS - 25f * ((int)couple) * timeS / 100f;
            lerp = 0.25f * ((int)couple);
            while (Time.time - startTime < percentStartDelay)
            {
                lerp += 1f / timeS * Time.deltaTime;
                lerp = Mathf.Clamp01(lerp);

                transform.localScale = fromS + (toS - fromS) * curveS.Evaluate(lerp);

                yield return 0;
            }
            isFirstS = false;
        }
        else
        {
            while (Time.time - startTime < timeS)
            {
                lerp += 1f / timeS * Time.deltaTime;
                lerp = Mathf.Clamp01(lerp);

                transform.localScale = fromS + (toS - fromS) * curveS.Evaluate(lerp);

                yield return 0;
            }
        }

        switch (animS)
        {
            case TypeAnim.once:
                canReplay = false;
                break;
            case TypeAnim.pingPong:
                Vector3 lastFromS = fromS;
                fromS = toS;
                toS = lastFromS;
                break;
            case TypeAnim.loop:
                transform.localScale = fromS;
                break;
        }

        if (canReplay)
        {
            StartCoroutine(goAnimS(delayS));
        }
    }

    IEnumerator goAnimR(float delay = 0f)
    {
        bool canReplay = true;
        // Same scheme as scale, with the Euler angles eased as a Vector3 before being turned into
        // a rotation.
        if (fromR != initR || isFirstR)
        {
            delay = 0f;
        }

        yield return new WaitForSeconds(delay);

        float startTime = Time.time;

        float lerp = 0;

        if (isFirstR)
        {
            float percentStartDelay = timeR - 25f * ((int)couple) * timeR / 100f;
            lerp = 0.25f * ((int)couple);
            while (Time.time - startTime < percentStartDelay)
            {
                lerp += 1f / timeR * Time.deltaTime;
                lerp = Mathf.Clamp01(lerp);

                transform.localRotation = Quaternion.Euler(fromR + (toR - fromR) * curveR.Evaluate(lerp));

                yield return 0;
            }
            isFirstR = false;
        }
        else
        {
            while (Time.time - startTime < timeR)
            {
                lerp += 1f / timeR * Time.deltaTime;
                lerp = Mathf.Clamp01(lerp);

                transform.localRotation = Quaternion.Euler(fromR + (toR - fromR) * curveR.Evaluate(lerp));

                yield return 0;
            }
        }

        switch (animR)
        {
            case TypeAnim.once:
                canReplay = false;
                break;
            case TypeAnim.pingPong:
                Vector3 lastFromR = fromR;
                fromR = toR;
                toR = lastFromR;
                break;
            case TypeAnim.loop:
                // Setting localEulerAngles gives the same rotation as Quaternion.Euler(fromR).
                transform.localEulerAngles = fromR;
                break;
        }

        if (canReplay)
        {
            StartCoroutine(goAnimR(delayR));
        }
    }

    void initState()
    {
        if (sr == null)
        {
            sr = GetComponent<SpriteRenderer>();
        }

        // The color is set to fromC before the delay, so the sprite shows the start value while it
        // waits.
        if (lerpColor)
        {
            sr.color = fromC;
            initC = fromC;
            StartCoroutine(goAnimC(delayC));
        }

        if (scale)
        {
            // Starts at the same offset point the first goAnimS cycle resumes from, e.g. the curve
            // value at 0.75 for helice, so there is no jump.
            transform.localScale = fromS + (toS - fromS) * curveS.Evaluate(0.25f* ((int)couple));
            initS = fromS;
            StartCoroutine(goAnimS(delayS));
        }

        if (rotate)
        {
            transform.localRotation = Quaternion.Euler(fromR + (toR - fromR) * curveR.Evaluate(0.25f * ((int)couple)));
            initR = fromR;
            StartCoroutine(goAnimR(delayR));
        }

        // Runs whatever the flags are, so sprites needs more entries than couple's value; helice
        // needs four.
        sr.sprite = sprites[(int) couple];
    }

}
