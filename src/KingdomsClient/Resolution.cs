/*
 * Validates and applies display resolutions chosen by index into the list Unity reports for the
 * screen. Both methods bounds-check the index against that list, and applying skips
 * Screen.SetResolution when size and fullscreen mode already match.
 */
using UnityEngine;
namespace KingdomsClient
{
    /// <summary>
    /// 解像度を設定するクラスです。
    /// </summary>
    public static class Resolution
    {
        /// <summary>
        /// 指定した値が有効な解像度かどうか
        /// VGA無効化対応
        /// </summary>
        public static bool IsValidResolution(int resolutionIndex)
        {
            // A negative or too-large index is reported invalid instead of throwing.
            if ((resolutionIndex < 0) || (ResolutionInfos.Length <= resolutionIndex))
                return false;

            var res = ResolutionInfos[resolutionIndex];
            // Either dimension is enough: 800x720 passes on height, while 800x600 fails.
            return ((res.width >= 1024) || (res.height >= 720));
        }

        /// <summary>
        /// 解像度を指定して設定します。
        /// </summary>
        public static void SetResolution(int resolutionIndex, bool fullScreen)
        {
            // An out-of-range index is ignored without any error.
            if ((0 <= resolutionIndex) && (resolutionIndex < ResolutionInfos.Length))
            {
                UnityEngine.Resolution resolution = ResolutionInfos[resolutionIndex];

                if ((Screen.width != resolution.width)
                 || (Screen.height != resolution.height)
                 || (Screen.fullScreen != fullScreen))
                {
                    // 解像度を設定します
                    Screen.SetResolution(resolution.width, resolution.height, fullScreen);
                }
            }
        }

        public static UnityEngine.Resolution[] ResolutionInfos
        {
            // Read again on every access, so an index always refers to the current
            // Screen.resolutions list.
            get { return Screen.resolutions; }
        }
    }
}
