/*
 * Eases one Vector3 property of a UI element between two values over time along an AnimationCurve,
 * with subclasses supplying how the property is read and written. Play or PlayReverse sets the
 * endpoints and primes lerp to 0. Update then waits out the delay, advances lerp, writes the eased
 * value, and at 1 calls OnFinish and either stops or restarts through the effect. A lerp of -1
 * marks an idle tween.
 */
using UnityEngine;
using System;

[Serializable]
public abstract class Tween : MonoBehaviour
{
    /// <summary>
    /// Starts as an empty delegate, so Update can invoke it on every finish without a null check.
    /// </summary>
    public System.Action OnFinish = () => { };

    [SerializeField]
    public enum PlayOnStart
    {
        None,
        Play,
        PlayReverse
    }

    [SerializeField]
    public enum Effect
    {
        None,
        Loop,
        Pong
    }

	[SerializeField]
    public AnimationCurve curve = AnimationCurve.Linear(0f,0f,1f,1f);
    public float time = 1;

    public Vector3 from;
    public bool fromCurrent;

    public Vector3 to;
    public bool toCurrent;

    public float delay;
    public PlayOnStart playOnStart;
    public Effect effect;

    protected bool mStarted;
    protected float lerp = -1;
    protected Vector3 mfrom;
    protected Vector3 mto;

    protected bool _isForward = false;
    protected bool _isReverse = false;

    protected float startTime;

    protected RectTransform rt;

    protected bool init;

    public bool isPlaying
    {
        get { return _isForward || _isReverse; }
    }

    void Awake()
    {
        InitG();
    }

    /// <summary>
    /// Runs once, from Awake or from the first Play, whichever comes first, so fromCurrent and
    /// toCurrent capture the value at that moment, not at each play.
    /// </summary>
    void InitG()
    {
        if (init) return;
        init = true;

        rt = GetComponent<RectTransform>();
        if (fromCurrent) from = Current();
        if (toCurrent) to = Current();
    }

    protected abstract void UpdateMe(Vector3 v);
    protected abstract void Init(Vector3 v);
    protected abstract Vector3 Current();

    // Use this for initialization
    void Start()
    {
        if (playOnStart == PlayOnStart.Play) Play();
        else if (playOnStart == PlayOnStart.PlayReverse) PlayReverse();
    }

    // Update is called once per frame
    void Update()
    {
        if (isPlaying && lerp != -1)
        {
            if (!mStarted)
            {
                // lerp is exactly 0 only on the first frame after a start or restart, so the delay
                // is reapplied on every cycle, Loop and Pong included.
                if (lerp == 0)
                {
                    mStarted = true;
                    startTime = Time.time + delay;
                }
            }
            if (Time.time < startTime) return;

            // With time = 2 and deltaTime = 0.5, lerp goes 0.25, 0.5, 0.75, 1, finishing in four
            // frames.
            lerp += (1f/time) * Time.deltaTime;
            lerp = Mathf.Clamp01(lerp);
            UpdateMe(mfrom + ( (mto - mfrom) * curve.Evaluate(lerp) ) );

            if (lerp >= 1)
            {
                OnFinish();
                lerp = -1;
                mStarted = false;

                if (effect != Effect.None)
                {
                    RestartWithEffect();
                    return;
                }
                Stop();
            }
        }
    }

    void RestartWithEffect()
    {
        if (effect == Effect.Loop)
        {
            if (_isReverse) PlayReverse();
            else Play();
        }
        else if (effect == Effect.Pong)
        {
            // Pong clears the finished direction before switching, so only the new one stays set.
            if (_isForward)
            {
                _isForward = false;
                PlayReverse();
            }
            else if (_isReverse)
            {
                _isReverse = false;
                Play();
            }
        }
    }

    public void Stop()
    {
        _isForward = false;
        _isReverse = false;
    }

    public void Play()
    {
        InitG();

        mfrom = from;
        mto = to;
        Init(mfrom);
        startTime = Time.time;
        lerp = 0f;
        _isForward = true;
    }

    public void PlayReverse()
    {
        InitG();

        mfrom = to;
        mto = from;
        Init(mfrom);
        startTime = Time.time;
        lerp = 0f;
        _isReverse = true;
    }
}
