/*
 * Gives a main-game card its tap and drag behaviour through the UIButton on the same object. Init
 * runs shortly after Start and registers the input and drag callbacks. A tap selects the card, and
 * a tap on an already selected card or a quick second tap opens its zoomed view. A drag fades the
 * card out, selects it and locks selection in MainGameUIController until the drag ends, when the
 * static DragStopped event is raised.
 */
using System;
using UnityEngine;
using GarbeRio.GameEngine;

/// <summary>
/// 本地游戏界面卡牌的普通界面功能
/// </summary>
public class IfMainGameCard: IfCard
{
    #region public 
    /// <summary>
    /// Starts with an empty handler, so it can be raised with no subscribers.
    /// </summary>
    public static event Action DragStopped = delegate() { };

    public virtual void Start()
    {
        // Init is deferred by 0.01 s, so a subclass Start that calls base.Start finishes before
        // the button callbacks are attached.
        Invoke("Init", 0.01f);
    }

    protected virtual void Init()
    {
        button = gameObject.GetComponent<UIButton>();
        button.AddDragDropDelegate(EZDragDropDelegate);
        button.AddInputDelegate(EZInputDelegate);
        button.UseDefaultCancelDragAnim = false;
    }

    public CardStatIndicatorCommon StatIndicator
    {
        get
        {
            return statIndicator;
        }
        set
        {
            statIndicator = value;
        }
    }
    #endregion

    #region protected
    private void Clicked()
    {
        // A second click on the selected card zooms it, unless a non-Spell ability card is
        // pending.
        if (MainGameUIController.Instance.SelectedCard() == Card &&
            (MainGameUIController.Instance.AbilityCard == null ||
            MainGameUIController.Instance.AbilityCard is Spell))
        {
            MainGameUIController.Instance.ShowZoomedViewOf(Card);
        }
        else
        {
            MainGameUIController.Instance.SelectCard(gameObject.GetComponent<IfMainGameCard>());
        }
    }

    private void EZInputDelegate(ref POINTER_INFO ptr)
    {
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
        {
            // Taps under 0.3 s apart zoom. Taps at 4.0 s and 4.2 s give 0.2, so the second tap
            // zooms instead of clicking.
            if (Time.time - prevTapTime < 0.3f)
            {
                MainGameUIController.Instance.ShowZoomedViewOf(Card);
            }
            else
            {
                Clicked();
            }
            prevTapTime = Time.time;
        } 
    }

    public virtual void EZDragDropDelegate(EZDragDropParams parms)
    {
        if (parms.evt == EZDragDropEvent.Begin)
        {
            iTweenHelper.FadeOutGameObject(gameObject, fadeTime, 0, transparencyLevel, true, false);
            MainGameUIController.Instance.SelectCard(this);
            // Selection stays locked until the drag is dropped or cancelled.
            MainGameUIController.Instance.AllowCardSelection = false;
        }
        else if (parms.evt == EZDragDropEvent.Dropped)
        {
            MainGameUIController.Instance.AllowCardSelection = true;
            iTweenHelper.FadeInGameObject(gameObject, fadeTime, 0, 1, true, false);
            DragStopped();
        }
        else if (parms.evt == EZDragDropEvent.CancelDone)
        {
            MainGameUIController.Instance.AllowCardSelection = true;
            DragStopped();
        }
        else if (parms.evt == EZDragDropEvent.Cancelled)
        {
            // Only unlocks selection here; DragStopped is raised later, on CancelDone.
            MainGameUIController.Instance.AllowCardSelection = true;
        }
    }
    #endregion

    #region private
    private float prevTapTime;
    #endregion
    protected CardStatIndicatorCommon statIndicator;
    protected UIButton button;
}
