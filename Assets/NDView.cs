/*
 * Adds animated transitions and layer switching to views kept in the stacks that getViewStack
 * returns for each parent transform. AddView switches the UI manager to the overlay, dialog or top
 * layer when the first view is pushed there. The appear and disappear hooks slide a view one
 * canvas width or height, or scale it, over 0.3 seconds with iTween. They keep the UI event system
 * disabled until the completion callback runs. When a view finishes leaving, copies made by the
 * generic AddView are taken out of their stack and destroyed, and the highest layer that still
 * holds views is selected again. The root-view methods cut a stack down to its top entry and
 * remove that view.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class NDView : dView {
    /// <summary>
    /// SCALE ignores the canvas size and tweens localScale instead of position.
    /// </summary>
    public enum AnimationDirection {
        VERTICAL,
        HORIZONTAL,	// Default.
        SCALE,
    }
    /// <summary>
    /// Both transition hooks read this field; the property below only writes it and also resets the
    /// scale.
    /// </summary>
    public AnimationDirection _aniDirection = AnimationDirection.HORIZONTAL;
    // Switch for view swich animation.
    protected bool _aniEnable = true;
    public NDView() {
    }

	// Set animation play in/out Direction.
	public AnimationDirection AniDirection {
		// Resetting localScale to (1,1,1) stops a scale left by an earlier SCALE transition from
		// carrying over into the new mode.
		set {
			_aniDirection = value;
			this.transform.localScale = new Vector3(1, 1, 1);
		}
	}
    // Set animation switch.
    public bool AniEnable {
        set { _aniEnable = value; }
    }

    // Add view to parent.
    public override void AddView(GameObject parent) {
        // A view already on top of this parent's stack is not added again; a repeated call only
        // logs a warning.
        Stack<Transform> stk = getViewStack(parent.transform);
        Transform cTop = (stk.Count > 0) ? stk.Peek() : null;
        if (cTop == this.transform) {
            dLog.Warning("Duplicated View when working add");
            return;
        }
        // The target layer depends on which canvas the parent is, and any other parent counts as
        // UI.
        NDUIManager.Layer switchLayerTarget = NDUIManager.Layer.UI;
        if (parent == NDUIManager.Instance.Overlap_Canvas.gameObject) {
            switchLayerTarget = NDUIManager.Layer.OVERLAP;
        } else if (parent == NDUIManager.Instance.Dialog_Canvas.gameObject) {
            switchLayerTarget = NDUIManager.Layer.DIALOG;
        } else if (parent == NDUIManager.Instance.Top_Content.gameObject) {
            switchLayerTarget = NDUIManager.Layer.TOP;
        }

        // The layer switches only for the first view on that parent, and never for UI here.
        // disappearAnimationFinished handles switching back.
        if (switchLayerTarget != NDUIManager.Layer.UI && stk.Count == 0) {
            NDUIManager.Instance.SwitchLayer(switchLayerTarget);
        }

        base.AddView(parent);
    }
    // Clone the browsing view.
    public void AddView<T>(GameObject parent, ref T clone) where T : NDView {
        // Instantiate gives the copy a "(Clone)" name suffix. The disappear path uses that suffix
        // to take the copy out of its stack and destroy it after it leaves.
        GameObject go = (GameObject)Instantiate(this.gameObject);
        T adView = go.GetComponent<T>();
        adView.AddView(parent);
        clone = adView;
    }
    protected override void viewWillAppear(Transform parent) {
        base.viewWillAppear(parent);

        // Input stays blocked for the whole transition and is re-enabled in
        // appearAnimationFinished.
        if (_aniEnable) {
            NDUIManager.Instance.UIEventSystem.enabled = false;

            string caxis = "x";
            // For SCALE neither axis branch matches, so canvasSize stays 0 and the scale tweens do
            // not use it.
            float canvasSize = 0;
            if (_aniDirection == AnimationDirection.HORIZONTAL) {
                caxis = "x";
                canvasSize = dView._canvasSize.x;
            } else if (_aniDirection == AnimationDirection.VERTICAL) {
                caxis = "y";
                canvasSize = dView._canvasSize.y;
            }
            Stack<Transform> stk = getViewStack(parent);
            if (stk != null) {
                Transform cTop = (stk.Count > 0) ? stk.Peek() : null;
                // Being on top means this view was just pushed, so it enters from the positive
                // side. MoveFrom starts it at canvasSize on the chosen axis and eases it back to
                // its own local position; on a 1080-wide canvas it starts at x = 1080.
                if (cTop == transform) {
                    if (_aniDirection == AnimationDirection.HORIZONTAL || _aniDirection == AnimationDirection.VERTICAL) {
                        iTween.MoveFrom(this.gameObject,
                            iTween.Hash(
                                "islocal", true,
                                caxis, canvasSize,
                                "easeType", iTween.EaseType.easeOutSine,
                                "time", 0.3f,
                                "oncomplete", "appearAnimationFinished",
                                "oncompletetarget", this.gameObject,
                                "oncompleteparams", parent
                            )
                        );
                    } else if (_aniDirection == AnimationDirection.SCALE) {
                        // The view starts at zero scale on x and y and grows to full size, and
                        // easeOutBack overshoots slightly before it settles.
                        transform.localScale = new Vector3(0, 0, 1);
                        iTween.ScaleTo(this.gameObject,
                            iTween.Hash(
                                "islocal", true,
                                "scale", new Vector3(1, 1, 1),
                                "easeType", iTween.EaseType.easeOutBack,
                                "time", 0.3f,
                                "oncomplete", "appearAnimationFinished",
                                "oncompletetarget", this.gameObject,
                                "oncompleteparams", parent
                            )
                        );
                    }
                } else {
                    // A view that is not on top enters from the opposite side, starting at
                    // -canvasSize.
                    if (_aniDirection == AnimationDirection.HORIZONTAL || _aniDirection == AnimationDirection.VERTICAL) {
                        iTween.MoveFrom(this.gameObject,
                            iTween.Hash(
                                "islocal", true,
                                caxis, -canvasSize,
                                "easeType", iTween.EaseType.easeInSine,
                                "time", 0.3f,
                                "oncomplete", "appearAnimationFinished",
                                "oncompletetarget", this.gameObject,
                                "oncompleteparams", parent
                            )
                        );
                    } else if (_aniDirection == AnimationDirection.SCALE) {
                        iTween.ScaleTo(this.gameObject,
                            iTween.Hash(
                                "islocal", true,
                                "scale", new Vector3(0, 0, 0),
                                "easeType", iTween.EaseType.easeOutBack,
                                "time", 0.3f,
                                "oncomplete", "appearAnimationFinished",
                                "oncompletetarget", this.gameObject,
                                "oncompleteparams", parent
                            )
                        );
                    }
                }
            }
        } else {
            // With animation off, the completion handler runs at once, so input re-enabling and
            // layer handling still happen.
            gameObject.GetComponent<NDView>().appearAnimationFinished(parent);
        }
    }
    protected override void viewWillDisappear(Transform parent) {
        // The position is reset before tweening, so the exit always starts from the origin.
        CanvasTransform.anchoredPosition3D = new Vector3(0, 0, 0);

        if (_aniEnable) {
            NDUIManager.Instance.UIEventSystem.enabled = false;

            string caxis = "x";
            float canvasSize = 0;
            if (_aniDirection == AnimationDirection.HORIZONTAL) {
                caxis = "x";
                canvasSize = dView._canvasSize.x;
            } else if (_aniDirection == AnimationDirection.VERTICAL) {
                caxis = "y";
                canvasSize = dView._canvasSize.y;
            }
            // The stack comes from the view's current parent, while parent is where the view is
            // moved after the tween ends.
            Stack<Transform> stk = getViewStack(transform.parent);
            if (stk != null && stk.Count > 0) {
                Transform cTop = (stk.Count > 0) ? stk.Peek() : null;
                if (cTop == null) {
                    dLog.Warning("Disappear view is null. What the Fxxk");
                    return;
                }
                // The top view and any clone leave toward the positive side, the same side new
                // views enter from; other views slide out toward the negative side.
                if (cTop == transform || transform.name.Contains("(Clone)")) {
                    if (_aniDirection == AnimationDirection.HORIZONTAL || _aniDirection == AnimationDirection.VERTICAL) {
                        iTween.MoveTo(this.gameObject,
                            iTween.Hash(
                                "islocal", true,
                                caxis, canvasSize,
                                "easeType", iTween.EaseType.easeInSine,
                                "time", 0.3f,
                                "oncomplete", "disappearAnimationFinished",
                                "oncompletetarget", this.gameObject,
                                "oncompleteparams", parent
                            )
                        );
                    } else if (_aniDirection == AnimationDirection.SCALE) {
                        iTween.ScaleTo(this.gameObject,
                            iTween.Hash(
                                "islocal", true,
                                "scale", new Vector3(0, 0, 0),
                                "easeType", iTween.EaseType.easeInBack,
                                "time", 0.3f,
                                "oncomplete", "disappearAnimationFinished",
                                "oncompletetarget", this.gameObject,
                                "oncompleteparams", parent
                            )
                        );
                    }
                } else {
                    if (_aniDirection == AnimationDirection.HORIZONTAL || _aniDirection == AnimationDirection.VERTICAL) {
                        iTween.MoveTo(this.gameObject,
                            iTween.Hash(
                                "islocal", true,
                                caxis, -canvasSize,
                                "easeType", iTween.EaseType.easeOutSine,
                                "time", 0.3f,
                                "oncomplete", "disappearAnimationFinished",
                                "oncompletetarget", this.gameObject,
                                "oncompleteparams", parent
                            )
                        );
                    } else if (_aniDirection == AnimationDirection.SCALE) {
                        transform.localScale = new Vector3(0, 0, 1);
                        iTween.ScaleTo(this.gameObject,
                            iTween.Hash(
                                "islocal", true,
                                "scale", new Vector3(1, 1, 1),
                                "easeType", iTween.EaseType.easeInBack,
                                "time", 0.3f,
                                "oncomplete", "disappearAnimationFinished",
                                "oncompletetarget", this.gameObject,
                                "oncompleteparams", parent
                            )
                        );
                    }
                }
            }
        } else {
            gameObject.GetComponent<NDView>().disappearAnimationFinished(parent);
        }
    }
    /// <summary>
    /// Its only work is turning input back on once an appear transition ends.
    /// </summary>
    protected virtual void appearAnimationFinished(Transform parent) {
        NDUIManager.Instance.UIEventSystem.enabled = true;
    }
    protected virtual void disappearAnimationFinished(Transform parent) {
        // A clone is taken out of its stack wherever it sits. The entries above it are popped into
        // backup, the clone is popped and dropped, and the others are pushed back in their
        // original order. For a stack A, clone, B with B on top, this leaves A, B.
        if (transform.name.Contains("(Clone)")) {
            Stack<Transform> stk = getViewStack(transform.parent);
            Stack<Transform> backup = new Stack<Transform>();
            while (stk.Count > 0) {
                Transform t = stk.Pop();
                if (t != transform) {
                    backup.Push(t);
                } else {
                    break;
                }
            }

            while (backup.Count > 0) {
                stk.Push(backup.Pop());
            }
            // Destroy takes effect at the end of the frame, so the rest of this method still runs
            // on the clone.
            Destroy(this.gameObject);
        }
        GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0, 0, 0);
        NDUIManager.Instance.UIEventSystem.enabled = true;
        // worldPositionStays false keeps the view's local layout under its new parent.
        this.transform.SetParent(parent, false);

        // Layers are checked from overlay down to UI, and the first one that still holds views is
        // selected; if overlay holds any, the layer is left as it is.
        NDUIManager.Layer currentTargetLayer = NDUIManager.Instance.LayerToName(this.gameObject);
        Transform layerParent = NDUIManager.Instance.Overlap_Canvas.transform;
        Stack<Transform> layerStk = getViewStack(layerParent);
        // When animation is off and the view belongs to the layer being checked, the threshold is
        // 1 instead of 0, so one remaining entry there does not count. For example, a DIALOG view
        // with a dialog stack of 1 fails 1 > 1, and the check moves on to TOP.
        if (layerStk.Count > ((!_aniEnable && currentTargetLayer == NDUIManager.Layer.OVERLAP) ? 1 : 0)) {
            return;
        } else {
            layerParent = NDUIManager.Instance.Dialog_Canvas.transform;
            layerStk = getViewStack(layerParent);
            if (layerStk.Count > ((!_aniEnable && currentTargetLayer == NDUIManager.Layer.DIALOG) ? 1 : 0)) {
                NDUIManager.Instance.SwitchLayer(NDUIManager.Layer.DIALOG);
            } else {
                layerParent = NDUIManager.Instance.Top_Content.transform;
                layerStk = getViewStack(layerParent);
                if (layerStk.Count > ((!_aniEnable && currentTargetLayer == NDUIManager.Layer.TOP) ? 1 : 0)) {
                    NDUIManager.Instance.SwitchLayer(NDUIManager.Layer.TOP);
                } else {
                    layerParent = NDUIManager.Instance.UI_Content.transform;
                    layerStk = getViewStack(layerParent);
                    if (layerStk.Count > ((!_aniEnable && currentTargetLayer == NDUIManager.Layer.UI) ? 1 : 0)) {
                        NDUIManager.Instance.SwitchLayer(NDUIManager.Layer.UI);
                        return;
                    }
                }
            }
        }

    }

    /// <summary>
    /// If this view is already on top, nothing changes. Otherwise the stack is cut to its top
    /// entry, that view is removed, and this view is added; with an empty or null stack, this view
    /// is simply added.
    /// </summary>
    public virtual void AddRootView(GameObject parent) {
        Stack<Transform> stk = getViewStack(parent.transform);
        if (stk != null && stk.Count > 0) {
            Transform cTop = stk.Peek();
            if (cTop == transform) {
                return;
            }

            stk.Clear();
            stk.Push(cTop);
            cTop.GetComponent<NDView>().RemoveView();
        }

        AddView(parent);
    }
    public virtual void RemoveRootView() {
        // This uses the view's current parent, so the view must have one. The view removed is the
        // stack's top, which is not necessarily this view.
        Stack<Transform> stk = getViewStack(transform.parent.transform);
        if (stk != null && stk.Count > 0) {
            Transform cTop = stk.Peek();
            stk.Clear();
            stk.Push(cTop);
            cTop.GetComponent<NDView>().RemoveView();
        }
    }

    /// <summary>
    /// Works like RemoveRootView, except the top view is removed through RemoveViewImmediate.
    /// </summary>
    public void RemoveRootViewImmediate() {
        Stack<Transform> stk = getViewStack(transform.parent.transform);
        if (stk != null && stk.Count > 0) {
            Transform cTop = stk.Peek();
            stk.Clear();
            stk.Push(cTop);
            cTop.GetComponent<NDView>().RemoveViewImmediate();
        }
    }
    public void RemoveViewImmediate() {
        // Animation is switched off only for this one RemoveView call, and the previous setting is
        // restored afterwards.
        bool lastState = _aniEnable;
        _aniEnable = false;
        RemoveView();
        _aniEnable = lastState;
    }

    /// <summary>
    /// Plays the back sound.
    /// </summary>
    public void RemoveViewBackSound() {
        NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.BACK);
    }
}
