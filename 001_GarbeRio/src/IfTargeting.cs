/*
 * Flashes the attached AutoSpriteBase between transparent and white to mark a target.
 * StartAnimation and ReverseAnimation each tween the color over half of flashTime and name the
 * other as their oncomplete, so the flash loops until StopAnimation stops the tweens and clears
 * the color.
 */
using UnityEngine;

public class IfTargeting : MonoBehaviour {

  AutoSpriteBase image;
  public float flashTime;
  public void Start () {
    image = gameObject.GetComponent<AutoSpriteBase>();
    image.SetColor(Color.clear);
  }

  public void StartAnimation () {
    // Stopping running tweens first keeps a repeated call from stacking a second loop on the same
    // object.
    iTween.Stop(gameObject);
    // One fade in plus one fade out takes flashTime; for example flashTime 1 gives 0.5 seconds
    // each way.
    iTween.ValueTo(gameObject, iTween.Hash ( "onupdate", "SetColor",
                                             "from", new Color(1.0f,1.0f,1.0f,0f),
                                             "to", Color.white,
                                             "time", flashTime * 0.5f,
                                             "oncompletetarget", gameObject,
                                             "oncomplete", "ReverseAnimation",
                                             "easetype", iTween.EaseType.linear) );
  }
  void ReverseAnimation () {
    iTween.Stop(gameObject);
    iTween.ValueTo(gameObject, iTween.Hash ( "onupdate", "SetColor",
                                             "from", Color.white,
                                             "to", new Color(1.0f,1.0f,1.0f,0f),
                                             "time", flashTime * 0.5f,
                                             "oncompletetarget", gameObject,
                                             "oncomplete", "StartAnimation",
                                             "easetype", iTween.EaseType.linear) );
  }

  public void StopAnimation () {
    iTween.Stop(gameObject);
    image.SetColor(Color.clear);
  }
}
