// Stand-in for the GoKit extension namespace GeosGoKitExtension: the anchoredPosition tween property of UI rect transforms.
using UnityEngine;

namespace GeosGoKitExtension
{
    public static class GoTweenConfigExtensions
    {
        public static GoTweenConfig anchoredPosition(this GoTweenConfig config, Vector2 endValue, bool isRelative = false) => config.add(o =>
        {
            var t = (RectTransform)o; var from = t.anchoredPosition; var to = isRelative ? from + endValue : endValue;
            return v => t.anchoredPosition = Vector2.LerpUnclamped(from, to, v);
        });
    }
}
