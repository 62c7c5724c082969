/// <summary>
/// The timed events. The numbers are fixed: random events draw 0 to 2, and challenges map to
/// 2 (coins), 1 (checkpoints) and 3 (score).
/// </summary>
public enum GameEvent {
	purplegap = 0,
	checkpointrace = 1,
	pickupevent = 2,
	scoregain = 3
}
