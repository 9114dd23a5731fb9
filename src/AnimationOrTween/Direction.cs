/*
 * Three play directions whose sign marks reverse (-1), toggle (0) or forward (1).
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
