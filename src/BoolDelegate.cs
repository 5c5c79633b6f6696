/// <summary>
/// A yes-or-no check, such as whether the current game mode's requirement is met.
/// </summary>
public delegate bool BoolDelegate();
