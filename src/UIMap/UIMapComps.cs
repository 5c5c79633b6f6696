/*
 * Pairs a HUD button with its enum name and a flag telling whether visibility is toggled on the
 * button's parent object instead.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TabTale;
using UIMap;

namespace UIMap
{
    [Serializable]
    public class UIMapButtonPair
    {
        public Button button;
        public bool hasParent;
        public UIMapButtons enumValue;

        public UIMapButtonPair(Button b, bool p, UIMapButtons enumName )
        {
            button = b;
            hasParent = p;
            enumValue = enumName;
        }
    }
}
