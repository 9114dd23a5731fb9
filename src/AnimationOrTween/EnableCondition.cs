/*
 * Two choices before playing: leave the object as it is, or enable it and then play.
 */
namespace AnimationOrTween
{

public enum EnableCondition
{
	DoNothing = 0,
	EnableThenPlay = 1,
}

}
