/*
 * Turns on the scene base and splash objects as it wakes, then destroys its own GameObject.
 */
using UnityEngine;

public class ResolutionSelect : MonoBehaviour 
{
	public GameObject commonSceneBase;
	public GameObject splashes;

	void Awake()
	{
		ResumeStartUp();
	} 

	void ResumeStartUp()
	{
		commonSceneBase.SetActiveRecursively(true);
		splashes.SetActiveRecursively(true);
		Destroy(gameObject);
	}
}
