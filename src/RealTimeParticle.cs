/*
 * Keeps child particle systems animating while the game's time is stopped. Each frame it measures
 * real elapsed time; when TimeScaler speed is about zero, it steps every cached system by that
 * amount by hand.
 */
using UnityEngine;

public class RealTimeParticle : MonoBehaviour {

    private ParticleSystem[] _particle ;

    float _deltaTime;
    float _timeAtLastFrame;

    // Use this for initialization
    void Awake () {
        _particle = GetComponentsInChildren<ParticleSystem>();
	}
	
	// Update is called once per frame
	void Update () {
        if (_particle == null) return;

        _deltaTime = Time.realtimeSinceStartup - _timeAtLastFrame;
        _timeAtLastFrame = Time.realtimeSinceStartup;

        //时间暂停时用真实时间驱动粒子
        if (Mathf.Abs(TimeScaler.Instance.Speed) < 1e-6) 
        {
            for (int i = 0; i < _particle.Length; i++)
            {
                _particle[i].Simulate(_deltaTime,false,false);
                _particle[i].Play();                
            }

        }
	}

}
