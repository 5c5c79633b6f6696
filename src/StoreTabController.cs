/*
 * Tab controller subtype that adds nothing to TabController's behaviour.
 */
using UnityEngine;

public class StoreTabController : TabController
{
}
