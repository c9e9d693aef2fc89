/*
 * Holds a private AudioSource and a public isIndestructible flag; its Start, sound-playing and
 * collision methods have empty bodies.
 */
using UnityEngine;

public class AudioPlayer : MonoBehaviour {

	private AudioSource audioSource;
	public bool isIndestructible;
	
	// Use this for initialization
	void Start () {
	}
	
	public void playRandomHitSound() {
	}
	
	public void playRandomBrokenSound() {
	}
	
	void OnCollisionEnter(Collision collision) {
	}
	
	void PlayRandomSound(AudioClip[] audioPool) {
	}
}
