/*
 * Tells whether a scroll view has content below its panel's clip area.
 */
using UnityEngine;

public static class NGUIExtensionMethods {
    public static bool HasMoreContentsDown (this UIScrollView scrollView) {
        var panel = scrollView.panel;
        if (panel != null) {
            var clip = panel.finalClipRegion;
            var bounds = scrollView.bounds;

            // With clip y 0 and height 400, h is 200, so bounds reaching below -200 return true.
            var h = (clip.w == 0f ? Screen.height : clip.w * 0.5f);
            return scrollView.canMoveVertically && bounds.min.y < clip.y - h;
        }
        return false;
    }
}
