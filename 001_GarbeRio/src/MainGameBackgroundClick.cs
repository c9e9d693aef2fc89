/*
 * Clicking the background deselects everything through MainGameUIController.
 */
using UnityEngine;

public class MainGameBackgroundClick : MonoBehaviour
{
	private void click()
	{
		MainGameUIController.Instance.DeselectAll();
	}
}
