/*
 * Scriptable config asset, creatable from the asset menu, holding one flag.
 */
using UnityEngine;
using TabTale;
using Vexe.Runtime.Types;

[CreateAssetMenu(menuName = "Configs/Game Configs")]
public class GameConfig : BaseScriptableObject
{
    public bool Test;
}
