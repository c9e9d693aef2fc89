/*
 * Base for zoomed views: FadeIn clears every child's color through SetColor and fades the object
 * and fadeParent in over the given time; FadeOut fades them out and, if a handler script is set,
 * calls its named method after that same time.
 */
using UnityEngine;

public class IfZoomedObject : MonoBehaviour
{
    public MonoBehaviour fadeOutCompleteHandlerScript;
    public string fadeOutCompleteMethodName;
    public Transform fadeParent;


    void Awake()
    {

    }

    protected virtual void Start()
    {

    }

    public virtual void FadeIn(float time)
    {
        BroadcastMessage("SetColor", Color.clear, SendMessageOptions.DontRequireReceiver);

        iTweenHelper.FadeInGameObject(gameObject, time, 0, 1);
        iTweenHelper.FadeInGameObject(fadeParent.gameObject, time, 0, 1, true);
    }

    public virtual void FadeOut(float time)
    {
        iTweenHelper.FadeOutGameObject(gameObject, time, 0, 0);
        iTweenHelper.FadeOutGameObject(fadeParent.gameObject, time, 0, 0, true);

        if (fadeOutCompleteHandlerScript != null)
        {
            // Invoke calls the method by name after time seconds, so the handler runs when the
            // fade should be finished.
            fadeOutCompleteHandlerScript.Invoke(fadeOutCompleteMethodName, time);
        }
    }
}
