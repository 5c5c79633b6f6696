/// <summary>
/// Trigger parameter names that FaceController sets on the face animator.
/// </summary>
public class FaceAnimationId {
	public const string Blink = "Blink";
	public const string Happy = "Happy";
	public const string Angry = "Angry";
}
