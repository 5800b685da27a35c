/*
 * Declares shared enumerations that carry no behavior. At global scope they cover fade, chain,
 * random-move axis and position choices. Inside the AnimationOrTween namespace they cover trigger
 * events, play direction and the enable and disable conditions for tweens.
 */
using UnityEngine;

public enum FadeInOutStatus { In,Out,InOut, In_OutAfterCollision, InAfterCollision, OutAfterCollision, InOutAfterCollision }

public enum ChainMode { None,Queue,Random}

public enum RandomMoveCoordinates { None, XY, XZ, YZ, XYZ}

public enum Position { Middle, Bottom, Bottom02 }

namespace AnimationOrTween {
    public enum Trigger {
        // Mouse and touch events
        OnClick,
        OnHover,
        OnPress,
        OnHoverTrue,
        OnHoverFalse,
        OnPressTrue,
        OnPressFalse,
        // When the object is enabled or disabled
        OnActivate,
        OnActivateTrue,
        OnActivateFalse,
        // Multi-touch events
        OnDoubleClick
        ,OnSelect, OnSelectTrue, OnSelectFalse
    }
    
    /// <summary>
    /// 播放方向
    /// </summary>
    public enum Direction {
        Reverse = -1,
        /// <summary>
        /// 切换方向（倒/正）
        /// </summary>
        Toggle = 0,
        /// <summary>
        /// 正向
        /// </summary>
        Forward = 1,
    }

    public enum EnableCondition {
        DoNothing = 0,
        EnableThenPlay = 1,
        IgnoreDisabledState = 2
    }

    public enum DisableCondition {
        /// <summary>
        /// The signs here match Direction: -1 goes with Reverse, 1 with Forward, and 0 means the
        /// object is not disabled.
        /// </summary>
        DisableAfterReverse = -1,
        DoNotDisable = 0,
        DisableAfterForward = 1
    }
}
