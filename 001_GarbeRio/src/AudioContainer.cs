using UnityEngine;

/// <summary>
/// Plain data component. Its public arrays are serialized Unity fields set in the Inspector.
/// </summary>
public class AudioContainer : MonoBehaviour {
	public AudioClip[] audioPool;
	public float[] volume;
	public bool overrideVolume; // Override the individual volume of container

	// Use this for initialization
	void Start () {
	}
}
