/*
 * Spins the object about its z axis at a steady rate while a unit is chosen, showing its
 * PackedSprite white during the spin and clear otherwise.
 */
using UnityEngine;
using System.Collections;

public class IfUnitChosen : MonoBehaviour
{
    PackedSprite image;
    float degreesPerSecond;
    public float timeToRotateFullCircle = 1.0f;

    public void Start()
    {
        image = gameObject.GetComponent<PackedSprite>();
        image.SetColor(Color.clear);

        // For example, a timeToRotateFullCircle of 2 gives 180 degrees per second.
        degreesPerSecond = 360.0f / timeToRotateFullCircle;
    }

    public void StartAnimation()
    {
        StopAllCoroutines();

        image.SetColor(Color.white);
        StartCoroutine(AnimUpdate());
    }

    IEnumerator AnimUpdate()
    {
        while (true)
        {
            // Scaling by deltaTime keeps the spin speed independent of frame rate.
            float rotationAmount = degreesPerSecond * Time.deltaTime;
            gameObject.transform.Rotate(0, 0, -rotationAmount);

            yield return new WaitForEndOfFrame();
        }
    }

    public void StopAnimation()
    {
        StopAllCoroutines();
        image.SetColor(Color.clear);
    }
}
