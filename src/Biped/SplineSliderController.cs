/*
 * Declares separate state enums for a spline slider's track and for its riders.
 */
namespace Biped
{
	public enum SplineSliderTrackState
	{
		FREE,
		QUEUE,
		STARTUP,
		MOVE
	}
	public enum SplineSliderRiderState
	{
		QUEUE,
		MOVE,
		LEAVE
	}
}
