using UnityEngine;

/// <summary>One friend in the ask-for-lives list.</summary>
public class AskForLivesElement : MonoBehaviour { }
