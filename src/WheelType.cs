/// <summary>
/// Where a Wheel sits on its car; Car finds its four wheels by these.
/// </summary>
public enum WheelType {
	FrontLeft,
	FrontRight,
	BackLeft,
	BackRight
}
