/*
 * Tab controller subtype that adds nothing to TabController's behaviour.
 */
using UnityEngine;
using TabTale;

public class UpgradeTabController : TabController
{
}
