/*
 * Asset that holds a single boolean GUI setting.
 */
using UnityEngine;
using Vexe.Runtime.Types;

[CreateAssetMenu(menuName = "Configs/GUI Config")]
public class GUIConfig : BaseScriptableObject
{
    public bool Test;
}
