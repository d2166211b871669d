/*
 * A Button that in ColorTint mode cross-fades every Graphic under its target graphic's parent, not
 * just the target graphic. Every other transition mode falls back to the normal Button behaviour.
 */
using System;
using UnityEngine.UI;

public class MultiImageButton : Button
{

    private Graphic[] m_graphics;
    protected Graphic[] Graphics
    {
        get
        {
            if (m_graphics == null)
            {
                // The search starts at the parent, so the target graphic and its siblings are
                // included. The result is cached on first use, so graphics added later are never
                // tinted.
                m_graphics = targetGraphic.transform.parent.GetComponentsInChildren<Graphic>();
            }
            return m_graphics;
        }
    }


    protected override void DoStateTransition(SelectionState state, bool instant)
    {
        UnityEngine.Color targetColor;
        switch (state)
        {
            case SelectionState.Disabled:
                targetColor = colors.disabledColor;
                break;
            case SelectionState.Highlighted:
                targetColor = colors.highlightedColor;
                break;
            case SelectionState.Normal:
                targetColor = colors.normalColor;
                break;
            case SelectionState.Pressed:
                targetColor = colors.pressedColor;
                break;
            default:
                // Any state without a case here is tinted black.
                targetColor = UnityEngine.Color.black;
                break;
        }

        // While inactive in the hierarchy no transition runs, leaving the current colours in
        // place.
        if (this.gameObject.activeInHierarchy)
        {
            switch (base.transition)
            {
                case Selectable.Transition.ColorTint:
                    // The colour multiplier is applied here because CrossFadeColor receives the
                    // final colour.
                    this.ColorTween(targetColor * base.colors.colorMultiplier, instant);
                    break;

                default:
                    // Only ColorTint tints every graphic; other transition modes do as a Button does.
                    base.DoStateTransition(state, instant);
                    break;
            }
        }
    }
    private void ColorTween(UnityEngine.Color targetColor, bool instant)
    {
        // Without a target graphic there is no parent to search, so nothing is tinted.
        if (targetGraphic == null)
        {
            return;
        }

        // An instant transition fades over zero seconds; the two true flags ignore the time scale
        // and include alpha.
        foreach (Graphic graphic in Graphics)
            graphic.CrossFadeColor(targetColor, (!instant) ? this.colors.fadeDuration : 0f, true, true);
    }
}
