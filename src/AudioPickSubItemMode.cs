/// <summary>
/// Sub-item picking modes, numbered from 0 in declaration order.
/// </summary>
public enum AudioPickSubItemMode
{
	Disabled,
	Random,
	RandomNotSameTwice,
	Sequence,
	SequenceWithRandomStart,
	AllSimultaneously,
	TwoSimultaneously,
	StartLoopSequenceWithFirst,
	RandomNotSameTwiceOddsEvens,
}
