/*
 * Lifecycle states of a screen. The manager gives input only to TransitionOn or Active screens and
 * skips drawing Hidden ones.
 */
namespace Ixmetix
{
    public enum ScreenState
    {
        TransitionOn,
        Active,
        TransitionOff,
        Hidden
    }
}
