/*
 * Three enums: when to disable after playing, whether to enable before playing, and which click,
 * hover or press event fires. DisableCondition reuses the -1 and 1 signs of Direction.
 */
using AnimationOrTween;

namespace AnimationOrTween
{
    public enum DisableCondition
    {
        DisableAfterReverse = -1,
        DoNotDisable = 0,
        DisableAfterForward = 1,
    }
}

namespace AnimationOrTween
{
    public enum EnableCondition
    {
        DoNothing = 0,
        EnableThenPlay = 1,
    }
}

namespace AnimationOrTween
{
    public enum Trigger
    {
        OnClick = 0,
        OnHover = 1,
        OnPress = 2,
        OnHoverTrue = 3,
        OnHoverFalse = 4,
        OnPressTrue = 5,
        OnPressFalse = 6,
    }
}
