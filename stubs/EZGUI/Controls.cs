// Stand-in for the EZ GUI toolkit's controls (AutoSpriteControlBase, UIButton, UIListButton,
// UIButton3D, UIStateToggleBtn, UITextField, UIProgressBar) and their pointer, value-changed and
// drag-and-drop events. The controls keep the state the code sets and hold the delegates it
// registers; there is no touch screen, so the host acts as the user through Tap, Drag and Type.
using UnityEngine;

public delegate void EZValueChangedDelegate(IUIObject obj);
public delegate void EZInputDelegate(ref POINTER_INFO ptr);
public delegate void EZDragDropDelegate(EZDragDropParams parms);
public delegate void PointerInfoDelegate(POINTER_INFO ptr);

public enum ControlCopyFlags { All }

public enum EZDragDropEvent { Begin, Update, Dropped, Cancelled, CancelDone }

/// <summary>
/// What a pointer did to a control.
/// </summary>
public struct POINTER_INFO {
	public enum INPUT_EVENT { NO_CHANGE, PRESS, TAP, RELEASE, RELEASE_OFF, MOVE, MOVE_OFF, DRAG }

	public INPUT_EVENT evt;
	public int id;
	/// <summary>Screen position of the pointer now, and where it was pressed.</summary>
	public Vector3 devicePos;
	public Vector3 origPos;
	public IUIObject targetObj;
}

/// <summary>
/// A drag-and-drop event: the dragged object and what happened to it.
/// </summary>
public struct EZDragDropParams {
	public EZDragDropEvent evt;
	public IUIObject dragObj;

	public EZDragDropParams(EZDragDropEvent evt, IUIObject dragObj) {
		this.evt = evt;
		this.dragObj = dragObj;
	}
}

public interface IEZDragDrop {
	object Data { get; }
	bool DropHandled { get; set; }
	void CancelDrag();
}

public interface IUIObject : IEZDragDrop {
	IUIContainer Container { get; }
	GameObject gameObject { get; }
	Transform transform { get; }
}

/// <summary>
/// An object that holds controls, e.g. a list item.
/// </summary>
public interface IUIContainer {
	GameObject gameObject { get; }
}

/// <summary>
/// Base of the controls: text, data, enabled flag, delegates, dragging, and the method a tap calls
/// by name on scriptWithMethodToInvoke (through Invoke, so it runs in the next frame).
/// </summary>
public abstract class AutoSpriteControlBase : AutoSpriteBase, IUIObject {
	public MonoBehaviour scriptWithMethodToInvoke;
	public string methodToInvoke = "";
	public object data;
	public bool isDraggable;
	public bool controlIsEnabled = true;

	[SerializeField]
	private string text = "";
	private EZValueChangedDelegate valueChangedDelegate;
	private EZInputDelegate inputDelegate;
	private EZDragDropDelegate dragDropDelegate;
	private bool dragging;
	private bool cancelling;
	private GameObject dropTarget;
	/// <summary>The scroll list the control was added to, if any.</summary>
	internal UIScrollList list;

	public object Data {
		get { return data; }
		set { data = value; }
	}

	public bool IsDraggable {
		get { return isDraggable; }
		set { isDraggable = value; }
	}

	public bool IsDragging {
		get { return dragging; }
	}

	public bool DropHandled { get; set; }
	public bool UseDefaultCancelDragAnim { get; set; }
	public IUIContainer Container { get; internal set; }

	/// <summary>The label of the control: its SpriteText, if it has one.</summary>
	public SpriteText spriteText {
		get { return GetComponentInChildren<SpriteText>(); }
	}

	public virtual string Text {
		get { return text; }
		set {
			text = value ?? "";
			SpriteText label = spriteText;
			if (label != null)
				label.Text = text;
		}
	}

	public void AddValueChangedDelegate(EZValueChangedDelegate del) { valueChangedDelegate += del; }
	public void SetValueChangedDelegate(EZValueChangedDelegate del) { valueChangedDelegate = del; }
	public void AddInputDelegate(EZInputDelegate del) { inputDelegate += del; }
	public void SetInputDelegate(EZInputDelegate del) { inputDelegate = del; }
	public void AddDragDropDelegate(EZDragDropDelegate del) { dragDropDelegate += del; }

	/// <summary>
	/// Takes over another control's look and, with the copy flags, its text, data, delegates and
	/// settings.
	/// </summary>
	public virtual void Copy(SpriteRoot s, ControlCopyFlags flags) {
		Copy(s);
		AutoSpriteControlBase other = s as AutoSpriteControlBase;
		if (other == null)
			return;
		text = other.text;
		data = other.data;
		isDraggable = other.isDraggable;
		controlIsEnabled = other.controlIsEnabled;
		scriptWithMethodToInvoke = other.scriptWithMethodToInvoke;
		methodToInvoke = other.methodToInvoke;
		UseDefaultCancelDragAnim = other.UseDefaultCancelDragAnim;
		valueChangedDelegate = other.valueChangedDelegate;
		inputDelegate = other.inputDelegate;
		dragDropDelegate = other.dragDropDelegate;
	}

	/// <summary>
	/// The user taps the control: it is pressed and released on the spot, then acts (see OnTapped).
	/// False, doing nothing, when the control takes no input now.
	/// </summary>
	public bool Tap() {
		if (!AcceptsInput())
			return false;
		Pointer(POINTER_INFO.INPUT_EVENT.PRESS, Vector3.zero, Vector3.zero);
		Pointer(POINTER_INFO.INPUT_EVENT.TAP, Vector3.zero, Vector3.zero);
		OnTapped();
		return true;
	}

	/// <summary>
	/// The user presses the control at screen point from, drags to screen point to and lets go
	/// there, over dropTarget (may be null); hold, if given, runs while the pointer rests at to (the
	/// host lets frames run there). A draggable control is dragged and dropped on the target: the
	/// target gets the OnEZDragDrop message, and a drop it does not mark handled is cancelled.
	/// False, doing nothing, when the control takes no input now.
	/// </summary>
	public bool Drag(Vector3 from, Vector3 to, GameObject dropTarget, System.Action hold = null) {
		if (!AcceptsInput())
			return false;
		Pointer(POINTER_INFO.INPUT_EVENT.PRESS, from, from);
		Pointer(POINTER_INFO.INPUT_EVENT.DRAG, to, from);
		if (isDraggable) {
			dragging = true;
			DropHandled = false;
			this.dropTarget = dropTarget;
			DragDrop(EZDragDropEvent.Begin);
			DragDrop(EZDragDropEvent.Update);
		}
		if (hold != null)
			hold();
		Pointer(POINTER_INFO.INPUT_EVENT.RELEASE, to, from);
		if (dragging) {
			if (dropTarget != null)
				dropTarget.SendMessage("OnEZDragDrop", new EZDragDropParams(EZDragDropEvent.Dropped, this), SendMessageOptions.DontRequireReceiver);
			if (DropHandled) {
				dragging = false;
				this.dropTarget = null;
				DragDrop(EZDragDropEvent.Dropped);
			}
			else {
				CancelDrag();
			}
		}
		return true;
	}

	/// <summary>
	/// Ends a drag without a drop: Cancelled, then (the object is not animated back here)
	/// CancelDone at once.
	/// </summary>
	public void CancelDrag() {
		if (!dragging)
			return;
		dragging = false;
		cancelling = true;
		DragDrop(EZDragDropEvent.Cancelled);
		CancelFinished();
	}

	/// <summary>
	/// Ends a cancelled drag: CancelDone goes to the control's delegates and to the object it was
	/// over. Does nothing when no cancel is under way.
	/// </summary>
	public void CancelFinished() {
		if (!cancelling)
			return;
		cancelling = false;
		GameObject target = dropTarget;
		dropTarget = null;
		DragDrop(EZDragDropEvent.CancelDone);
		if (target != null)
			target.SendMessage("OnEZDragDrop", new EZDragDropParams(EZDragDropEvent.CancelDone, this), SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// Whether a user can reach the control now: input not locked, the control and its object
	/// active and enabled, not hidden, not in a disabled list.
	/// </summary>
	public virtual bool AcceptsInput() {
		if (UIManager.instance.inputLocked || !enabled || !controlIsEnabled || IsHidden())
			return false;
		if (list != null && !list.controlIsEnabled)
			return false;
		for (Transform t = transform; t != null; t = t.parent)
			if (!t.gameObject.active)
				return false;
		return true;
	}

	/// <summary>What a tap does: tells the value-changed delegates, then calls methodToInvoke.</summary>
	protected virtual void OnTapped() {
		ValueChanged();
		if (scriptWithMethodToInvoke != null && !string.IsNullOrEmpty(methodToInvoke))
			scriptWithMethodToInvoke.Invoke(methodToInvoke, 0f);
	}

	protected void ValueChanged() {
		if (valueChangedDelegate != null)
			valueChangedDelegate(this);
	}

	private void Pointer(POINTER_INFO.INPUT_EVENT evt, Vector3 devicePos, Vector3 origPos) {
		POINTER_INFO ptr = new POINTER_INFO();
		ptr.evt = evt;
		ptr.devicePos = devicePos;
		ptr.origPos = origPos;
		ptr.targetObj = this;
		UIManager.instance.PointerEvent(ptr);
		if (inputDelegate != null)
			inputDelegate(ref ptr);
	}

	private void DragDrop(EZDragDropEvent evt) {
		if (dragDropDelegate != null)
			dragDropDelegate(new EZDragDropParams(evt, this));
	}
}

/// <summary>
/// A button: a tap tells its delegates and then calls its method.
/// </summary>
public class UIButton : AutoSpriteControlBase {
	public enum CONTROL_STATE { NORMAL, DISABLED }

	public bool customCollider;
	public CONTROL_STATE controlState;

	public void SetControlState(UIButton.CONTROL_STATE s) {
		controlState = s;
	}

	public override bool AcceptsInput() {
		return controlState != CONTROL_STATE.DISABLED && base.AcceptsInput();
	}

	public override void Copy(SpriteRoot s, ControlCopyFlags flags) {
		base.Copy(s, flags);
		UIButton other = s as UIButton;
		if (other != null) {
			customCollider = other.customCollider;
			controlState = other.controlState;
		}
	}
}

/// <summary>A button that is an item of a scroll list.</summary>
public class UIListButton : UIButton {
}

/// <summary>A button hit in 3D space.</summary>
public class UIButton3D : UIButton {
}

/// <summary>
/// A button with states (two here: 0 and 1); a tap advances the state, then tells its delegates and calls its method.
/// </summary>
public class UIStateToggleBtn : AutoSpriteControlBase {
	public int stateCount = 2;

	private int stateNum;

	public int StateNum {
		get { return stateNum; }
	}

	public void SetState(int s) {
		stateNum = s;
	}

	public void SetToggleState(int s) {
		stateNum = s;
	}

	public void ToggleState() {
		stateNum = (stateNum + 1) % stateCount;
	}

	protected override void OnTapped() {
		ToggleState();
		base.OnTapped();
	}
}

/// <summary>
/// A text input field.
/// </summary>
public class UITextField : AutoSpriteControlBase {
	/// <summary>
	/// The user types: the text becomes the field's and its delegates are told. False, doing
	/// nothing, when the field takes no input now.
	/// </summary>
	public bool Type(string newText) {
		if (!AcceptsInput())
			return false;
		Text = newText;
		ValueChanged();
		return true;
	}
}

/// <summary>
/// A bar filled to Value (0 to 1).
/// </summary>
public class UIProgressBar : AutoSpriteControlBase {
	public float Value { get; set; }
}
