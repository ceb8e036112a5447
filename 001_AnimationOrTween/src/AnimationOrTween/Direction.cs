/*
 * Three play directions whose values -1, 0 and 1 carry their sign.
 */
namespace AnimationOrTween
{
    public enum Direction
    {
        Reverse = -1,
        Toggle = 0,
        Forward = 1,
    }
}
