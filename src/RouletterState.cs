/// <summary>
/// Six rotation states, with None as the zero default value.
/// </summary>
enum RouletterState
{
	None,
	SwitchRot,
	FingerRot,
	OtherBufferRot,
	SystemRot,
	LoseRot
}
