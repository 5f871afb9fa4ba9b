/*
 * Advances the attached ParticleSystem each frame by real elapsed time, so particles keep moving
 * even when Time.timeScale is zero or changed.
 */
using UnityEngine;

public class ParticaleAnimator : MonoBehaviour
{
    double lastTime;
    ParticleSystem particle;
    void Awake()
    {
        particle = this.GetComponent<ParticleSystem>();
    }

    void Start()
    {
        lastTime = Time.realtimeSinceStartup;
    }

    void Update()
    {
        float deltaTime = Time.realtimeSinceStartup - (float)lastTime;
        particle.Simulate(deltaTime, true, false);
        lastTime = Time.realtimeSinceStartup;
    }
}
