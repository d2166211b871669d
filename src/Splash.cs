/*
 * Plays a splash at a water transform: this object is parented just above it, the particle system
 * is detached at that spot, the "Splash" animation restarts, 20 particles are emitted and the
 * sound plays, then the renderer's tint alpha is faded every frame. splashID lets a newer call
 * cancel an older call's fade and its final move away. Start must run first, because it caches the
 * AudioSource and Animation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Splash : MonoBehaviour
{
    public Renderer splashRenderer;
    public ParticleSystem splashParticles;
    public AudioClip splashSound;

    AudioSource aSource;
    Animation anim;
    int splashID;

    // Use this for initialization
    void Start()
    {
        splashParticles.emissionRate = 0;
        aSource = GetComponent<AudioSource>();
        anim = GetComponent<Animation>();
    }

    public IEnumerator SplashAtTransform(Transform waterTransform)
    {
        splashID++;
        int internalID = splashID;
        splashParticles.transform.position = waterTransform.position;
        // Unparenting leaves the particle system where it was placed, so the particles stay put
        // when this object is re-parented.
        splashParticles.transform.parent = null;
        transform.parent = waterTransform;
        transform.localPosition = Vector3.up * .02f;
        transform.localEulerAngles = Vector3.zero;
        anim["Splash"].time = 0;
        anim.Play();

        float time = 0;
        float duration = 1.9f;

        splashParticles.Emit(20);
        aSource.PlayOneShot(splashSound);

        // The loop runs for 1 s, while the alpha tween is given a 1.9 s length.
        while (time < 1 && splashID == internalID)
        {
            float alpha = Tween.Linear(time, 1.2f, -1.2f, duration);
            splashRenderer.material.SetColor("_TintColor", new Color(.5f, .5f, .5f, alpha));

            time += Time.deltaTime;
            yield return null;
        }

        if (splashID == internalID)
        {
            // When no newer splash has taken over, the splash is moved out of the way.
            transform.position = Vector3.back * 30;
        }
    }

}
