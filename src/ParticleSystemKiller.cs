/*
 * Destroys its GameObject once the attached ParticleSystem has stopped playing and has no live
 * particles left.
 */
using UnityEngine;

namespace Skeletomb
{
	public class ParticleSystemKiller : MonoBehaviour
	{
	    private ParticleSystem ps;

        void Awake()
        {
            ps = GetComponent<ParticleSystem>();
        }


		void Update() 
		{
		    if (ps.isPlaying == false && ps.particleCount <= 0)
            {
                Destroy(gameObject);
            }
		}
	}
}
