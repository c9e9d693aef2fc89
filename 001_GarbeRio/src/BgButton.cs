/*
 * Shows and hides a background button by toggling its game object, and can point the UIButton
 * cached in Awake at a named method on a given script.
 */
using UnityEngine;

public class BgButton : MonoBehaviour
{
    #region monobehaviour
    private void Awake()
    {
        button = gameObject.GetComponent<UIButton>();
    }
    #endregion

    public void Enable()
    {
        gameObject.active = true;
    }

    public void Enable(MonoBehaviour targetScript, string targetMethod)
    {
        Enable();

        SetDelegate(targetScript, targetMethod);
    }

    public void Disable()
    {
        gameObject.active = false;
    }

    #region  private
    /// <summary>
    /// Overwrites any earlier target, and needs Awake to have run so the button is cached.
    /// </summary>
    private void SetDelegate(MonoBehaviour targetScript, string targetMethod)
    {
        button.scriptWithMethodToInvoke = targetScript;
        button.methodToInvoke = targetMethod;
    }

    private UIButton button;
    #endregion
}
