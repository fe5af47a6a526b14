/*
 * Slides parts of a panel into place each time it is enabled. Each Anim puts its target's x at an
 * offset, then Update moves it linearly to its resting x over time seconds, after waiting delayIn
 * seconds from OnEnable. inAnim is true only while some target is actually moving, not during the
 * wait. UI.inAnim reads it, and AdvancedButton ignores clicks while it is true.
 */
using UnityEngine;
using System;

// Panneau dont les anims font glisser leur cible jusqu'à sa place quand il s'affiche
public class Pan : MonoBehaviour
{
    public enum Transition
    {
        MoveToLeft,
        MoveToRight
    }

    [Serializable]
    public class Anim
    {
        public RectTransform target;
        public Transition mode;
        public float startPos;
        public float delayIn;
        public float delayOut;
        public float time = 0.3f;
        public GameObject toDisable;

        /// <summary>
        /// The resting x is read only once. A later init would otherwise read the offset position
        /// the previous showing left behind.
        /// </summary>
        bool restKnown;
        float restX;
        float fromX;
        bool done;
        internal bool moving;

        // place la cible à son départ : MoveToLeft arrive de la droite, MoveToRight de la gauche
        public void init()
        {
            moving = false;
            done = false;
            if (!restKnown)
            {
                restX = target.anchoredPosition.x;
                restKnown = true;
            }
            // Only mode sets the side; startPos's sign is dropped. startPos -500 with MoveToLeft
            // starts at x = 500.
            fromX = mode == Transition.MoveToLeft ? Mathf.Abs(startPos) : -Mathf.Abs(startPos);
            target.anchoredPosition = new Vector2(fromX, target.anchoredPosition.y);
        }

        // t : secondes depuis l'affichage du panneau ; delayIn est relu à chaque frame
        internal void update(float t)
        {
            moving = false;
            if (done || t < delayIn)
            {
                return;
            }
            // With delayIn 0.2 and time 0.3, at t = 0.35 k is 0.5, so the target is halfway.
            float k = Mathf.Clamp01((t - delayIn) / time);
            target.anchoredPosition = new Vector2(fromX + (restX - fromX) * k, target.anchoredPosition.y);
            // Once done, later frames write nothing until the next init.
            done = k >= 1f;
            moving = !done;
        }
    }

    public Anim[] anim;

    float enableTime;

    internal bool inAnim
    {
        get
        {
            foreach (Anim a in anim)
            {
                if (a.moving)
                {
                    return true;
                }
            }
            return false;
        }
    }

    void OnEnable()
    {
        enableTime = Time.time;
        foreach (Anim a in anim)
        {
            a.init();
            // toDisable is switched on with the panel and off again in OnDisable.
            if (a.toDisable)
            {
                a.toDisable.SetActive(true);
            }
        }
    }

    void OnDisable()
    {
        foreach (Anim a in anim)
        {
            // Cleared so a hidden panel does not keep inAnim true.
            a.moving = false;
            if (a.toDisable)
            {
                a.toDisable.SetActive(false);
            }
        }
    }

    void Update()
    {
        float t = Time.time - enableTime;
        foreach (Anim a in anim)
        {
            a.update(t);
        }
    }
}
